/*
 * Applies layout settings to an Excel worksheet through COM interop: column widths, row heights,
 * frozen panes, horizontal and vertical alignment over cell blocks, and page header and footer
 * texts. Each public method follows the same pattern. It starts from a failed Result, activates
 * the sheet, changes one property, marks success, and on any exception logs the message and
 * returns it in ErrMsg instead of throwing. The overloads that take column letters turn the
 * letters into column numbers and pass them to the numeric overload. They rethrow any failure from
 * it as an XLSException, so the error is logged twice and the message gains a second prefix.
 */
using De.Torderel.DALTEVO.Framework.Utils;
using Microsoft.Office.Interop.Excel;
using System;


namespace De.Torderel.DALTEVO.Framework.XLS
{
    /// <summary>
    /// Kompakte Klasse zur einfachen und einfach konfigurierten Exceloption
    /// </summary>
    public partial class ExcelClass : IDisposable
    {

        #region Formatierungen


        /// <summary>
        /// Setzt für den bereich die Columnbreite
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iColStart">StartColumn</param>
        /// <param name="iColEnd">EndColumn</param>
        /// <param name="iWidthInPoints">Bereite inpoints</param>
        /// <returns></returns>
        public Result SetColumnWidth(Worksheet myWS, int iColStart, int iColEnd, int iWidthInPoints)
        {
            // The result starts as a failure with an empty message, so OpSucceeded becomes true
            // only if every Excel call in the try block completes.
            var rReturn = new Result(false, string.Empty);
            // Declared outside the try block so the finally block can release it. It stays null if
            // an exception happens before it is assigned.
            Range range = null;

            try
            {
                // Makes this sheet the active one, so code that later acts on the active window,
                // such as FreezePanes, works on this sheet.
                myWS.Activate();
                // The two EntireColumn ranges are opposite corners, so the result covers every
                // column between them inclusive, in either order; for example, start 2 and end 4
                // give columns B through D. Row 1 only picks the column and has no effect on the
                // result.
                range = myWS.Range[myWS.Cells[1, iColStart].EntireColumn, myWS.Cells[1, iColEnd].EntireColumn];
                // Excel applies this one value to every column in the block. Excel rejects a
                // negative or oversized value, and the catch block then turns the rejection into a
                // failed Result.
                range.ColumnWidth = iWidthInPoints;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // The exception message appears both in the log and in ErrMsg, so a caller can
                // show the reason without reading the log.
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetColumnWidth: " + ex.Message);
                rReturn.ErrMsg = "SetColumnWidth: Error while trying to set columns width. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                // Runs on both success and failure, so the COM reference to the column block is
                // handed to ReleaseObject on every path.
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt für den bereich die Columnbreite
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strColStart">StartColumn</param>
        /// <param name="strColEnd">EndColumn</param>
        /// <param name="iWidthInPoints">Bereite inpoints</param>
        /// <returns></returns>
        public Result SetColumnWidth(Worksheet myWS, string strColStart, string strColEnd, int iWidthInPoints)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // Turns a column letter into an A1 address on row 1, for example "C" becomes "C1"
                // and "AA" becomes "AA1". Passing the same address twice gives a single cell.
                range = myWS.Range[strColStart + "1", strColStart + "1"];
                // Column is 1-based, so "C1" gives 3 and "AA1" gives 27. A letter that is not a
                // valid column makes the Range call throw before any width is set.
                var iColBegin = range.Column;
                // The same variable is reused for the end column, so the first range is released
                // before it is replaced.
                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                var iColEnd = range.Column;

                // Hands the work to the numeric overload, which does its own logging and returns
                // its own Result.
                rReturn = SetColumnWidth(myWS, iColBegin, iColEnd, iWidthInPoints);
                if (!rReturn.OpSucceeded)
                {
                    // Turning a failed Result into an exception sends it through the catch below,
                    // which logs again and prefixes ErrMsg a second time. The final message
                    // therefore reads "SetColumnWidth: Error ... SetColumnWidth: Error ..."
                    // followed by the original text.
                    throw new XLSException(rReturn.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetColumnWidth: " + ex.Message);
                rReturn.ErrMsg = "SetColumnWidth: Error while trying to set columns width. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt für den bereich die Rowhöhe
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowStart">StartRow</param>
        /// <param name="iRowEnd">EndRow</param>
        /// <param name="iHeightInPoints">Höhe inpoints</param>
        /// <returns></returns>
        public Result SetRowHeight(Worksheet myWS, int iRowStart, int iRowEnd, int iHeightInPoints)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // Column 1 only picks the row. The two EntireRow ranges bound a block of whole
                // rows, so rows 3 to 5 cover rows 3, 4 and 5 across all columns.
                range = myWS.Range[myWS.Cells[iRowStart, 1].EntireRow, myWS.Cells[iRowEnd, 1].EntireRow];
                // RowHeight is measured in points in Excel, and every row in the block gets the
                // same height.
                range.RowHeight = iHeightInPoints;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetRowHeight: " + ex.Message);
                rReturn.ErrMsg = "SetRowHeight: Error while trying to set rows height. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Fixes Colums and Rows while scrolling
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowSplit">RowSplit</param>
        /// <param name="iColSplit">ColumnSplit</param>
        /// <returns></returns>
        public Result FreezePanes(Worksheet myWS, int iRowSplit, int iColSplit)
        {
            // Unlike the range methods, this one holds no Range object, so it has no finally block
            // to release anything.
            var rReturn = new Result(false, string.Empty);

            try
            {
                // Works on the application's active window, not on myWS itself, so myWS is made
                // the active sheet first.
                myWS.Activate();
                myWS.Application.ActiveWindow.SplitColumn = iColSplit;
                // SplitColumn is the number of columns left of the split and SplitRow is the
                // number of rows above it. For example, row split 1 and column split 0 keep only
                // the first row in view while scrolling.
                myWS.Application.ActiveWindow.SplitRow = iRowSplit;
                // Freezing comes after both split positions are set, so the frozen panes lock
                // exactly at the requested row and column.
                myWS.Application.ActiveWindow.FreezePanes = true;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FreezePanes: " + ex.Message);
                rReturn.ErrMsg = "FreezePanes: Error while trying to freeze window. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt die Horizontale Textausrichtung
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowStart">StartRow</param>
        /// <param name="iRowEnd">EndRow</param>
        /// <param name="iColStart">StartCol</param>
        /// <param name="iColEnd">EndCol</param>
        /// <param name="alignment">Alignment</param>
        /// <returns></returns>
        public Result SetHorizontalAlignment(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlHAlign alignment)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // The two cells are opposite corners of the block, so rows 2 to 4 with columns 1
                // to 3 give A2:C4.
                range = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                // The XlHAlign value is applied to every cell in the block in one call.
                range.HorizontalAlignment = alignment;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetHorizontalAlignment: " + ex.Message);
                rReturn.ErrMsg = "SetHorizontalAlignment: Error while trying to set horizontal alignment. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt die Horizontale Textausrichtung
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowStart">StartRow</param>
        /// <param name="iRowEnd">EndRow</param>
        /// <param name="strColStart">StartCol</param>
        /// <param name="strColEnd">EndCol</param>
        /// <param name="alignment">Alignment</param>
        /// <returns></returns>
        public Result SetHorizontalAlignment(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlHAlign alignment)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // Builds a single-cell address on row 1 only to find the column number, for
                // example "B" gives "B1" and then 2. The real row span comes from iRowStart and
                // iRowEnd.
                range = myWS.Range[strColStart + "1", strColStart + "1"];
                var iColBegin = range.Column;
                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                var iColEnd = range.Column;

                // With column numbers now known, the numeric overload builds the cell block from
                // the given rows. For example, rows 2 to 10 with "B" and "D" become B2:D10.
                rReturn = SetHorizontalAlignment(myWS, iRowStart, iRowEnd, iColBegin, iColEnd, alignment);
                if (!rReturn.OpSucceeded)
                {
                    // Sends the inner failure to the catch below, which logs it again and wraps
                    // ErrMsg in a second prefix.
                    throw new XLSException(rReturn.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetHorizontalAlignment: " + ex.Message);
                rReturn.ErrMsg = "SetHorizontalAlignment: Error while trying to set horizontal alignment. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt die Vertikale Textausrichtung
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowStart">StartRow</param>
        /// <param name="iRowEnd">EndRow</param>
        /// <param name="iColStart">StartCol</param>
        /// <param name="iColEnd">EndCol</param>
        /// <param name="alignment">Alignment</param>
        /// <returns></returns>
        public Result SetVerticalAlignment(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlVAlign alignment)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // Same corner-cell block as the horizontal version. Rows 1 to 1 with columns 1 to
                // 5 give A1:E1.
                range = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                // Applies the XlVAlign value to every cell in the block. The setting only shows
                // where a row is taller than its text.
                range.VerticalAlignment = alignment;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetVerticalAlignment: " + ex.Message);
                rReturn.ErrMsg = "SetVerticalAlignment: Error while trying to set vertical alignment. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt die Vertikale Textausrichtung
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="iRowStart">StartRow</param>
        /// <param name="iRowEnd">EndRow</param>
        /// <param name="strColStart">StartCol</param>
        /// <param name="strColEnd">EndCol</param>
        /// <param name="alignment">Alignment</param>
        /// <returns></returns>
        public Result SetVerticalAlignment(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlVAlign alignment)
        {
            var rReturn = new Result(false, string.Empty);
            Range range = null;

            try
            {
                myWS.Activate();
                // Reads the column number from a row 1 address, for example "E" gives "E1" and
                // then 5. The rows used come only from the row parameters.
                range = myWS.Range[strColStart + "1", strColStart + "1"];
                var iColBegin = range.Column;
                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                var iColEnd = range.Column;

                // Hands off to the numeric overload, so both overloads produce the same cell block
                // once the letters are turned into numbers.
                rReturn = SetVerticalAlignment(myWS, iRowStart, iRowEnd, iColBegin, iColEnd, alignment);
                if (!rReturn.OpSucceeded)
                {
                    // Rethrowing here makes a failed inner call end in the catch below, which
                    // returns a failed Result with a second message prefix.
                    throw new XLSException(rReturn.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetVerticalAlignment: " + ex.Message);
                rReturn.ErrMsg = "SetVerticalAlignment: Error while trying to set vertical alignment. " + ex.Message;
                rReturn.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt den Linken Headertext
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strText">Headertext</param>
        /// <returns></returns>
        public Result SetHeaderTextLeft(Worksheet myWS, string strText)
        {
            var rReturn = new Result(false, string.Empty);
            try
            {
                myWS.Activate();
                // The text is stored in the sheet's page setup and only shows when printing or in
                // the page layout view. Excel format codes in the text, such as &P for the page
                // number, are expanded by Excel, and an empty string leaves the left header blank.
                myWS.PageSetup.LeftHeader = strText;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetHeaderTextLeft: " + ex.Message);
                rReturn.ErrMsg = "SetHeaderTextLeft: Error while trying to set Headertext Left. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt den Zentrierten Headertext
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strText">Headertext</param>
        /// <returns></returns>
        public Result SetHeaderTextCenter(Worksheet myWS, string strText)
        {
            var rReturn = new Result(false, string.Empty);
            try
            {
                myWS.Activate();
                // Writes the middle section of the printed page header. Like the other header and
                // footer methods, it changes no cells.
                myWS.PageSetup.CenterHeader = strText;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetHeaderTextCenter: " + ex.Message);
                rReturn.ErrMsg = "SetHeaderTextCenter: Error while trying to set Headertext Center. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt den Rechten Headertext
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strText">Headertext</param>
        /// <returns></returns>
        public Result SetHeaderTextRight(Worksheet myWS, string strText)
        {
            var rReturn = new Result(false, string.Empty);
            try
            {
                myWS.Activate();
                // Writes the right section of the page header. The left and center sections set by
                // the other methods are not changed.
                myWS.PageSetup.RightHeader = strText;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetHeaderTextRight: " + ex.Message);
                rReturn.ErrMsg = "SetHeaderTextRight: Error while trying to set Headertext Right. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt den Linken Footertext
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strText">Footertext</param>
        /// <returns></returns>
        public Result SetFooterTextLeft(Worksheet myWS, string strText)
        {
            var rReturn = new Result(false, string.Empty);
            try
            {
                myWS.Activate();
                // Footer texts go to the bottom of each printed page. Only the left section is set
                // here.
                myWS.PageSetup.LeftFooter = strText;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetFooterTextLeft: " + ex.Message);
                rReturn.ErrMsg = "SetFooterTextLeft: Error while trying to set Footertext Left. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }

        /// <summary>
        /// Setzt den Zentrierten Footertext
        /// </summary>
        /// <param name="myWS">Worksheet</param>
        /// <param name="strText">Footertext</param>
        /// <returns></returns>
        public Result SetFooterTextCenter(Worksheet myWS, string strText)
        {
            var rReturn = new Result(false, string.Empty);
            try
            {
                myWS.Activate();
                // Sets the center footer section. The other header and footer sections on this
                // sheet stay as they were.
                myWS.PageSetup.CenterFooter = strText;
                rReturn.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetFooterTextCenter: " + ex.Message);
                rReturn.ErrMsg = "SetFooterTextCenter: Error while trying to set Footertext Center. " + ex.Message;
                rReturn.OpSucceeded = false;
            }

            return rReturn;
        }
        #endregion
    }
}
