/*
 * Reads a number from a fixed page position, keeps only its digits and dots, and inserts a decimal
 * comma nk places from the right. The result is German-style number text, or null when the
 * condition is false or no digit is found.
 */
using System.Text;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class NumValueMap : ValueMap
    {
        private int nk;

        public NumValueMap(string n, string rcl, string c, int nk)
        {
            this.name = n;
            this.type = "System.Decimal";
            int dummy;
            base.GetRCL(rcl, out row, out dummy, out col, out len);
            this.cond = c;
            this.nk = nk;
        }

        public override string Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions)) 
            { return null; }

            StringBuilder sb = new StringBuilder();

            string v = GetText(lines);
            if (v == null) { return null; } // can not extract text

            // A minus anywhere in the field, for example a trailing sign, is moved to the front.
            if (v.Contains('-'))
            {
                sb.Append('-');
            }

            foreach (char b in v) 
            { 
                if (char.IsDigit(b) || b == '.')
                { sb.Append(b); }
            }

            string sRet = sb.ToString();
            if (!sRet.Any(char.IsDigit)) { return null; }
            // Example with nk = 2: "1.234,56-" becomes "-1.23456", and the comma goes in at index
            // 6, giving "-1.234,56". A result shorter than nk is returned without a comma.
            if (sRet.Length < nk) { return sRet; }

            return sRet.Insert(sRet.Length - nk, ",");
        }
    }
}
