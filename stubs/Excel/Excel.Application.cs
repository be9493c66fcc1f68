/*
 * Stand-in for Microsoft.Office.Interop.Excel (the Excel automation interface), which needs Excel and COM and is not on
 * these machines. It offers only the members that the 003 library (ExcelClass) and the 005 program (ExcelDriver, also
 * through dynamic) call, and hands the work to ClosedXML, so real .xlsx files are read and written. This file: the
 * application, its workbook list, workbooks, their sheet list and the active window. Worksheets and ranges are in
 * Excel.Worksheet.cs and Excel.Range.cs. Only .xlsx is read and written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Holds the Application property, which a class cannot declare under its own name.</summary>
    public abstract class _Application
    {
        public Application Application => (Application)this;
    }

    /// <summary>One Excel session: the open workbooks and the active one.</summary>
    public class Application : _Application
    {
        internal Workbook ActiveWorkbook;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; }

        /// <summary>The window of the active workbook, acting on its active sheet; null without a workbook.</summary>
        public Window ActiveWindow => ActiveWorkbook == null ? null : new Window(ActiveWorkbook.ActiveSheet);

        /// <summary>Ends the session: open workbooks are closed without saving.</summary>
        public void Quit()
        {
            foreach (Workbook wb in Workbooks.Items.ToList())
            {
                wb.Close(false, Missing.Value, Missing.Value);
            }
        }
    }

    public class Workbooks
    {
        private readonly Application _app;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(Application app)
        {
            _app = app;
        }

        /// <summary>Opens an .xlsx file; the password of an unprotected file is ignored, as in Excel.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            var wb = new Workbook(_app, new XLWorkbook(Filename), Filename, ReadOnly is bool ro && ro);
            Items.Add(wb);
            wb.Activate();
            return wb;
        }

        /// <summary>A new workbook with one sheet "Sheet1", or an unsaved copy of the template file.</summary>
        public Workbook Add(object Template)
        {
            XLWorkbook xl;
            if (Template is string path)
            {
                xl = new XLWorkbook(path);
            }
            else
            {
                xl = new XLWorkbook();
                xl.AddWorksheet("Sheet1");
            }
            var wb = new Workbook(_app, xl, null, false);
            Items.Add(wb);
            wb.Activate();
            return wb;
        }
    }

    public interface _Workbook
    {
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public class Workbook : _Workbook
    {
        internal readonly Application App;
        internal readonly XLWorkbook XL;
        private string _path;
        private readonly bool _readOnly;
        private IXLWorksheet _activeSheet;
        // formula cells keep their calculated value in the file, as Excel writes them
        private static readonly SaveOptions SavedAsExcelDoes = new SaveOptions { EvaluateFormulasBeforeSaving = true };

        internal Workbook(Application app, XLWorkbook xl, string path, bool readOnly)
        {
            App = app;
            XL = xl;
            _path = path;
            _readOnly = readOnly;
        }

        /// <summary>The active sheet; the first one once the active sheet was deleted.</summary>
        internal Worksheet ActiveSheet
        {
            get
            {
                if (_activeSheet == null || !XL.Worksheets.Contains(_activeSheet))
                {
                    _activeSheet = XL.Worksheets.First();
                }
                return new Worksheet(this, _activeSheet);
            }
            set
            {
                _activeSheet = value.XL;
                _activeSheet.SetTabActive();
            }
        }

        public Sheets Worksheets => new Sheets(this);

        public void Activate()
        {
            App.ActiveWorkbook = this;
        }

        public void Save()
        {
            if (_path == null || _readOnly)
            {
                throw Interop.Error("The workbook has no file of its own or is read-only; use SaveAs.");
            }
            XL.SaveAs(_path, SavedAsExcelDoes);
        }

        /// <summary>Writes the workbook as .xlsx (the only format offered) and binds it to the new file.</summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            if (!Interop.IsMissing(FileFormat) && Interop.ToInt(FileFormat) != (int)XlFileFormat.xlOpenXMLWorkbook)
            {
                throw Interop.Error("File format " + FileFormat + " is not offered; only xlOpenXMLWorkbook (.xlsx).");
            }
            XL.SaveAs((string)Filename, SavedAsExcelDoes);
            _path = (string)Filename;
        }

        /// <summary>Closes the workbook; SaveChanges true saves it first (under Filename if one is given).</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool save && save)
            {
                if (Filename is string file)
                {
                    SaveAs(file, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                }
                else
                {
                    Save();
                }
            }
            App.Workbooks.Items.Remove(this);
            if (App.ActiveWorkbook == this)
            {
                App.ActiveWorkbook = App.Workbooks.Items.LastOrDefault();
            }
            XL.Dispose();
        }
    }

    /// <summary>The worksheets of a workbook, in tab order; indexes are 1-based.</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook _book;

        internal Sheets(Workbook book)
        {
            _book = book;
        }

        public IEnumerator GetEnumerator()
        {
            return _book.XL.Worksheets.Select(ws => new Worksheet(_book, ws)).ToList().GetEnumerator();
        }

        public object this[object Index] =>
            new Worksheet(_book, Index is string name ? _book.XL.Worksheet(name) : _book.XL.Worksheet(Interop.ToInt(Index)));

        /// <summary>Adds Count sheets (default 1) before Before, after After, or before the active sheet, named
        /// "Sheet&lt;n&gt;"; the last one added becomes active and is returned.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            int position = Before is Worksheet before ? before.XL.Position
                : After is Worksheet after ? after.XL.Position + 1
                : _book.ActiveSheet.XL.Position;
            int count = Interop.IsMissing(Count) ? 1 : Interop.ToInt(Count);
            IXLWorksheet added = null;
            for (int i = 0; i < count; i++)
            {
                int n = _book.XL.Worksheets.Count + 1;
                while (_book.XL.Worksheets.Contains("Sheet" + n))
                {
                    n++;
                }
                added = _book.XL.Worksheets.Add("Sheet" + n, position);
            }
            var ws = new Worksheet(_book, added);
            ws.Activate();
            return ws;
        }
    }

    /// <summary>The active window: split position and frozen panes of the active sheet.</summary>
    public class Window
    {
        private readonly Worksheet _sheet;

        internal Window(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public int SplitColumn
        {
            set { _sheet.XL.SheetView.SplitColumn = value; }
        }

        public int SplitRow
        {
            set { _sheet.XL.SheetView.SplitRow = value; }
        }

        /// <summary>true freezes the rows above and the columns left of the split position.</summary>
        public bool FreezePanes
        {
            set
            {
                IXLSheetView view = _sheet.XL.SheetView;
                view.Freeze(value ? view.SplitRow : 0, value ? view.SplitColumn : 0);
            }
        }
    }

    /// <summary>Argument helpers shared by the stand-in's classes.</summary>
    internal static class Interop
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;

        internal static bool IsMissing(object value)
        {
            return value == null || value is Missing;
        }

        internal static int ToInt(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The error Excel raises through COM for a rejected call.</summary>
        internal static COMException Error(string message)
        {
            return new COMException(message, unchecked((int)0x800A03EC));
        }
    }
}
