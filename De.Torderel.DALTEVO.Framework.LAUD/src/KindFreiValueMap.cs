/*
 * Reads a field and returns it with a comma after its first character, or null when its condition
 * fails or the field is missing or blank.
 */
using System;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract child allowance values from a text file
    /// </summary>
    public class KindFreiValueMap : ValueMap
    {
        public KindFreiValueMap(String n, String rcl, String c)
        {
            name = n;
            type = "System.String";
            int s;
            GetRCL(rcl, out row, out s, out col, out len);
            cond = c;
        }

        /// <summary>
        /// Extracts and returns a value from a text file line
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override String Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
                return null;
            String val = GetText(lines);
            if (val == null)
                return null;
            if (val.Trim().Length == 0)
                return null;
            // The text is not trimmed first, so 15 gives 1,5 but a leading blank ends up in front
            // of the comma.
            return val.Substring(0,1) + "," + val.Substring(1);
        }
    }
}
