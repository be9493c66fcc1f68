/*
 * Finds a number in a line by its place between separator characters, not by its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract BNr values from a text file
    /// </summary>
    public class BNrValueMap : ValueMap
    {
        private String _sep;
        public BNrValueMap(String n, String rcl, String c, String sep)
        {
            name = n;
            type = "System.String";
            int t;
            GetRCL(rcl, out row, out t, out col, out len);
            cond = c;
            _sep = sep;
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

            if (lines.Length <= row)
                return null;

            String val = null;
            // The text before the second-to-last separator is cut at its last blank. With
            // separator -, Nr 1234-56-789 becomes Nr 1234-56, then Nr 1234, then 1234. The line
            // needs at least two separators, else the result is null; without a blank the number
            // runs from the line start. col and len are not used here.
            if (lines[row].LastIndexOf(_sep) > lines[row].IndexOf(_sep))
            {
                val = lines[row].Remove(lines[row].LastIndexOf(_sep));
                val = val.Remove(val.LastIndexOf(_sep));
                val = val.Substring(val.LastIndexOf(" ") + 1);
            }
            if (val == null)
                return null;
            return val.Trim();
        }
    }
}
