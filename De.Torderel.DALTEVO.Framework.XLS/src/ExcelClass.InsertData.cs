/*
 * Writes values, DataTable column headers, cell notes and formulas into an Excel worksheet through
 * COM interop, and inserts whole rows or columns. Most operations come in pairs. The overload
 * taking 1-based row and column numbers does the work, and the overload taking a column letter
 * turns that letter into a number by reading the Column of a one-cell range, then delegates. Every
 * method activates the target sheet first and returns a Result that starts as failed with an empty
 * message and becomes succeeded only after the work completes. Failures are caught, logged and
 * turned into a prefixed ErrMsg; a wrapper whose inner call fails rethrows that message as
 * XLSException, so the final message carries both prefixes.
 */
namespace De.Torderel.DALTEVO.Framework.XLS
{
    using De.Torderel.DALTEVO.Framework.Utils;

    using System;
    using System.Data;
    using System.Reflection;

    using MSExcel = Microsoft.Office.Interop.Excel;

    public partial class ExcelClass
    {
        /// <summary>
        /// Places a two-dimensional string array whose top-left corner is given by a row number and
        /// a column letter; the letter is resolved to a column number before delegating to the
        /// four-argument InsertData.
        /// </summary>
        [Obsolete("Nur für Kompatibilität. Typargument hat keine Wirkung. Besser InsertDataDirect verwenden.")]
        public Result InsertData(MSExcel.Worksheet myWS,
                                 string[,] myData,
                                 int iRowStart,
                                 string strColStart)
        {
            // The Result starts as failed with an empty message, so any path that skips the
            // success assignment reports failure.
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // Both range arguments build the same address, because appending an int and
                // appending its ToString text give equal strings; with "C" and row 5 this is the
                // single cell C5, whose Column is 3.
                cell = myWS.Cells.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart];
                var iColStart = cell.Column;

