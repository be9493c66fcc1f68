/*
 * Works like AbrechMonatValueMap, but appends a slash and a number derived from a third word.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract month values from a text file
    /// </summary>
    public class MonatValueMap : ValueMap
    {
        private CultureInfo _ciLanguage;
        public MonatValueMap(String n, String rcl, String c, CultureInfo ciLanguage)
        {
            name = n;
            type = "System.String";
            int row2;
            GetRCL(rcl, out row, out row2, out col, out len);
            cond = c;
            _ciLanguage = ciLanguage;
        }
        
        /// <summary>
        /// Extract and return the month from a line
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
            // The prefix is matched case-sensitively against the enum of the culture's language,
            // so an unknown prefix throws.
            switch (_ciLanguage.ThreeLetterISOLanguageName) 
            {
                case "eng":
                    mth = Convert.ToInt32(Enum.Parse(typeof(MonateEnglish), words[0].Substring(0,3)));
                    break;
                default:
                    mth = Convert.ToInt32(Enum.Parse(typeof(MonateDeutsch), words[0].Substring(0, 3)));
                    break;
            }
            newVal.Append(mth < 10 ? "0" + mth.ToString() + "." : mth.ToString() + ".");
            newVal.Append(words[1].Substring(2));
            // After the slash comes the digit at the second character of the third word plus one,
            // or 1 when there is no third word. A member worth 3 with 2023 and x2 gives 03.23/3,
            // and the first two words alone give 03.23/1. A non-digit there makes Int32.Parse
            // throw.
            newVal.Append('/');
            if(words.Length > 2)
                newVal.Append((Int32.Parse(words[2].Substring(1,1)) + 1).ToString());
            else
                newVal.Append('1');
            return newVal.ToString();

        }
    }
}
