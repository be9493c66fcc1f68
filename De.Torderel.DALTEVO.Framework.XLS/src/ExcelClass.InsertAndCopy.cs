/*
 * Provides worksheet editing helpers that insert blocks of cells and copy whole rows, whole
 * columns or single cells, each returning a Result instead of throwing. The letter-based overloads
 * turn column letters into column numbers by reading the Column of the cell in row 1, then call
 * the number-based overload on the same worksheet. Every method activates the worksheet, builds a
 * Range from two corner cells, acts on it, logs any exception at debug level, and calls
 * ReleaseObject on the range in a finally block.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Diagnostics;
using System.Linq;
using De.Torderel.DALTEVO.Framework.Utils;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using System.Data;
using System.Data.Odbc;

namespace De.Torderel.DALTEVO.Framework.XLS
{
    #region ExcelClass
    /// <summary>
    /// Wrapper class for basic Excel Automation stuff  
    /// </summary>
    public partial class ExcelClass : IDisposable
    {



        /// <summary>
        /// Inserts the cells (from iColStart to iColEnd, from iRowStart to iRowEnd) in the specified worksheet.
        /// </summary>
        /// <param name="myWS">The worksheet to get the columns from.</param>
        /// <param name="iRowStart">The index row start.</param>
        /// <param name="iRowEnd">The index row end.</param>
        /// <param name="iColStart">The index column start.</param>
        /// <param name="iColEnd">The index column end.</param>
        /// <param name="bShiftCellsDown">Should the cells be moved down or to the right?</param>
        /// <returns>Result from operation.</returns>
        public Result InsertCells(Worksheet myWS, Int32 iRowStart, Int32 iRowEnd, Int32 iColStart, Int32 iColEnd, bool bShiftCellsDown)
        {
            // The result starts as failed with an empty message and is set to succeeded only after
            // the insert returns, so any exception leaves it failed.
            Result r = new Result(false, string.Empty);

            XlInsertShiftDirection xlShiftDirection;

            Microsoft.Office.Interop.Excel.Range myRange = null;

            // True shifts the existing cells down; false shifts them to the right.
            if (bShiftCellsDown)
                xlShiftDirection = XlInsertShiftDirection.xlShiftDown;
            else
                xlShiftDirection = XlInsertShiftDirection.xlShiftToRight;

            try
            {
                myWS.Activate();
                // The two corner cells span an inclusive rectangle, for example rows 2 to 4 and
                // columns 1 to 3 give A2:C4, so the insert moves the existing cells down by three
                // rows or right by three columns.
                myRange = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                myRange.Insert(xlShiftDirection, false);
                r.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // Exceptions are caught here and never reach the caller, so callers must check
                // OpSucceeded and read ErrMsg.
                LoggingService.Log(LogLevelEnum.Debug, this.GetType().Name + " InsertCells: " + ex.Message);
                r.ErrMsg = "InsertCells: Error while trying to insert cells. " + ex.Message;
                r.OpSucceeded = false;
            }
            finally
            {
                // release
                ReleaseObject(xlShiftDirection);
                // The finally block runs on success and on failure, so myRange is still null here
                // if building the range threw.
                ReleaseObject(myRange);                
            }

            return r;
        }

        /// <summary>
        /// Inserts the cells (from strColStart to strColEnd, from iRowStart to iRowEnd) in the specified worksheet.
        /// </summary>
        /// <param name="myWS">The worksheet to get the columns from.</param>
        /// <param name="iRowStart">The index row start.</param>
        /// <param name="iRowEnd">The index row end.</param>
        /// <param name="strColStart">The name of the start column</param>
        /// <param name="strColEnd">The name of the end column</param>
        /// <param name="bShiftCellsDown">Should the cells be moved down or to the right?</param>
        /// <returns>Result from operation.</returns>
        public Result InsertCells(Worksheet myWS, Int32 iRowStart, Int32 iRowEnd, string strColStart, string strColEnd, bool bShiftCellsDown)
        {
            Result r = new Result(false, string.Empty);

            Microsoft.Office.Interop.Excel.Range myRange = null;

            try
            {
                myWS.Activate();

                // get column numbers from column names
                myRange = myWS.get_Range(strColStart + "1", strColStart + "1");
                // A column letter followed by row 1 names a single cell, so its Column gives the
                // column number, for example "C1" gives 3.
                Int32 iColStart = myRange.Column;
                ReleaseObject(myRange);
                myRange = myWS.get_Range(strColEnd + "1", strColEnd + "1");
                Int32 iColEnd = myRange.Column;

                // call function
                r = InsertCells(myWS, iRowStart, iRowEnd, iColStart, iColEnd, bShiftCellsDown);
                // A failure from the numeric overload is rethrown so the catch below logs it again
                // and puts this method's prefix in front of the message it already carries.
                if (!r.OpSucceeded)
                    throw new XLSException(r.ErrMsg);

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Debug, this.GetType().Name + " InsertCells: " + ex.Message);
                r.ErrMsg = "InsertCells: Error while trying to insert cells. " + ex.Message;
                r.OpSucceeded = false;
            }
            finally
            {
                // Only the range read last, the end column's cell, is still held in myRange when
                // this runs.
                ReleaseObject(myRange);
            }

            return r;
        }

        /// <summary>
        /// Copies an entire Row from one destination to another
        /// </summary>
        /// <param name="myWS">Worksheet to copy from.</param>
        /// <param name="iRowCopyStart">The index of the start row to copy from.</param>
        /// <param name="iRowCopyEnd">The index of the end row to copy from.</param>
        /// <param name="iRowInsert">The index of the row to copy to.</param>
        /// <returns>Result from operation.</returns>
        public Result CopyRow(Worksheet myWS, Int32 iRowCopyStart, Int32 iRowCopyEnd, Int32 iRowInsert)
        {
            Result r = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range myRange = null;

            try
            {
                // Copy
                myWS.Activate();
                // The rows are addressed through column 1 and then widened with EntireRow, so the
                // copy always takes every column of those rows.
                myRange = myWS.Range[myWS.Cells[iRowCopyStart, 1], myWS.Cells[iRowCopyEnd, 1]].EntireRow;

                // Copy to destination
                myRange.Copy(myWS.Range[myWS.Cells[iRowInsert, 1], myWS.Cells[(iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd)), 1]].EntireRow);
                r.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into the returned message, so the worksheet may be
                // left unchanged while the caller gets only a failed flag.
                LoggingService.Log(LogLevelEnum.Debug, this.GetType().Name + " CopyRow: " + ex.Message);
                r.ErrMsg = "CopyRow: Error while trying to copy row. " + ex.Message;
                r.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }

            return r;
        }

        /// <summary>
        /// Copies an entire Column from one destination to another
        /// </summary>
        /// <param name="myWS">Worksheet to copy from.</param>
        /// <param name="iColCopyStart">The index of the start column to copy from.</param>
        /// <param name="iColCopyEnd">The index of the end column to copy from.</param>
        /// <param name="iColInsert">The index of the column to copy to.</param>
        /// <returns>Result from operation.</returns>
        public Result CopyColumn(Worksheet myWS, Int32 iColCopyStart, Int32 iColCopyEnd, Int32 iColInsert)
        {
            Result r = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range myRange = null;

            try
            {
                // Copy
                myWS.Activate();
                // The columns are addressed through row 1 and then widened with EntireColumn, so
                // every row of the chosen columns is copied.
                myRange = myWS.Range[myWS.Cells[1, iColCopyStart], myWS.Cells[1, iColCopyEnd]].EntireColumn;

                // Copy to destination
                myRange.Copy(myWS.Range[myWS.Cells[1, iColInsert], myWS.Cells[1, (iColInsert + Math.Abs(iColCopyStart - iColCopyEnd))]].EntireColumn);
                r.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Debug, this.GetType().Name + " CopyColumn: " + ex.Message);
                r.ErrMsg = "CopyColumn: Error while trying to copy column. " + ex.Message;
                r.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }

            return r;
        }

        /// <summary>
        /// Copies an entire column by determining its position by column names
        /// </summary>
        /// <param name="myWS">Worksheet to copy from.</param>
        /// <param name="strColCopyStart">Name of the start column to copy from.</param>
        /// <param name="strColCopyEnd">Name of the end column to copy from.</param>
        /// <param name="strColInsert">Name of the column to copy to.</param>
        /// <returns>Result from operation.</returns>
        public Result CopyColumn(Worksheet myWS, string strColCopyStart, string strColCopyEnd, string strColInsert)
        {
            Result r = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range myRange = null;

            try
            {
                myWS.Activate();
                // Each letter, with row 1 appended, is resolved to a column number before the
                // numeric overload is called, so an invalid letter throws here and no copy is
                // made.
                myRange = myWS.get_Range(strColCopyStart + "1", strColCopyStart + "1");
                Int32 iColCopyStart = myRange.Column;
                ReleaseObject(myRange);
                myRange = myWS.get_Range(strColCopyEnd + "1", strColCopyEnd + "1");
                Int32 iColCopyEnd = myRange.Column;
                ReleaseObject(myRange);
                myRange = myWS.get_Range(strColInsert + "1", strColInsert + "1");
                Int32 iColInsert = myRange.Column;

                r = CopyColumn(myWS, iColCopyStart, iColCopyEnd, iColInsert);
                // When the numeric copy reports failure, the exception sends control to the catch
                // below, which logs the message again and adds a second prefix.
                if (!r.OpSucceeded)
                    throw new XLSException(r.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Debug, this.GetType().Name + " CopyColumn: " + ex.Message);
                r.ErrMsg = "CopyColumn: Error while trying to copy column. " + ex.Message;
                r.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return r;
        }

        /// <summary>
        /// Copies a single cell from one point to another in a worksheet
        /// </summary>
        /// <param name="myWS">Worksheet to copy from.</param>
        /// <param name="iRowCopy">The index of the row to copy from.</param>
        /// <param name="iColCopy">The index of the column to copy from.</param>
        /// <param name="iRowInsert">The index of the row to copy to.</param>
        /// <param name="iColInsert">The index of the column to copy to.</param>
        /// <returns>Result from operation.</returns>
        public Result CopyCells(Worksheet myWS, Int32 iRowCopy, Int32 iColCopy, Int32 iRowInsert, Int32 iColInsert)
        {
            // Passing each row and column twice, as both start and end, reduces the block copy to
            // one source cell and one target cell.
            return CopyCells(myWS, iRowCopy, iRowCopy, iColCopy, iColCopy, iRowInsert, iRowInsert, iColInsert, iColInsert);
        }
    }
    #endregion
}