                // A failed inner Result is rethrown so that the shared catch below logs it and
                // prefixes the message once more.
                result = this.InsertData(myWS, myData, iRowStart, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                // The log line starts with the runtime type name of this instance, or with its
                // ToString text when that name is String, followed by the method name and the
                // exception message.
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                                                                            "InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: " + "Error while trying to insert data from string array. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // ReleaseObject runs in finally, so the resolved cell is handed over on both
                // success and failure.
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// The generic argument is reduced to its ToString text before it is written, so the cell
        /// receives text rather than the original value; a null myData throws here, outside any
        /// try, instead of returning a failed Result.
        /// </summary>
        [Obsolete("Nur für Kompatibilität. Typargument hat keine Wirkung. Besser InsertDataDirect verwenden.")]
        public Result InsertData<T>(MSExcel.Worksheet myWS,
                                      T myData,
                                      int iRow,
                                      int iCol)
        {
            // A typed table or row (derived type) binds here rather than to its own overload: hand it on.
            if (myData is DataTable table) return this.InsertData(myWS, table, iRow, iCol);
            if (myData is DataRow row) return this.InsertData(myWS, row, iRow, iCol);
            // Calls the typed InsertDataDirect with the converted text and the same row and column
            // numbers.
            return this.InsertDataDirect<string>(myWS, myData.ToString(), iRow, iCol);
        }
        /// <summary>
        /// Writes one value into the cell at a 1-based row and column, passing the typed value as
        /// it is; this is the overload the other single-value methods end in.
        /// </summary>
        public Result InsertDataDirect<T>(MSExcel.Worksheet myWS, T myData, int iRow, int iCol)
        {
            var result = new Result(false, string.Empty);

            try
            {
                myWS.Activate();
                // Assigning through the Cells indexer sets the cell value over COM; a row or
                // column of zero or beyond the sheet limits makes COM throw, which the catch turns
                // into a failed Result.
                myWS.Cells[iRow, iCol] = myData;

                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " + "InsertData<T>: " + ex.Message);
                result.ErrMsg = "InsertData: " + "Error while trying to insert generic data. " + ex.Message;
                result.OpSucceeded = false;
            }
            return result;
        }

        /// <summary>
        /// Converts myData with ToString, exactly like the obsolete overload, so a null value
        /// throws to the caller, and then resolves the column letter through the string-column
        /// InsertDataDirect.
        /// </summary>
        public Result InsertData<T>(MSExcel.Worksheet myWS, T myData, int iRow, string strCol)
        {
            if (myData is DataTable table) return this.InsertData(myWS, table, iRow, strCol);
            if (myData is DataRow row) return this.InsertData(myWS, row, iRow, strCol);
            return this.InsertDataDirect<string>(myWS, myData.ToString(), iRow, strCol);
        }
        /// <summary>
        /// Accepts a column letter, finds its number and delegates to the integer-column
        /// InsertDataDirect with the original typed value.
        /// </summary>
        public Result InsertDataDirect<T>(MSExcel.Worksheet myWS,
                                    T myData,
                                    int iRow,
                                    string strCol)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // The row number is used only to form a valid address; only the Column of the
                // resulting range is read.
                cell = myWS.Cells.Range[strCol + iRow.ToString(), strCol + iRow];
                var iCol = cell.Column;

                // Delegates with the same generic type, so the value reaches the cell unchanged.
                result = this.InsertDataDirect<T>(myWS, myData, iRow, iCol);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                // The error text built here embeds the type name and the method tag, and it is
                // placed into ErrMsg after the generic prefix.
                var error = (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                            "InsertData<T>: " + ex.Message;

                result.ErrMsg = "InsertData: " +
                                "Error while trying to insert generic data. " +
                                error;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Writes each DataColumn name across the row iRowStart, starting at iColStart, and then
        /// hands the table to InsertData one row lower. With three columns, row 2 and column 4, the
        /// headers fill D2:F2 and the data starts at row 3, column 4. A null table throws inside
        /// the try and comes back as a failed Result.
        /// </summary>
        public Result InsertDataWithColumnHeader(MSExcel.Worksheet myWS,
                                              DataTable myData,
                                              int iRowStart,
                                              int iColStart)
        {
            var result = new Result(false, string.Empty);
            var curCol = iColStart;

            try
            {
                myWS.Activate();

                // Columns are written in the table's column order, one cell to the right each
                // time; a table with no columns writes no headers.
                foreach (DataColumn column in myData.Columns)
                {
                    myWS.Cells[iRowStart, curCol] = column.ColumnName;
                    ++curCol;
                }

                // The data starts at iRowStart + 1 so that it does not overwrite the header row
                // just written.
                result = this.InsertData(myWS, myData, iRowStart + 1, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                    (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                    "InsertDataWithColumnHeader: " + ex.Message);
                result.ErrMsg = "InsertDataWithColumnHeader: " +
                                "Error while trying to insert data with column header from datatable. " +
                                ex.Message;
                result.OpSucceeded = false;
            }
            return result;
        }

        /// <summary>
        /// Resolves the starting column letter to a number and delegates to the integer overload,
        /// which writes both the headers and the data.
        /// </summary>
        public Result InsertDataWithColumnHeader(MSExcel.Worksheet myWS,
                                                 DataTable myData,
                                                 int iRowStart,
                                                 string strColStart)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // The starting row forms the address here; any row would return the same Column.
                cell = myWS.Cells.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart];
                var iColStart = cell.Column;

                result = this.InsertDataWithColumnHeader(myWS, myData, iRowStart, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name)
                                    + " "
                                    + "InsertDataWithColumnHeader: " + ex.Message);
                result.ErrMsg = "InsertDataWithColumnHeader: " +
                                "Error while trying to insert data with column header from datatable. " +
                                ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Attaches a cell note to one cell given by 1-based row and column numbers.
        /// </summary>
        public Result InsertComment(MSExcel.Worksheet myWS, string strComment, int iRow, int iCol)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // The Cells indexer returns the single cell at that position as a Range.
                cell = myWS.Cells[iRow, iCol];
                // NoteText receives the comment text, and Missing.Value fills its optional start
                // and length arguments in the COM call.
                cell.NoteText(strComment, Missing.Value, Missing.Value);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertComment: " + ex.Message);
                result.ErrMsg = "InsertComment: " + "Error while trying to insert comment. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Resolves the column letter to a number and delegates to the integer overload of
        /// InsertComment.
        /// </summary>
        public Result InsertComment(MSExcel.Worksheet myWS, string strComment, int iRow, string strCol)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                cell = myWS.Cells.Range[strCol + iRow.ToString(), strCol + iRow];
                var iCol = cell.Column;

                // When the inner call fails it has already logged once, so the rethrow below logs
                // the same failure a second time with the outer prefix.
                result = this.InsertComment(myWS, strComment, iRow, iCol);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertComment: " + ex.Message);
                result.ErrMsg = "InsertComment: " + "Error while trying to insert comment. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Fills a rectangular block with one formula. The formula is written into the start cell
        /// and then copied across the block, which lets Excel shift relative references per cell.
        /// The block size comes from absolute differences, so it always begins at the start cell
        /// and grows down and to the right whatever order the bounds are given in.
        /// </summary>
        public Result InsertFormula(MSExcel.Worksheet myWS,
                                    string strFormula,
                                    int iRowStart,
                                    int iRowEnd,
                                    int iColStart, 
                                    int iColEnd)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cellStart = null;
            MSExcel.Range cellEnd = null;
            MSExcel.Range cellOrigin = null;
            try
            {
                myWS.Activate();
                // Calculation is switched on for the sheet so that the written and copied formulas
                // are evaluated.
                myWS.EnableCalculation = true;
                cellStart = myWS.Cells[iRowStart, iColStart];
                // Setting Formula stores the string as a formula, so it needs the leading equals
                // sign and formula syntax in the form the Formula property accepts.
                cellStart.Formula = strFormula;
                cellOrigin = myWS.Cells[iRowStart, iColStart];
                // Resize takes a row count and a column count: rows 2 to 4 and columns 3 to 3 give
                // Resize[3, 1], a block of three rows in column C starting at row 2.
                cellEnd = cellOrigin.Resize[Math.Abs(iRowEnd - iRowStart) + 1, Math.Abs(iColEnd - iColStart) + 1];
                // Copying onto a block that includes the source cell also rewrites the source
                // cell; for a one-cell block it copies the cell onto itself.
                cellStart.Copy(cellEnd);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertFormula: " + ex.Message);
                result.ErrMsg = "InsertFormula: " + "Error while trying to insert formula. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cellStart);
                ReleaseObject(cellOrigin);
                ReleaseObject(cellEnd);
            }
            return result;
        }

