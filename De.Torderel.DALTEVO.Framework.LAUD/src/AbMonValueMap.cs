/*
 * Builds a text made of ab Mon. and two characters. Those two characters are either the first two
 * characters of one field or 01, chosen by comparing the field's next two characters with the end
 * of the second word at a second position.
 */
using System;
using System.Linq;
using System.Text;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract AbMonValueMap from an text
    /// </summary>
    public class AbMonValueMap : ValueMap
    {
        private int row2;
        private int col2;
        private int len2;

        public AbMonValueMap(String n, String rcl, String c, String rcl2)
        {
            name = n;
            type = "System.String";
            int s;
            GetRCL(rcl, out row, out s, out col, out len);
            GetRCL(rcl2, out row2, out s, out col2, out len2);
            cond = c;
        }

        public override String Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
                return null;

            if (lines.Length <= row || lines[row].Length < col + len)
                return null;

            if (lines.Length <= row2 || lines[row2].Length < col2 + len2)
                return null;

            // Example with len 4: a field 0523 gives 05 as abrMon and 23 after it. If the second
            // field reads X 2023, its second word without its first two characters is 23, so they
            // match and the result is ab Mon.05; otherwise it is ab Mon.01. The second field needs
            // at least two words.
            StringBuilder val = new StringBuilder("ab Mon.");
            String abrMon = lines[row].Substring(col, len - 2).Trim();
            String abrJahr = lines[row].Substring(col + 2, 2).Trim();
            if (lines[row2].Substring(col2, len2).Trim().Split(new char[]{' '})[1].Substring(2).Equals(abrJahr))
                val.Append(abrMon);
            else
                val.Append("01");

            return val.ToString();
        }
    }
}
