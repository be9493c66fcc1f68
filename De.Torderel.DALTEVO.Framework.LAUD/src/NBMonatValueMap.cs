/*
 * Reads a month field and rewrites it into the dot form, according to the format given in the
 * schema.
 */
using System;
using System.Linq;
using System.Text;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// Used to extract NB month values from a text file
    /// </summary>
    public class NBMonatValueMap : ValueMap
    {
        private string format;
        public NBMonatValueMap(String n, String rcl, String c, String f)
        {
            name = n;
            type = "System.String";
            int tmp;
            GetRCL(rcl, out row, out tmp, out col, out len);
            cond = c;
            // Upper-cased, so the schema may write the format in any letter case.
            format = f.ToUpper();
        }

        /// <summary>
        /// Extract and return the NB month from a line
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override String Value(string[] lines, Conditions conditions)
        {
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
                return null;

            String val = GetText(lines);
            if (val == null || val.Trim() == String.Empty)
                return null;
            StringBuilder sb = new StringBuilder();
            // MM.YYYY returns the field text untrimmed; MM/YYYY replaces the third character with
            // a dot, so 05/2023 becomes 05.2023. Positions count from the start of the untrimmed
            // text, and any other format gives an empty string.
            switch (format)
            {
                case "MM.YYYY":
                    sb.Append(val);
                    break;
                case "MM/YYYY":
                    sb.Append(val.Substring(0,2));
                    sb.Append(".");
                    sb.Append(val.Substring(3));
                    break;
            }
            return sb.ToString();
        }
    }
}