        /// <summary>
        /// Resolves both column letters against the starting row and delegates to the
        /// integer-column InsertFormula with the same row bounds.
        /// </summary>
        public Result InsertFormula(MSExcel.Worksheet myWS, 
                                    string strFormula, 
                                    int iRowStart, 
                                    int iRowEnd,
                                    string strColStart, 
                                    string strColEnd)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // Only Column is read from this range, so the row in the address has no effect on
                // the result.
                cell = myWS.Cells.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart];
                var iColStart = cell.Column;

                // The cell variable is reused for the end column, so the first range is released
                // before it is replaced.
                ReleaseObject(cell);
                cell = myWS.Cells.Range[strColEnd + iRowStart.ToString(), strColEnd + iRowStart];
                var iColEnd = cell.Column;

                result = this.InsertFormula(myWS, strFormula, iRowStart, iRowEnd, iColStart, iColEnd);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertFormula: " + ex.Message);
                result.ErrMsg = "InsertFormula: " + "Error while trying to insert formula. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Builds a Sum formula over a lettered rectangle and writes it into a single target cell.
        /// </summary>
        public Result InsertFormulaSum(MSExcel.Worksheet myWS,
                                       int iRowStartSum,
                                       int iRowEndSum,
                                       string strColStartSum,
                                       string strColEndSum,
                                       int iRowEnterSum,
                                       int iColEnterSum,
                                       bool bGerman)
        {
            // With start "B" and row 2, end "B" and row 10, the formula becomes =Sum(B2:B10); the
            // row numbers are appended without any check on their order.
            var strFormula = "=Sum(" + strColStartSum + iRowStartSum.ToString() + ":" + strColEndSum + iRowEndSum.ToString() + ")";
            // Passing the target row and column as both start and end makes the block one cell, so
            // Resize[1, 1] copies the formula onto its own cell.
            return this.InsertFormula(myWS, strFormula, iRowEnterSum, iRowEnterSum, iColEnterSum, iColEnterSum);
        }

