/*
 * Deletes cells from a worksheet with the rest shifted up or left, and reads cell values as text
 * from a given block or from the worksheet's whole used range. Overloads that take column letters
 * turn each letter into its 1-based column number and then pass it to the matching numeric
 * overload, so the numeric DeleteCells and the reading loops do the real work. Every method
 * activates the worksheet before touching ranges and passes its last range to ReleaseObject in a
 * finally block. Deletion errors are logged and returned in a Result with OpSucceeded false and an
 * ErrMsg. Reading errors are logged and raised again as XLSException, which carries only the
 * original message.
 */
using De.Torderel.DALTEVO.Framework.Utils;
using Excel = Microsoft.Office.Interop.Excel;
using System;

namespace De.Torderel.DALTEVO.Framework.XLS
{
    /// <summary>
    /// Class for working with Excel-Files. This class is wor working with Excel. This class uses the com-libraries for Excel.
    /// </summary>
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Deletes the cell <c>iRowDelete</c> iColDelete</c>.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowDelete">Row which is to be deleted.</param>
        /// <param name="strColDelete">Column which is to be deleted.</param>
        /// <returns>Result object containing either TRUE on success or FALSE plus error information in case of any error.</returns>
        public Result DeleteCells(Excel.Worksheet myWS, int iRowDelete, string strColDelete, bool bShiftUp)
        {
            Result objResult = new Result(false, String.Empty);
            Excel.Range range = null;
            try
            {
                myWS.Activate();
                // A column letter becomes a number by addressing that column's first row and
                // reading Range.Column, e.g. "B" gives "B1" and column 2, and "AA" gives column
                // 27.
                range = myWS.Range[strColDelete + "1", strColDelete + "1"];
                int iColDelete = range.Column;
                // Start and end are both the single row and column, so exactly one cell is
                // deleted.
                objResult = DeleteCells(myWS, iRowDelete, iRowDelete, iColDelete, iColDelete, bShiftUp);
                // A failed inner result is raised as XLSException so that it goes through this
                // method's catch, which logs it again and puts the inner message into a new
                // ErrMsg.
                if (!objResult.OpSucceeded) {
                    throw new XLSException(objResult.ErrMsg);
                }
            }
            catch (Exception myE)
            {
                // Nothing is thrown to the caller, who must check OpSucceeded on the returned
                // Result.
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " DeleteCells: " + myE.Message);
                objResult.ErrMsg = "DeleteCells: Error while trying to delete cells. " + myE.Message;
                objResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return objResult;
        }


