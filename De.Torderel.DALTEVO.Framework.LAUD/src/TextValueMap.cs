/*
 * Reads trimmed text at a fixed row, column and length, and returns null when the named condition
 * is false or the position lies outside the page. Only the first row of a row range is used.
 */
namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class TextValueMap : ValueMap
    {
        public TextValueMap(string n, string rcl, string c)
        {
            this.name = n;
            this.type = "System.String";
            int dummy;
            base.GetRCL(rcl, out row, out dummy, out col, out len);
            this.cond = c;
        }

        public override string Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
            { return null; }

            string v = GetText(lines);
            if (v == null) { return null; } // can not extract text

            return v.Trim();
        }
    }
}
