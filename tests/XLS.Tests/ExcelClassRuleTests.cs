/*
 * Checks rules of ExcelClass that other code rests on. InsertRow and InsertColumn move a marker
 * cell by exactly the number of rows or columns asked, on the chosen side. InsertData takes a
 * typed DataTable subclass and its typed row through both the numeric and the letter column
 * overloads. Each test works on a new workbook from ExcelTestBase.
 */
using System;
using System.Data;
using De.Torderel.DALTEVO.Framework.XLS;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace XLS.Tests
{
    /// <summary>The rules the jobs rest on: how much an insert adds, which overload a typed table or row takes.</summary>
    public class ExcelClassRuleTests : ExcelTestBase
    {
        /// <summary>
        /// Rows are inserted at row 2 and columns at column B. Inserting before moves the mark at
        /// that place: one row moves A2 to A3. Inserting after starts one place later: two rows
        /// move A3 to A5, and two columns move C1 to E1.
        /// </summary>
        [Theory]
        [InlineData(true, 1, true, "A2", "A3")]
        [InlineData(true, 2, false, "A3", "A5")]
        [InlineData(false, 1, true, "B1", "C1")]
        [InlineData(false, 2, false, "C1", "E1")]
        public void InsertRowAndInsertColumnAddAsManyAsAsked(bool rows, int count, bool before, string mark, string movedTo)
        {
            NewWorkbook(out Excel.Worksheet ws);
            ws.Cells.Range[mark, mark].Value2 = "x";

            Assert.True((rows ? Xl.InsertRow(ws, 2, count, before) : Xl.InsertColumn(ws, "B", count, before)).OpSucceeded);

            // The used range is only the marker, so the insert wrote nothing else.
            Assert.Equal(new[,] { { "x" } }, Xl.GetUsedRangeData(ws));
            // UsedRange.Column counts from 1 and GetColumnName from 0, so column 3 gives
            // GetColumnName(2) = "C" and, with row 1, "C1".
            Assert.Equal(movedTo, Xl.GetColumnName(ws.UsedRange.Column - 1) + ws.UsedRange.Row);
        }

        /// <summary>
        /// Overriding GetRowType and NewRowFromBuilder makes Rows.Add build PersonRow instances,
        /// which the cast below relies on.
        /// </summary>
        public class PersonTable : DataTable
        {
            public PersonTable()
            {
                Columns.Add("Name");
                Columns.Add("Ort");
            }

            protected override Type GetRowType() => typeof(PersonRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PersonRow(builder);
        }

        public class PersonRow : DataRow
        {
            internal PersonRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void ATypedTableOrRowIsWrittenAsData(bool row, bool letter)
        {
            NewWorkbook(out Excel.Worksheet ws);
            var table = new PersonTable();
            var person = (PersonRow)table.Rows.Add("Meyer", "Nürnberg");

            // The flags pick one of four InsertData overloads: row or table, and a column number
            // or a column letter.
            Assert.True((row ? (letter ? Xl.InsertData(ws, person, 1, "A") : Xl.InsertData(ws, person, 1, 1))
                             : (letter ? Xl.InsertData(ws, table, 1, "A") : Xl.InsertData(ws, table, 1, 1))).OpSucceeded);

            // A single row with no header row is expected.
            Assert.Equal(new[,] { { "Meyer", "Nürnberg" } }, Xl.GetUsedRangeData(ws));
        }
    }
}
