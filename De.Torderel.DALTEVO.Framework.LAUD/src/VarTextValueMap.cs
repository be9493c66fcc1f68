/*
 * Reads trimmed text at a fixed column and length. When its condition holds, the text comes from
 * the second row of the "row-row2" range instead of the first.
 */
namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class VarTextValueMap : ValueMap
    {
        private int row2;

        public VarTextValueMap(string n, string rcl, string c)
        {
            this.name = n;
            this.type = "System.String";
            base.GetRCL(rcl, out row, out row2, out col, out len);
            this.cond = c;
        }

        public override string Value(string[] lines, Conditions conditions)
        {
            // row is swapped only for this one read and restored afterwards, so later calls start
            // again from the first row.
            bool b2 = cond != null && !conditions[cond].IsFalse(lines, conditions);
            int tm = row;
            if (b2)
            { row = row2; }

            string v = GetText(lines);
            if (b2) { row = tm; }

            if (v == null) { return null; } // can not extract text

            return v.Trim();
        }
    }
}
