/*
 * Searches a range of rows for an indicator text and returns a field placed relative to where the
 * indicator was found.
 */
using System;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract ZusatzinfoMap values from a text file
    /// </summary>
    public class ZusatzinfoMap : ValueMap
    {
        private int col2;
        private int row2;
        private int len2;
        private String ind;

        public ZusatzinfoMap(String n, String rcl, String c, String rcl2, String i)
        {
            name = n;
            type = "System.String";
            int t;
            // rcl gives the first and last rows searched and the field read in each row. rcl2
            // gives only the offset col2 and the length len2, and its rows are ignored.
            GetRCL(rcl, out row, out row2, out col, out len);
            GetRCL(rcl2, out t, out t, out col2, out len2);
            cond = c;
            ind = i;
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

            if (lines.Length <= row || lines[row].Length < col + col2 + len2 + 1)
                return null;

            if (len < col2 + len2)
                return null;

            // row is stepped through the range and GetText is called for each step, and row is set
            // back to its start value before every return. Example: with indicator *, text AB*
            // 0815, col2 1 and len2 4, the indicator sits at 2, so four characters from 4 are
            // returned: 0815. A value running past the end of the text gives null, as a field too
            // short for it does above.
            int r = row;
            do
            {
                String val = GetText(lines);
                if (val != null)
                {
                    int pos = val.IndexOf(ind);
                    if (pos >= 0)
                    {
                        row = r;
                        return col2 + pos + 1 + len2 > val.Length ? null : val.Substring(col2 + pos + 1, len2).TrimStart();
                    }
                }
                row = row + 1;
            } while (row <= row2);

            row = r;
            return null;
        }

    }
}
