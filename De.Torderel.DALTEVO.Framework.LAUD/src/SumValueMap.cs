/*
 * Adds up the numbers printed in one column over a range of rows and returns the total in German
 * number format.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract and add up numbers over several lines of a text file
    /// </summary>
    public class SumValueMap : ValueMap
    {
        private int nk;
        private int row2;

        public SumValueMap(String n, String rcl, String c, int nk)
        {
            name = n;
            type = "System.Decimal";
            // The second row value from rcl is taken as the inclusive last row of the range.
            GetRCL(rcl, out row, out row2, out col, out len);
            cond = c;
            this.nk = nk;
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
            Decimal val = new Decimal();

            for (int i = row; i <= row2; i++)
            {
                if (lines.Length > i)
                {
                    int j = len;
                    // A line shorter than the field is read only up to its end; a line ending
                    // before col is skipped, and so are rows beyond the page.
                    if (lines[i].Length < col + len)
                    {
                        j = lines[i].Length - col;
                    }
                    if (j > 0)
                    {
                        String tmp = lines[i].Substring(col, j);
                        StringBuilder numStr = new StringBuilder();
                        // A minus anywhere in the field makes the number negative. Only digits and
                        // dots are kept, so a printed decimal comma is dropped and nk puts the
                        // decimal position back.
                        if (tmp.Contains('-'))
                            numStr.Append('-');
                        foreach (Char ch in tmp)
                        {
                            if (Char.IsDigit(ch) || ch == '.')
                                numStr.Append(ch);
                        }
                        String num = numStr.ToString();
                        // A field without digits, such as a lone dash, adds nothing.
                        if (num.Any(Char.IsDigit))
                        {
                            // With nk 2, the field 1.234,56- becomes -1.23456 and then -1.234,56.
                            // A result shorter than nk, such as 5, is added whole rather than as
                            // 0.05. The string is parsed under the current culture.
                            if (num.Length < nk)
                            {
                                val = val + Decimal.Parse(num);
                            }
                            else
                            {
                                val = val + Decimal.Parse(num.Insert(num.Length - nk, ","));
                            }
                        }
                    }
                }
            }

            // A total of zero gives null, the same as an empty range.
            if (val == Decimal.Zero)
                return null;
            return val.ToString("N02", new CultureInfo("de-de"));
        }
    }
}