        /// <summary>
        /// Deletes a cell range specified by <c>iRowDeleteStart</c>, <c>iColDeleteStart</c>, <c>iRowDeleteEnd</c> and <c>iColDeleteEnd</c>.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowDeleteStart">The first row which is to be deleted (top row of cell range).</param>
        /// <param name="iRowDeleteEnd">The last row which is to be deleted (bottom row of cell range).</param>
        /// <param name="iColDeleteStart">The first column or which is to be deleted (left column of cell range).</param>
        /// <param name="iColDeleteEnd">The last column which is to be desleted (right column of cell range).</param>
        /// <param name="bShiftUp">If TRUE shift cells up if FALSE shift cells left.</param>
        /// <returns>Result object containing either TRUE on success or FALSE plus error information in case of any error.</returns>
        public Result DeleteCells(Excel.Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd, int iColDeleteStart, int iColDeleteEnd, bool bShiftUp)
        {
            Result objResult = new Result(false, String.Empty);
            Excel.Range range = null;
            try
            {
                myWS.Activate();
                if (bShiftUp)
                {
                    // The two corner cells define the block, so several rows and columns can be
                    // deleted in one call.
                    range = myWS.Range[myWS.Cells[iRowDeleteStart, iColDeleteStart], myWS.Cells[iRowDeleteEnd, iColDeleteEnd]];
                    // Shifting up moves the cells below the block into the gap, and cells to the
                    // right of the block stay where they are.
                    range.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                }
                else
                {
                    range = myWS.Range[myWS.Cells[iRowDeleteStart, iColDeleteStart], myWS.Cells[iRowDeleteEnd, iColDeleteEnd]];
                    // Shifting left moves the cells to the right of the block into the gap, and
                    // rows below the block stay where they are.
                    range.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);
                }
                // OpSucceeded is set to true only after Delete returns, so any exception from
                // building the range or deleting it leaves the result false.
                objResult.OpSucceeded = true;
            }
            catch (Exception myE)
            {
                // Whatever goes wrong, the error is logged with the class name and the caller
                // still gets a Result back, not an exception.
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " DeleteCells: " + myE.Message);
                objResult.ErrMsg = "DeleteCells: Error while trying to delete cells. " + myE.Message;
                objResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return objResult;
        }


        /// <summary>
        /// Deletes a cell range specified by <c>iRowDeleteStart</c>, <c>strColDeleteStart</c>, <c>iRowDeleteEnd</c> and <c>strColDeleteEnd</c>.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowDeleteStart">The first row which is to be deleted (top row of cell range).</param>
        /// <param name="iRowDeleteEnd">The last row which is to be deleted (bottom row of cell range).</param>
        /// <param name="strColDeleteStart">The first column or which is to be deleted (left column of cell range).</param>
        /// <param name="strColDeleteEnd">The last column which is to be desleted (right column of cell range).</param>
        /// <param name="bShiftUp">If TRUE shift cells up if FALSE shift cells left.</param>
        /// <returns>Result object containing either TRUE on success or FALSE plus error information in case of any error.</returns>
        public Result DeleteCells(Excel.Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd, string strColDeleteStart, string strColDeleteEnd, bool bShiftUp)
        {
            Result objResult = new Result(false, String.Empty);
            Excel.Range range = null;
            try
            {
                myWS.Activate();
                //Cell-number (non alpha-numeric) for the start- and end-Column
                range = myWS.Range[strColDeleteStart + "1", strColDeleteStart + "1"];
                // Start and end letters are converted separately, e.g. "C" and "E" give 3 and 5,
                // so a block three columns wide is deleted.
                int iColDeleteStart = range.Column;
                ReleaseObject(range);
                range = myWS.Range[strColDeleteEnd + "1", strColDeleteEnd + "1"];
                int iColDeleteEnd = range.Column;

                // The numeric overload does the deleting, and this method only turns column
                // letters into numbers and reports any failure.
                objResult = DeleteCells(myWS, iRowDeleteStart, iRowDeleteEnd, iColDeleteStart, iColDeleteEnd, bShiftUp);
                if (!objResult.OpSucceeded) {
                    throw new XLSException(objResult.ErrMsg);
                }
            }
            catch (Exception myE)
            {
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " DeleteCells: " + myE.Message);
                objResult.ErrMsg = "DeleteCells: Error while trying to delete cells. " + myE.Message;
                objResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return objResult;
        }


        /// <summary>
        /// Reads the content of one cell.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowRead">Row index.</param>
        /// <param name="iColRead">Column index.</param>
        /// <returns>Returns the cell-text.</returns>
        public String GetCellData(Excel.Worksheet myWS, int iRowRead, int iColRead)
        {
            // The one-cell block gives a 1-by-1 array, and its only element is returned; for an
            // empty cell this is null, not an empty string.
            return (GetCellData(myWS, iRowRead, iRowRead, iColRead, iColRead))[0, 0];
        }


        /// <summary>
        /// Reads the content of one cell.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowRead">Row index.</param>
        /// <param name="strColRead">Column name.</param>
        /// <returns>Returns the cell-text.</returns>
        public String GetCellData(Excel.Worksheet myWS, int iRowRead, String strColRead)
        {
            // Same as the numeric single-cell read, after the column letter has been turned into a
            // number by the block overload.
            return (GetCellData(myWS, iRowRead, iRowRead, strColRead, strColRead))[0, 0];
        }


        /// <summary>
        /// Reads the content of a cell range from the given worksheet.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowReadStart">Starting row.</param>
        /// <param name="iRowReadEnd">Ending row.</param>
        /// <param name="iColReadStart">Starting column.</param>
        /// <param name="iColReadEnd">Ending column.</param>
        /// <returns>Returns a String-Array with the cell-contents.</returns>
        public String[,] GetCellData(Excel.Worksheet myWS, int iRowReadStart, int iRowReadEnd, int iColReadStart, int iColReadEnd)
        {
            Excel.Range range = null;
            // The size uses absolute differences, so the bounds may come in either order, e.g.
            // rows 8 to 3 and columns 5 to 2 give a 6-by-4 array.
            String[,] strWSData = new String[Math.Abs(iRowReadStart - iRowReadEnd) + 1, Math.Abs(iColReadStart - iColReadEnd) + 1];

            /*
             * At this point the values of iRowReadStart, iRowReadEnd, iColReadStart and iColReadEnd
             * are truly chooseable because the arrays index should not be the first cell value.
             * Example: {B, 3}, {E, 8} -> reading order should not mark the arrays field [0, 0] as B3. 
             * So it is necessary to adjust the row index and column index to the right vaue (B = 2).
             */
            int iRowIndex = iRowReadStart < iRowReadEnd ? iRowReadStart : iRowReadEnd;
            // Taking the smaller bound of each pair makes [0, 0] the top-left cell of the block,
            // e.g. rows 8 to 3 start reading at row 3.
            int iColIndex = iColReadStart < iColReadEnd ? iColReadStart : iColReadEnd;

            try
            {
                myWS.Activate();
                // Rows are read one at a time, from the smallest row to the largest, and within
                // each row the columns go from left to right.
                for (int i = 0; i < strWSData.GetLength(0); i++)
                {
                    for (int j = 0; j < strWSData.GetLength(1); j++)
                    {
                        // Each step builds a one-cell range from the same Cells reference at both
                        // corners, so every cell is a separate request to Excel.
                        range = myWS.Range[myWS.Cells[(i + iRowIndex), (j + iColIndex)], myWS.Cells[(i + iRowIndex), (j + iColIndex)]];
                        // Empty cells are skipped, so their slots keep the array default of null;
                        // other values become text through ToString on Value2.
                        if (range.Value2 != null)
                            strWSData[i, j] = range.Value2.ToString();
                    }
                }
            }
            catch (Exception myE)
            {
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " GetCellData: " + myE.Message);
                // Only the message is passed on, so callers catch XLSException and not the
                // original Excel or runtime exception.
                throw new XLSException(myE.Message);
            }
            finally
            {
                // Only the range from the last loop step is still held here; if the block is empty
                // or the read fails early, range may be null.
                ReleaseObject(range);
            }

            return strWSData;
        }


        /// <summary>
        /// Reads the content of a cell range from the given worksheet.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowReadStart">Starting row.</param>
        /// <param name="iRowReadEnd">Ending row.</param>
        /// <param name="strColReadStart">Starting column.</param>
        /// <param name="strColReadEnd">Ending column.</param>
        /// <returns>Returns a String-Array with the cell-contents.</returns>
        public String[,] GetCellData(Excel.Worksheet myWS, int iRowReadStart, int iRowReadEnd, String strColReadStart, String strColReadEnd)
        {
            Excel.Range range = null;
            String[,] strWSData;

            try
            {
                myWS.Activate();
                range = myWS.Range[strColReadStart + "1", strColReadStart + "1"];
                int iColReadStart = range.Column;
                range = myWS.Range[strColReadEnd + "1", strColReadEnd + "1"];
                int iColReadEnd = range.Column;
                // The array is made only after both column numbers are known, so it sits inside
                // the try, and a bad column letter ends in XLSException.
                strWSData = new String[Math.Abs(iRowReadStart - iRowReadEnd) + 1, Math.Abs(iColReadStart - iColReadEnd) + 1];

                /*
                 * At this point the values of iRowReadStart, iRowReadEnd, iColReadStart and iColReadEnd
                 * are truly chooseable because the arrays index should not be the first cell value.
                 * Example: {B, 3}, {E, 8} -> reading order should not mark the arrays field [0, 0] as B3. 
                 * So it is necessary to adjust the row index and column index to the right vaue (B = 2).
                 */
                int iRowIndex = iRowReadStart < iRowReadEnd ? iRowReadStart : iRowReadEnd;
                // As in the numeric overload, reversed bounds are accepted, e.g. columns "E" to
                // "B" start reading at column 2.
                int iColIndex = iColReadStart < iColReadEnd ? iColReadStart : iColReadEnd;

                for (int i = 0; i < strWSData.GetLength(0); i++)
                {
                    for (int j = 0; j < strWSData.GetLength(1); j++)
                    {
                        // Filling is the same as in the numeric overload: row by row, top-left
                        // cell first, with empty cells left as null.
                        range = myWS.Range[myWS.Cells[(i + iRowIndex), (j + iColIndex)], myWS.Cells[(i + iRowIndex), (j + iColIndex)]];
                        if (range.Value2 != null)
                            strWSData[i, j] = range.Value2.ToString();
                    }
                }
            }
            catch (Exception myE)
            {
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " GetCellData: " + myE.Message);
                // Failures while resolving column letters and failures while reading are reported
                // the same way, as XLSException with the original message.
                throw new XLSException(myE.Message);
            }
            finally
            {
                ReleaseObject(range);
            }

            return strWSData;
        }


        /// <summary>
        /// Reads the content of all used cells (UsedRange) from the given Worksheet.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <returns>A String-Array with the cell-contents of the UsedRange.</returns>
        public String[,] GetUsedRangeData(Excel.Worksheet myWS)
        {
            Excel.Range range = null;
            String[,] strCells;
            try
            {
                myWS.Activate();
                // UsedRange covers the block from the top-left to the bottom-right used cell, so
                // its first cell need not be A1.
                range = myWS.UsedRange;
                // The whole used range is fetched in a single request, and the cast expects a
                // two-dimensional object array.
                object value = range.Value[Excel.XlRangeValueDataType.xlRangeValueDefault];
                // A one-cell used range (also that of an empty sheet) gives that cell's value, not an array.
                object[,] values = value as object[,] ?? (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                if (!(value is object[,])) values[1, 1] = value;
                // The result has the same shape as the fetched values, e.g. a used range of C2:E4
                // gives a 3-by-3 array.
                strCells = new string[values.GetLength(0), values.GetLength(1)];

                for (int row = 0; row < values.GetLength(0); ++row)
                {
                    for (int col = 0; col < values.GetLength(1); ++col)
                    {
                        // Excel value arrays are indexed from 1, hence the +1 offsets, and empty
                        // cells become empty strings here, not null as in GetCellData.
                        strCells[row, col] = (values[row +1,col +1] == null ? "" : values[row +1, col +1].ToString());
                    }
                }
            }
            catch (Exception myE)
            {
                LoggingService.Log(LogLevelEnum.Error, GetType().Name + " GetUsedRangeData: " + myE.Message);
                // Like GetCellData, errors are logged and raised again as XLSException, so no
                // partly filled array is ever returned.
                throw new XLSException(myE.Message);
            }
            finally
            {
                ReleaseObject(range);
            }
            return strCells;
        }
    }
}
