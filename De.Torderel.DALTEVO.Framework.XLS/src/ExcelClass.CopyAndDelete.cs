/*
 * Copies blocks of cells and deletes whole rows or columns on an Excel worksheet through the
 * Interop object model, and reports each outcome as a Result instead of throwing. Overloads that
 * take column letters turn each letter into a column number by reading the Column of that letter's
 * cell in row 1. They then call the all-numeric CopyCells or DeleteColumn, which does the Excel
 * work. When that inner call fails, the outer overload throws its message, catches it, logs it
 * again and adds its own prefix, so a failure is logged once at each level it passes through.
 * Every method activates the sheet first and passes its range to ReleaseObject in a finally block.
 */
using System;
using Microsoft.Office.Interop.Excel;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// copies single cell from one cell to another
        /// </summary>
        /// <param name="myWS">worksheet</param>
        /// <param name="iRowCopy">row index (numeric) of cell to be copied</param>
        /// <param name="strColCopy">column index (alphabetical) of cell to be copied</param>
        /// <param name="iRowInsert">row index (numeric) cell should be copied to</param>
        /// <param name="strColInsert">column index (alphabetical) cell should be copied to</param>
        /// <returns>Result object</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopy, string strColCopy, int iRowInsert, string strColInsert)
        {
            // The result starts as a failure with an empty message and becomes successful only
            // when the numeric overload reports success, so an exception from any earlier lookup
            // leaves the flag false.
            Result result = new Result(false, string.Empty);
            Range copy_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();
                
                //get to cell
                copy_range = myWS.get_Range(strColInsert + "1", strColInsert + "1");
                // Reading Column of the single cell built from the letters plus "1" turns the
                // letters into a 1-based number: "C" gives C1 and 3, and "AB" gives AB1 and 28.
                int iColInsert = copy_range.Column;

                //get from cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopy + "1", strColCopy + "1");
                int iColCopy = copy_range.Column;

                // Each row and column is passed twice, so start equals end and both the source and
                // the destination are exactly one cell.
                result = CopyCells(myWS, iRowCopy, iRowCopy, iColCopy, iColCopy, iRowInsert, iRowInsert, iColInsert, iColInsert);

                if (!result.OpSucceeded)
                {
                    // Rethrowing sends control to the catch below, so the failure is logged here
                    // too. ErrMsg then holds this method's prefix followed by the inner message,
                    // which already carries its own prefix.
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                // The message keeps the exception text, so the caller sees the underlying Excel
                // error along with the method name.
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " CopyCells: " + ex.Message);
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(copy_range);
            }
            return result;
        }

        /// <summary>
        /// copies range of cells from one place to another
        /// </summary>
        /// <param name="myWS">worksheet</param>
        /// <param name="iRowCopyStart">start row index (numeric) of cells to be copied</param>
        /// <param name="iRowCopyEnd">end row index (numeric) of cells to be copied</param>
        /// <param name="iColCopyStart">start column index (numeric) of cells to be copied</param>
        /// <param name="iColCopyEnd">end column index (numeric) of cells to be copied</param>
        /// <param name="iRowInsert">start row index (numeric) where cells should be inserted</param>
        /// <param name="iColInsert">start column inde (numeric) where cells should be inserted</param>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, int iColCopyStart, int iColCopyEnd, int iRowInsert, int iColInsert)
        {
            // The destination covers as many rows as the source. For example, copying rows 3 to 7
            // to row 10 gives an end row of 10 + |3 - 7| = 14. Because of Math.Abs, a reversed
            // source such as rows 7 to 3 still gives a destination that grows downward from
            // iRowInsert.
            int iRowInsertEnd = iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd);
            // Columns work the same way: source columns 2 to 4 inserted at column 6 end at 6 + 2 =
            // 8.
            int iColInsertEnd = iColInsert + Math.Abs(iColCopyStart - iColCopyEnd);

            return CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsert, iRowInsertEnd, iColInsert, iColInsertEnd);
        }

        /// <summary>
        /// copies row of cells from one place to another
        /// </summary>
        /// <param name="myWS">worksheet</param>
        /// <param name="iRowCopyStart">start row index (numeric) of cells to be copied</param>
        /// <param name="iRowCopyEnd">end row index (numeric) of cells to be copied</param>
        /// <param name="strColCopyStart">start column index (alphabetical) of cells to be copied</param>
        /// <param name="strColCopyEnd">end column index (alphabetical) of cells to be copied</param>
        /// <param name="iRowInsert">start row index (numeric) where cells should be inserted</param>
        /// <param name="strColInsert">start column index (alphabetical) where cells should be inserted</param>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsert, string strColInsert)
        {
            Result result = new Result(false, string.Empty);
            Range copy_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                //get insert cell
                copy_range = myWS.get_Range(strColInsert + "1", strColInsert + "1");
                int iColInsert = copy_range.Column;

                //get copy start cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopyStart + "1", strColCopyStart + "1");
                int iColCopyStart = copy_range.Column;

                //get copy end cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopyEnd + "1", strColCopyEnd + "1");
                int iColCopyEnd = copy_range.Column;

                // The destination end is worked out as in the numeric seven-argument overload: the
                // insert start plus the absolute size of the source, so the pasted block has the
                // same size as the source.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsert, iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd), iColInsert, iColInsert + Math.Abs(iColCopyStart - iColCopyEnd));

                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " CopyCells: " + ex.Message);
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(copy_range);
            }
            return result;
        }

        /// <summary>
        /// Variant where the source columns are letters but the destination bounds arrive as
        /// numbers, so the caller sets the destination size; only the two source letters are
        /// converted.
        /// </summary>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsertStart, int iRowInsertEnd, int iColInsertStart, int iColInsertEnd)
        {
            Result result = new Result(false, string.Empty);
            Range copy_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                //get copy start cell
                copy_range = myWS.get_Range(strColCopyStart + "1", strColCopyStart + "1");
                int iColCopyStart = copy_range.Column;

                //get copy end cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopyEnd + "1", strColCopyEnd + "1");
                int iColCopyEnd = copy_range.Column;

                // The destination bounds pass through unchanged, and nothing here checks that they
                // match the size of the source.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsertStart, iRowInsertEnd, iColInsertStart, iColInsertEnd);
                
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " CopyCells: " + ex.Message);
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(copy_range);
            }
            return result;
        }

        /// <summary>
        /// Variant where all four column bounds are letters and the destination rows are given
        /// explicitly; it makes no size calculation of its own.
        /// </summary>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsertStart, int iRowInsertEnd, string strColInsertStart, string strColInsertEnd)
        {
            Result result = new Result(false, string.Empty);
            Range copy_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                //get insert start cell
                copy_range = myWS.get_Range(strColInsertStart + "1", strColInsertStart + "1");
                // The destination letters are converted before the source letters, and both pairs
                // use the same row-1 lookup.
                int iColInsertStart = copy_range.Column;

                //get insert end cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColInsertEnd + "1", strColInsertEnd + "1");
                int iColInsertEnd = copy_range.Column;

                //get copy start cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopyStart + "1", strColCopyStart + "1");
                int iColCopyStart = copy_range.Column;

                //get copy end cell
                ReleaseObject(copy_range);
                copy_range = myWS.get_Range(strColCopyEnd + "1", strColCopyEnd + "1");
                int iColCopyEnd = copy_range.Column;

                // Any mismatch between the source and destination sizes is handed to Excel's copy
                // in the core overload.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsertStart, iRowInsertEnd, iColInsertStart, iColInsertEnd);

                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " CopyCells: " + ex.Message);
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(copy_range);
            }
            return result;
        }

        /// <summary>
        /// Core copy that every other CopyCells overload ends in. All indexes are 1-based worksheet
        /// positions as Cells expects, and each rectangle is defined by its two corner cells.
        /// </summary>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, int iColCopyStart, int iColCopyEnd, int iRowInsertStart, int iRowInsertEnd, int iColInsertStart, int iColInsertEnd)
        {
            Result result = new Result(false, string.Empty);
            Range copy_range = null;
            Range insert_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                // The two corner cells define the source rectangle, and a range spans between its
                // corners, so a start greater than the end still selects the same block.
                copy_range = myWS.get_Range(myWS.Cells[iRowCopyStart, iColCopyStart], myWS.Cells[iRowCopyEnd, iColCopyEnd]);
                // Range.Copy with a destination argument writes straight into the rectangle
                // between the two insert corners.
                insert_range = myWS.get_Range(myWS.Cells[iRowInsertStart, iColInsertStart], myWS.Cells[iRowInsertEnd, iColInsertEnd]);
                copy_range.Copy(insert_range);
                // This line runs only when Copy returned without throwing, and it is the only
                // place where a CopyCells result is marked as successful.
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " CopyCells: " + ex.Message);
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(copy_range);
                ReleaseObject(insert_range);
            }
            return result;
        }

        /// <summary>
        /// Deletes every row from iRowDeleteStart through iRowDeleteEnd as whole rows; for example,
        /// 4 and 6 remove rows 4, 5 and 6.
        /// </summary>
        public Result DeleteRow(Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd)
        {
            Result result = new Result(false, string.Empty);
            Range delete_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                // Column 1 serves only to name the rows, and EntireRow widens the range to the
                // full width of the sheet.
                delete_range = myWS.get_Range(myWS.Cells[iRowDeleteStart, 1], myWS.Cells[iRowDeleteEnd, 1]).EntireRow;
                // Rows below the deleted block move up, so their row numbers drop by the number of
                // rows removed, and any row numbers a caller holds for them are off by that count.
                delete_range.Delete(XlDeleteShiftDirection.xlShiftUp);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " DeleteRow: " + ex.Message);
                result.ErrMsg = "DeleteRow: Error while trying to delete row. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(delete_range);
            }
            return result;
        }

        /// <summary>
        /// Column counterpart of DeleteRow: it removes whole columns from iColDeleteStart through
        /// iColDeleteEnd, using 1-based numbers.
        /// </summary>
        public Result DeleteColumn(Worksheet myWS, int iColDeleteStart, int iColDeleteEnd)
        {
            Result result = new Result(false, string.Empty);
            Range delete_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                // Row 1 serves only to name the columns, and EntireColumn widens the range to the
                // full height of the sheet.
                delete_range = myWS.get_Range(myWS.Cells[1, iColDeleteStart], myWS.Cells[1, iColDeleteEnd]).EntireColumn;
                // Columns to the right shift left and their numbers drop by the number removed;
                // for example, deleting columns 2 to 3 turns column 5 into column 3.
                delete_range.Delete(XlDeleteShiftDirection.xlShiftToLeft);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " DeleteColumn: " + ex.Message);
                result.ErrMsg = "DeleteColumn: Error while trying to delete column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(delete_range);
            }
            return result;
        }

        /// <summary>
        /// Letter form of DeleteColumn: for example, "B" and "D" become 2 and 4 and remove columns
        /// B, C and D.
        /// </summary>
        public Result DeleteColumn(Worksheet myWS, string strColDeleteStart, string strColDeleteEnd)
        {
            Result result = new Result(false, string.Empty);
            Range column_range = null;

            try
            {
                //activate worksheet
                myWS.Activate();

                // This uses the same row-1 lookup as the copy overloads to turn each letter into
                // its column number.
                column_range = myWS.get_Range(strColDeleteStart + "1", strColDeleteStart + "1");
                int iColDeleteStart = column_range.Column;

                ReleaseObject(column_range);
                column_range = myWS.get_Range(strColDeleteEnd + "1", strColDeleteEnd + "1");
                int iColDeleteEnd = column_range.Column;

                // The numeric overload deletes the columns and logs its own failure. Its result is
                // checked below and rethrown, so this level logs the failure and adds its prefix
                // as well.
                result = DeleteColumn(myWS, iColDeleteStart, iColDeleteEnd);

                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " DeleteColumn: " + ex.Message);
                result.ErrMsg = "DeleteColumn: Error while trying to delete column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(column_range);
            }
            return result;
        }

        /// <summary>
        /// Targets a single cell by passing the same row and column as both start and end. bShiftUp
        /// is passed on unchanged, so the six-argument DeleteCells decides which way the remaining
        /// cells shift.
        /// </summary>
        public Result DeleteCells(Worksheet myWS, int iRowDelete, int iColDelete, bool bShiftUp)
        {
            return DeleteCells(myWS, iRowDelete, iRowDelete, iColDelete, iColDelete, bShiftUp);
        }
    }
}
