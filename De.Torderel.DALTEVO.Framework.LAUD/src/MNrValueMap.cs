/*
 * Reads the part of a line that lies between its last two separator characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract MNr values from a text file
    /// </summary>
    public class MNrValueMap : ValueMap
    {
        private String _sep;
        public MNrValueMap(String n, String rcl, String c, String sep)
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
            if (lines[row].LastIndexOf(_sep) >= 0)
            {
                // With separator -, Nr 1234-56-789 is cut to Nr 1234-56 and then to the text after
                // its last separator, 56. With only one separator, LastIndexOf gives -1 and
                // everything before it is returned; with none, the result is null.
                val = lines[row].Remove(lines[row].LastIndexOf(_sep));
                val = val.Substring(val.LastIndexOf(_sep) + 1);
            }
            if (val == null)
                return null;
            return val.Trim();
        }
    }
}
