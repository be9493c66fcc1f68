/*
 * Base class for fixed-position field readers. Subclass constructors set the name, the .NET type
 * name, the zero-based row, column and length, and an optional condition name. Value then returns
 * the field as text, or null.
 */
namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public abstract class ValueMap
    {
        protected string name;
        protected string type;
        protected int row;
        protected int col;
        protected int len;
        protected string cond;

        public abstract string Value(string[] lines, Conditions conditions);

        public string Name
        {
            get { return name; }
        }

        public string FullName
        {
            // Joins name and type with '#', for example "pnr#System.String".
            get { return name + "#" + type; }
        }

        public string Type
        {
            get { return type; }
        }

        protected string GetText(string[] lines)
        {
            // A line shorter than col + len is cut at its end: with col 10, len 8 and a
            // 14-character line, 4 characters are returned. A line that does not reach col gives
            // null.
            if (lines.Length <= row)
            { return null; }

            int iLength = len;
            if (lines[row].Length < col + len)
            { iLength = lines[row].Length - col; }

            if (iLength <= 0) { return null; }

            return lines[row].Substring(col, iLength);
        }

        /// <summary>
        /// Converts 1-based rows and columns to 0-based but leaves the length as given. "3-5:12:8"
        /// gives r1 = 2, r2 = 4, c = 11, l = 8. "3:12:8" gives r1 = r2 = 2.
        /// </summary>
        protected void GetRCL(string rcl, out int r1, out int r2, out int c, out int l)
        {
            string[] hlpArr = rcl.Split(':');
            string[] hlpArr2 = hlpArr[0].Split('-');

            r1 = int.Parse(hlpArr2[0]) - 1; // Parameter War 1-basiert, Rest anderst
            r2 = int.Parse(hlpArr2[hlpArr2.Length - 1]) - 1;
            c = int.Parse(hlpArr[1]) - 1;
            l = int.Parse(hlpArr[2]);
        }
    }
}
