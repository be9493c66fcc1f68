/*
 * Reads a date from a fixed position on a payslip page and rewrites it as day.month.year with
 * dots, or returns null when its named condition is false or the field is blank. The constructor
 * parses the position once, and Value applies the format chosen there.
 */
using System;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class DateValueMap : ValueMap
    {
        private string format;

        /// <summary>
        /// rcl has the form "row[-row2]:col:len" and is 1-based; only the first row is used here. f
        /// is upper-cased, so format names match case-insensitively.
        /// </summary>
        public DateValueMap(string n, string rcl, string c, string f)
        {
            this.name = n;
            this.type = "System.DateTime";
            int dummy;
            base.GetRCL(rcl, out row, out dummy, out col, out len);
            this.cond = c;
            format = f.ToUpper();
        }

        public override string Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
            { return null; }

            string v = GetText(lines);
            if (v == null) { return null; } // can not extract text
            if (v.Trim().Length == 0) { return null; }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // A format other than the three below leaves sb empty, so an empty string is returned
            // rather than null.
            switch (format)
            {
                case "DD.MM.YYYY":
                    sb.Append(v);
                    break;
                case "DDMMYY":
                    // Six digits are read as day, month and two-digit year at fixed offsets.
                    sb.Append(v.Substring(0, 2));
                    sb.Append(".");
                    sb.Append(v.Substring(2, 2));

                    int year = System.Convert.ToInt32(v.Substring(4));
                    // The century pivot is the current two-digit year plus 10: with a current year
                    // ending in 20, a two-digit year of 31 gets "19" and 30 gets "20".
                    if (System.DateTime.Now.Year % 100 + 10 < year)
                    { sb.Append(".19"); }
                    else
                    { sb.Append(".20"); }

                    sb.Append(v.Substring(4));
                    break;
                case "MM/DD/YYYY":
                    // Day and month are swapped by position, so two-digit month and day with
                    // separators at offsets 2 and 5 are required.
                    sb.Append(v.Substring(3, 2));
                    sb.Append(".");
                    sb.Append(v.Substring(0, 2));
                    sb.Append(".");
                    sb.Append(v.Substring(6));
                    break;
            }

            return sb.ToString();
        }
    }
}
