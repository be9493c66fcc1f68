/*
 * Stand-in for Microsoft.Office.Interop.Excel's Worksheet and PageSetup over ClosedXML (see Excel.Application.cs):
 * name, activation, copy, delete, cells, ranges by address or corner cells (also the Range(a, b) call through
 * dynamic), the used range, and page header and footer texts.
 */
using System.Dynamic;
using System.Reflection;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet : DynamicObject
    {
        internal readonly Workbook Book;
        internal readonly IXLWorksheet XL;

        internal Worksheet(Workbook book, IXLWorksheet xl)
        {
            Book = book;
            XL = xl;
        }

        public string Name
        {
            get { return XL.Name; }
            set { XL.Name = value; }
        }

        public Application Application => Book.App;

        /// <summary>ClosedXML calculates formulas when they are read, so this setting has nothing to switch.</summary>
        public bool EnableCalculation { get; set; } = true;

        public void Activate()
        {
            Book.ActiveSheet = this;
            Book.Activate();
        }

        public void Delete()
        {
            if (Book.XL.Worksheets.Count == 1)
            {
                throw Interop.Error("A workbook must contain at least one worksheet.");
            }
            XL.Delete();
        }

        /// <summary>Copies the sheet before Before or after After, named like Excel's copies ("Name (2)").</summary>
        public void Copy(object Before, object After)
        {
            Worksheet target = (Before as Worksheet) ?? (After as Worksheet);
            if (target == null)
            {
                throw Interop.Error("Copy needs Before or After.");
            }
            int n = 2;
            while (target.Book.XL.Worksheets.Contains(XL.Name + " (" + n + ")"))
            {
                n++;
            }
            IXLWorksheet copy = XL.CopyTo(target.Book.XL, XL.Name + " (" + n + ")");
            copy.Position = target.XL.Position + (Before is Worksheet ? 0 : 1);
        }

        /// <summary>The sheet after this one, or null for the last.</summary>
        public object Next =>
            XL.Position < Book.XL.Worksheets.Count ? new Worksheet(Book, Book.XL.Worksheet(XL.Position + 1)) : null;

        public CellsRange Cells => new CellsRange(this);

        public Range Columns => new Range(this, 1, 1, Interop.MaxRow, Interop.MaxColumn, 'k');

        /// <summary>From the first to the last cell holding a value, formula, format or note; A1 on an empty sheet.</summary>
        public Range UsedRange
        {
            get
            {
                IXLRange used = XL.RangeUsed(XLCellsUsedOptions.All);
                return used == null ? new Range(this, 1, 1, 1, 1)
                    : new Range(this, used.FirstRow().RowNumber(), used.FirstColumn().ColumnNumber(),
                        used.LastRow().RowNumber(), used.LastColumn().ColumnNumber());
            }
        }

        public PageSetup PageSetup => new PageSetup(XL.PageSetup);

        /// <summary>Range[Cell1, Cell2]: addresses ("A1", "A1:C3", "B:D", "2:4") or ranges; the block spanning both.</summary>
        public RangeIndexer Range => new RangeIndexer(get_Range);

        public Range get_Range(object Cell1, object Cell2)
        {
            Range first = ToRange(Cell1);
            if (Interop.IsMissing(Cell2))
            {
                return first;
            }
            Range second = ToRange(Cell2);
            return new Range(this, System.Math.Min(first.Row1, second.Row1), System.Math.Min(first.Col1, second.Col1),
                System.Math.Max(first.Row2, second.Row2), System.Math.Max(first.Col2, second.Col2));
        }

        /// <summary>The call form Range(Cell1, Cell2) that late-bound callers use.</summary>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            if (binder.Name == "Range" && args.Length >= 1 && args.Length <= 2)
            {
                result = get_Range(args[0], args.Length == 2 ? args[1] : Missing.Value);
                return true;
            }
            return base.TryInvokeMember(binder, args, out result);
        }

        private Range ToRange(object cell)
        {
            if (cell is Range range)
            {
                return range;
            }
            Match m = Regex.Match(cell as string ?? "", @"^\$?([A-Za-z]{0,3})\$?(\d*)(?::\$?([A-Za-z]{0,3})\$?(\d*))?$");
            if (!m.Success || (m.Groups[1].Value + m.Groups[2].Value).Length == 0)
            {
                throw Interop.Error("Not a cell address: '" + cell + "'.");
            }
            string c1 = m.Groups[1].Value, r1 = m.Groups[2].Value;
            string c2 = m.Groups[3].Success ? m.Groups[3].Value : c1, r2 = m.Groups[4].Success ? m.Groups[4].Value : r1;
            if ((c1.Length == 0) != (c2.Length == 0) || (r1.Length == 0) != (r2.Length == 0))
            {
                throw Interop.Error("Not a cell address: '" + cell + "'.");
            }
            return new Range(this, r1.Length == 0 ? 1 : int.Parse(r1), c1.Length == 0 ? 1 : ColumnNumber(c1),
                r2.Length == 0 ? Interop.MaxRow : int.Parse(r2),
                c2.Length == 0 ? Interop.MaxColumn : ColumnNumber(c2));
        }

        private static int ColumnNumber(string letters)
        {
            int number = 0;
            foreach (char ch in letters.ToUpperInvariant())
            {
                number = number * 26 + (ch - 'A' + 1);
            }
            return number;
        }
    }

    /// <summary>The printed page header and footer texts (Excel's &amp; codes kept as they are).</summary>
    public class PageSetup
    {
        private readonly IXLPageSetup _setup;

        internal PageSetup(IXLPageSetup setup)
        {
            _setup = setup;
        }

        public string LeftHeader { set { Set(_setup.Header.Left, value); } }
        public string CenterHeader { set { Set(_setup.Header.Center, value); } }
        public string RightHeader { set { Set(_setup.Header.Right, value); } }
        public string LeftFooter { set { Set(_setup.Footer.Left, value); } }
        public string CenterFooter { set { Set(_setup.Footer.Center, value); } }

        private static void Set(IXLHFItem item, string text)
        {
            item.Clear(XLHFOccurrence.AllPages);
            item.AddText(text ?? "", XLHFOccurrence.AllPages);
        }
    }
}
