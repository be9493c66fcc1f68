/*
 * Returns the trimmed text after the last separator character of a line.
 */
using System;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract PNr values from a text file
    /// </summary>
    public class PNrValueMap : ValueMap
    {
        private String _sep;
        public PNrValueMap(String n, String rcl, String c, String sep)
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

            // With separator -, Nr 1234-56-789 gives 789. When the separator is missing,
            // LastIndexOf gives -1 and the whole line is returned. Rows beyond the page or an
            // unmet condition give null.
            String val = lines[row].Substring(lines[row].LastIndexOf(_sep) + 1);
            if (val == null)
                return null;
            return val.Trim();
        }
    }
}
