/*
 * Runs each group of ExcelClass jobs once, each on a new Excel session and temp folder from
 * ExcelTestBase. Most tests write through Excel interop, close the workbook with saving through
 * Saved, and check the saved file with ClosedXML. What is checked is therefore what reaches the
 * file, not what Excel holds in memory. Other tests read files through OleDb, look at the answers
 * for a file that does not exist, and convert column indexes to letters and back.
 */
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using De.Torderel.DALTEVO.Framework.XLS;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace XLS.Tests
{
    /// <summary>One test per job group of ExcelClass.</summary>
    public class ExcelClassTests : ExcelTestBase
    {
        [Fact]
        public void WorkbooksAreCreatedSavedUnderANewNameAndOpenedAgain()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet ws);
            // A second CreateWorkbook under the name NewWorkbook already used is expected to give
            // null.
            Assert.Null(Xl.CreateWorkbook(Dir, "Test.xlsx"));
            Xl.InsertDataDirect(ws, "Wert", 1, 1);
            Assert.True(Xl.SaveWorkbookAs(wb, Dir, "Kopie.xlsx", Excel.XlFileFormat.xlOpenXMLWorkbook).OpSucceeded);
            // Closing without saving leaves Test.xlsx with an empty A1, as the last assert checks,
            // while the value lives on in Kopie.xlsx.
            Assert.True(Xl.CloseWorkbook(wb, false).OpSucceeded);

            Excel.Workbook copy = Xl.OpenWorkbook(Path.Combine(Dir, "Kopie.xlsx"), null, true);
            Assert.Equal("Wert", Xl.GetCellData(Xl.GetWorksheet(copy, "Sheet1"), 1, 1));
            Assert.True(new XLWorkbook(Path.Combine(Dir, "Test.xlsx")).Worksheet(1).Cell(1, 1).IsEmpty());
        }

        [Fact]
        public void SheetsAreCreatedCopiedRenamedAndDeleted()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet sheet1);
            Excel.Worksheet daten = Xl.CreateWorksheet(wb, "Daten");
            // The expected order at the end shows Ende placed after Sheet1, and Daten and its copy
            // placed before it.
            Xl.CreateWorksheet(wb, "Ende", sheet1, false);
            Assert.True(Xl.CopyWorksheet(daten, "Kopie", daten).OpSucceeded);
            Assert.True(Xl.RenameWorksheet(wb, "Sheet1", "Rest").OpSucceeded);
            Assert.True(Xl.DeleteWorksheet(daten).OpSucceeded);
            // Looking up "kopie" in lower case finds nothing, so sheet names are matched with
            // case.
            Assert.Null(Xl.GetWorksheet(wb, "kopie"));

            // Sheet1 is now named Rest, so Saved must open Rest.
            Assert.Equal(new[] { "Kopie", "Rest", "Ende" }, Saved(wb, "Rest").Workbook.Worksheets.Select(s => s.Name));
        }

        [Fact]
        public void TablesGridsFormulasAndCommentsAreWritten()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet ws);
            // With the header at B2 the data sit in rows 3 and 4: Name in column B, Betrag in
            // column C (C3 = 1234.5, C4 = 99.25).
            Assert.True(Xl.InsertDataWithColumnHeader(ws, People(), 2, "B").OpSucceeded);
            // Writes SUM(C3:C4) into C5; 1234.5 + 99.25 = 1333.75.
            Assert.True(Xl.InsertFormulaSum(ws, 3, 4, "C", "C", 5, "C", false).OpSucceeded);
            // Row 6 from column 2: B6 gets "x" and C6 gets "12", which is read back below as the
            // number 12.
            Assert.True(Xl.InsertData(ws, new[,] { { "x", "12" } }, 6, 2).OpSucceeded);
            Assert.True(Xl.InsertComment(ws, "geprüft", 3, "B").OpSucceeded);

            IXLWorksheet saved = Saved(wb);
            Assert.Equal("Name", saved.Cell("B2").GetText());
            Assert.Equal("Schulz", saved.Cell("B4").GetText());
            Assert.Equal(1234.5, saved.Cell("C3").GetDouble());
            Assert.Equal("SUM(C3:C4)", saved.Cell("C5").FormulaA1);
            // GetDouble reads the result stored in the file, which Excel computed before saving.
            Assert.Equal(1333.75, saved.Cell("C5").GetDouble());
            Assert.Equal(12, saved.Cell("C6").GetDouble());
            Assert.Equal("geprüft", saved.Cell("B3").GetComment().Text);
        }

        [Fact]
        public void CellsBlocksAndTheUsedRangeAreReadAsText()
        {
            NewWorkbook(out Excel.Worksheet ws);
            // The block starts at B2: B2 "a", C2 "1.5", B3 empty text, C3 "b".
            Xl.InsertData(ws, new[,] { { "a", "1.5" }, { "", "b" } }, 2, 2);

            Assert.Equal("1.5", Xl.GetCellData(ws, 2, "C"));
            // B3 was written as an empty string, yet a single-cell read gives null, while the
            // used-range read below gives "".
            Assert.Null(Xl.GetCellData(ws, 3, 2));
            // The corners are passed as rows 3 and 2 and columns C and B, and the result still
            // starts at B2.
            Assert.Equal(new[,] { { "a", "1.5" }, { null, "b" } }, Xl.GetCellData(ws, 3, 2, "C", "B"));
            Assert.Equal(new[,] { { "a", "1.5" }, { "", "b" } }, Xl.GetUsedRangeData(ws));
        }

        [Fact]
        public void AOneCellSheetGivesItsUsedRange()
        {
            NewWorkbook(out Excel.Worksheet ws);
            Xl.InsertDataDirect(ws, "Titel", 3, 2);

            // Even one used cell comes back as a 1×1 array, not as a single value.
            Assert.Equal(new[,] { { "Titel" } }, Xl.GetUsedRangeData(ws));
        }

        [Fact]
        public void FilesAreReadThroughOleDbPerSheet()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet ws);
            Xl.InsertDataWithColumnHeader(Xl.CreateWorksheet(wb, "Daten"), People(), 1, 1);
            Xl.CloseWorkbook(wb, true);
            string file = Path.Combine(Dir, "Test.xlsx");

            // Sheets come back as tables named with a trailing $. With the header row used as
            // column names, Rows[1] is Schulz, and its Betrag is compared as the double 99.25.
            DataSet data = Xl.GetFileData(file, true);
            Assert.Equal(new[] { "Daten$", "Sheet1$" }, data.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal(99.25, data.Tables["Daten$"].Rows[1]["Betrag"]);
            // Without a header, the header line is data in Rows[0] and columns are named F1, F2,
            // so Meyer sits in Rows[1]["F1"].
            DataTable raw = Xl.GetSheetData(file, "Daten", null);
            Assert.Equal(new object[] { "Name", "Betrag" }, raw.Rows[0].ItemArray);
            Assert.Equal("Meyer", raw.Rows[1]["F1"]);
        }

        [Fact]
        public void ReadingAWorkbookThatDoesNotExistGivesTheCodesAnswer()
        {
            string missing = Path.Combine(Dir, "fehlt.xlsx");

            // For a missing file the three readers answer differently: GetFileData throws
            // XLSException, while GetSheetData and OpenWorkbook return null.
            Assert.Throws<XLSException>(() => Xl.GetFileData(missing, true));
            Assert.Null(Xl.GetSheetData(missing, "Sheet1", null));
            Assert.Null(Xl.OpenWorkbook(missing));
        }

        [Fact]
        public void RowsColumnsAndCellsAreDeletedCopiedAndInserted()
        {
            NewWorkbook(out Excel.Worksheet ws);
            Xl.InsertData(ws, new[,] { { "a1", "b1", "c1" }, { "a2", "b2", "c2" }, { "a3", "b3", "c3" } }, 1, 1);
            Assert.True(Xl.DeleteRow(ws, 2, 2).OpSucceeded);
            Assert.True(Xl.DeleteColumn(ws, "B", "B").OpSucceeded);
            Assert.True(Xl.CopyRow(ws, 1, 1, 4).OpSucceeded);
            Assert.True(Xl.CopyCells(ws, 2, "B", 3, "A").OpSucceeded);
            Assert.True(Xl.DeleteCells(ws, 1, "A", true).OpSucceeded);
            Assert.True(Xl.InsertCells(ws, 1, 1, "B", "B", false).OpSucceeded);

            // Trace: after deleting row 2 and column B, rows are "a1 c1" and "a3 c3". Row 1 is
            // copied to row 4, and B2 (c3) is copied to A3. Deleting A1 with true shifts column A
            // up to a3, c3, a1. Inserting at B1 with false pushes c1 right to C1.
            Assert.Equal(new[,] { { "a3", "", "c1" }, { "c3", "c3", "" }, { "a1", "", "" }, { "", "c1", "" } }, Xl.GetUsedRangeData(ws));
        }

        [Fact]
        public void FormatsColoursFontsFramesAndLayoutAreSet()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet ws);
            // The thread culture is invariant; ExcelCulture is set to de-DE only for ExcelClass,
            // and the expected codes below are "#,##0.00" and "dd.MM.yyyy".
            Xl.ExcelCulture = new CultureInfo("de-DE");
            Assert.True(Xl.FormatDecimal(ws, 1, 2, "A", "A").OpSucceeded);
            Assert.True(Xl.FormatDate(ws, 1, 1, 2, 2, true).OpSucceeded);
            Assert.True(Xl.SetBackgroundColor(ws, 1, 1, "A", "B", Color.Red).OpSucceeded);
            Assert.True(Xl.SetFont(ws, 1, 1, 1, 1, "Arial", 14, true, false, Color.Blue).OpSucceeded);
            // The frame covers A1:B2, and its bottom edge is checked on row 2: the style on B2,
            // the colour on A2.
            Assert.True(Xl.SetFrame(ws, 1, 2, 1, 2, Excel.XlBordersIndex.xlEdgeBottom, Color.Lime, Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium).OpSucceeded);
            Assert.True(Xl.SetHorizontalAlignment(ws, 1, 1, "A", "A", Excel.XlHAlign.xlHAlignRight).OpSucceeded);
            Assert.True(Xl.SetColumnWidth(ws, "C", "D", 20).OpSucceeded);
            // One row and no columns frozen, seen in the file as SplitRow 1.
            Assert.True(Xl.FreezePanes(ws, 1, 0).OpSucceeded);
            Assert.True(Xl.SetHeaderTextCenter(ws, "Liste").OpSucceeded);

            IXLWorksheet saved = Saved(wb);
            IXLStyle a1 = saved.Cell("A1").Style;
            Assert.Equal("#,##0.00", saved.Cell("A2").Style.NumberFormat.Format);
            Assert.Equal("dd.MM.yyyy", saved.Cell("B1").Style.NumberFormat.Format);
            Assert.Equal(XLColor.FromArgb(255, 0, 0), saved.Cell("B1").Style.Fill.BackgroundColor);
            Assert.Equal(new object[] { "Arial", 14.0, true, XLColor.FromArgb(0, 0, 255) }, new object[] { a1.Font.FontName, a1.Font.FontSize, a1.Font.Bold, a1.Font.FontColor });
            Assert.Equal(XLBorderStyleValues.Medium, saved.Cell("B2").Style.Border.BottomBorder);
            Assert.Equal(XLColor.FromArgb(0, 255, 0), saved.Cell("A2").Style.Border.BottomBorderColor);
            Assert.Equal(XLAlignmentHorizontalValues.Right, a1.Alignment.Horizontal);
            Assert.Equal(20, saved.Column("D").Width);
            Assert.Equal(1, saved.SheetView.SplitRow);
            Assert.Equal("Liste", saved.PageSetup.Header.Center.GetText(XLHFOccurrence.OddPages));
        }

        [Fact]
        public void PanesAreFrozenOnTheGivenSheetWhileAnotherIsActive()
        {
            Excel.Workbook wb = NewWorkbook(out Excel.Worksheet ws);
            // Adding Daten gives the workbook a second sheet, so the freeze must go to ws by
            // reference and not to whichever sheet is current.
            Xl.CreateWorksheet(wb, "Daten");

            Assert.True(Xl.FreezePanes(ws, 1, 0).OpSucceeded);

            Assert.Equal(1, Saved(wb).SheetView.SplitRow);
        }

        /// <summary>
        /// Indexes count from 0: 26 is the first two-letter name, and 701 = 26 + 26 × 26 − 1 is the
        /// last one, so 702 gives AAA.
        /// </summary>
        [Theory]
        [InlineData(0, "A")]
        [InlineData(25, "Z")]
        [InlineData(26, "AA")]
        [InlineData(27, "AB")]
        [InlineData(701, "ZZ")]
        [InlineData(702, "AAA")]
        public void ColumnIndexesAndLettersConvertBothWays(int index, string letters)
        {
            Assert.Equal(letters, Xl.GetColumnName(index));
            Assert.Equal(index, Xl.GetColumnIndex(letters));
        }
    }
}