        /// <summary>
        /// Resolves the target column letter to a number and delegates to the integer-target
        /// InsertFormulaSum, passing bGerman through unchanged.
        /// </summary>
        public Result InsertFormulaSum(MSExcel.Worksheet myWS, 
                                       int iRowStartSum, 
                                       int iRowEndSum, 
                                       string strColStartSum, 
                                       string strColEndSum, 
                                       int iRowEnterSum, 
                                       string strColEnterSum, 
                                       bool bGerman)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // Row 1 forms the address only so that the letter can be resolved; the sum itself
                // is written into iRowEnterSum.
                cell = myWS.Cells.Range[strColEnterSum + "1", strColEnterSum + "1"];
                var iColEnterSum = cell.Column;

                result = this.InsertFormulaSum(myWS, iRowStartSum, iRowEndSum, strColStartSum, strColEndSum, iRowEnterSum, iColEnterSum, bGerman);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertFormulaSum: " + ex.Message);
                result.ErrMsg = "InsertFormulaSum: " +
                                "Error while trying to insert sum formula. " +
                                ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }

        /// <summary>
        /// Inserts whole rows and shifts the existing rows downward.
        /// </summary>
        public Result InsertRow(MSExcel.Worksheet myWS, int iRowStart, int iRowCount, bool bBefore)
        {
            var result = new Result(false, string.Empty);
            int iInsertRowStart;
            // When bBefore is set the insertion starts at iRowStart, which pushes that row down;
            // otherwise it starts one row lower, so iRowStart stays in place and the new rows
            // appear below it.
            if (bBefore)
            {
                iInsertRowStart = iRowStart;
            }
            else
            {
                iInsertRowStart = iRowStart + 1;
            }
            MSExcel.Range row = null;
            try
            {
                myWS.Activate();

                // Column 1 is used only to address the rows; EntireRow widens the span to full
                // rows before the insert.
                row = myWS.Range[myWS.Cells[iInsertRowStart, 1], myWS.Cells[iInsertRowStart + iRowCount - 1, 1]].EntireRow;
                row.Insert(MSExcel.XlInsertShiftDirection.xlShiftDown, false);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertRow: " + ex.Message);
                result.ErrMsg = "InsertRow: " + "Error while trying to insert row. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(row);
            }
            return result;
        }

        /// <summary>
        /// Inserts whole columns and shifts the existing columns to the right, using the same
        /// before-or-after rule as InsertRow.
        /// </summary>
        public Result InsertColumn(MSExcel.Worksheet myWS, int iColStart, int iColCount, bool bBefore)
        {
            var result = new Result(false, string.Empty);
            int iInsertColStart;
            if (bBefore)
            {
                iInsertColStart = iColStart;
            }
            else
            {
                iInsertColStart = iColStart + 1;
            }
            MSExcel.Range col = null;
            try
            {
                myWS.Activate();

                // Row 1 is used only to address the columns; EntireColumn widens the span to full
                // columns before the insert.
                col = myWS.Range[myWS.Cells[1, iInsertColStart], myWS.Cells[1, iInsertColStart + iColCount - 1]].EntireColumn;
                col.Insert(MSExcel.XlInsertShiftDirection.xlShiftToRight, false);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertColumn: " + ex.Message);
                result.ErrMsg = "InsertColumn: " + "Error while trying to insert column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(col);
            }
            return result;
        }

        /// <summary>
        /// Resolves the column letter through row 1 and delegates to the integer-column
        /// InsertColumn.
        /// </summary>
        public Result InsertColumn(MSExcel.Worksheet myWS, string strColStart, int iColCount, bool bBefore)
        {
            var result = new Result(false, string.Empty);
            MSExcel.Range cell = null;
            try
            {
                myWS.Activate();

                // With "D" the address is D1, whose Column is 4; the bBefore choice is made later
                // by the integer overload.
                cell = myWS.Cells.Range[strColStart + "1", strColStart + "1"];
                int iColStart = cell.Column;

                result = this.InsertColumn(myWS, iColStart, iColCount, bBefore);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error,
                                   (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " " +
                                    "InsertColumn: " + ex.Message);
                result.ErrMsg = "InsertColumn: " + "Erro while trying to insert column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return result;
        }
    }
}
