/*
 * Turns a printed month and number into a two-digit month, a dot and the second word without its
 * first two characters. The month is found by looking up the first three letters of the first word
 * in a language-specific enum.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract the accounting month from a text file
    /// </summary>
    public class AbrechMonatValueMap : ValueMap
    {
        private CultureInfo _ciLanguage;
        public AbrechMonatValueMap(String n, String rcl, String c, CultureInfo ciLanguage)
        {
            name = n;
            type = "System.String";
            int row2;
            GetRCL(rcl, out row, out row2, out col, out len);
            cond = c;
            _ciLanguage = ciLanguage;
        }
        
        /// <summary>
        /// Extract and return the accounting month from a line
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override String Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
                return null;
            
            String val = GetText(lines);
            if (val == null || val.Trim() == String.Empty)
                return null;
            String[] words = val.Trim().Split(new char[] { ' ' });
            StringBuilder newVal = new StringBuilder();
            int mth = 0;
            // The first three characters of the first word must be a member name of MonateEnglish
            // for English, or of MonateDeutsch otherwise, matched case-sensitively; anything else
            // makes Enum.Parse throw. The member's numeric value is used as the month number.
            switch (_ciLanguage.ThreeLetterISOLanguageName) 
            {
                case "eng":
                    mth = Convert.ToInt32(Enum.Parse(typeof(MonateEnglish), words[0].Substring(0,3)));
                    break;
                default:
                    mth = Convert.ToInt32(Enum.Parse(typeof(MonateDeutsch), words[0].Substring(0, 3)));
                    break;
            }
            // Example: a first word whose prefix names a member worth 3, followed by the word
            // 2023, gives 03.23.
            newVal.Append(mth < 10 ? "0" + mth.ToString() + "." : mth.ToString() + ".");
            newVal.Append(words[1].Substring(2));
            return newVal.ToString();
        }
    }
}
