/*
 * Returns one character taken from the third word of a field, or null when the condition fails or
 * the field is missing or blank.
 */
using System;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract NB values from a text file
    /// </summary>
    public class NBValueMap : ValueMap
    {
        public NBValueMap(String n, String rcl, String c)
        {
            name = n;
            type = "System.String";
            int s;
            GetRCL(rcl, out row, out s, out col, out len);
            cond = c;
        }

        /// <summary>
        /// Extract and return NB values from a line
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
            // Splitting on single blanks turns each extra blank into an empty word, so words are
            // counted by blanks. A B x2 gives 2, and fewer than three words give an empty string
            // rather than null.
            String[] words = val.Trim().Split(new char[] { ' ' });
            if (words.Length > 2)
                return words[2].Substring(1,1);
            return "";
        }
    }
}
