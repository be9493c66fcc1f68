/*
 * Gives every Excel test a new ExcelClass and its own temp folder, and Dispose closes Excel and
 * deletes the folder. NewWorkbook and Saved belong together: the first creates Test.xlsx with its
 * sheet "Sheet1" in the folder, and the second closes that workbook with saving and opens the file
 * with ClosedXML. People supplies a two-row table whose amounts the tests add up.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using ClosedXML.Excel;
using De.Torderel.DALTEVO.Framework.XLS;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace XLS.Tests
{
    /// <summary>A fresh Excel session and folder per test; saved files are read back with ClosedXML.</summary>
    public abstract class ExcelTestBase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps runs apart, since each test gets its own instance.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "xls-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly ExcelClass Xl;

        protected ExcelTestBase()
        {
            // Only the current thread is set to the invariant culture, so the number text the
            // tests compare, such as "1.5", is written with a point.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Xl = new ExcelClass();
        }

        public void Dispose()
        {
            Xl.CloseExcel();
            Xl.Dispose();
            // Some tests never create a workbook, so the folder may not exist.
            if (Directory.Exists(Dir))
            {
                Directory.Delete(Dir, true);
            }
        }

        protected Excel.Workbook NewWorkbook(out Excel.Worksheet ws)
        {
            Excel.Workbook wb = Xl.CreateWorkbook(Dir, "Test.xlsx");
            ws = Xl.GetWorksheet(wb, "Sheet1");
            return wb;
        }

        protected IXLWorksheet Saved(Excel.Workbook wb, string sheet = "Sheet1")
        {
            // The workbook is closed here and cannot be used afterwards. The file read is always
            // Test.xlsx, so only workbooks from NewWorkbook fit.
            Assert.True(Xl.CloseWorkbook(wb, true).OpSucceeded);
            return new XLWorkbook(Path.Combine(Dir, "Test.xlsx")).Worksheet(sheet);
        }

        protected static DataTable People()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            // Decimal amounts; 1234.5 + 99.25 = 1333.75 is the sum the formula test expects.
            table.Columns.Add("Betrag", typeof(decimal));
            table.Rows.Add("Meyer", 1234.5m);
            table.Rows.Add("Schulz", 99.25m);
            return table;
        }
    }
}
