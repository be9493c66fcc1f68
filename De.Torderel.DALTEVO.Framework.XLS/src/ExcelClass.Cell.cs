/*
 * Formats a rectangular block of cells on a given Excel worksheet: font name, size, bold, italic
 * and colour, underline style, or one border line. Each operation has two overloads. One takes
 * numeric column indices and does the work. The other takes column letters, turns each letter into
 * its column number through a row-1 cell, and then calls the numeric overload. Every method
 * returns a Result that starts as a failure and is set to success only after all properties were
 * set. Exceptions are logged and copied into Result.ErrMsg, so no method throws to its caller.
 */
using System;
using De.Torderel.DALTEVO.Framework.Utils;
using Microsoft.Office.Interop.Excel;

namespace De.Torderel.DALTEVO.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Sets all five font properties on the block whose corners are (iRowStart, iColStart) and
        /// (iRowEnd, iColEnd); the row and column numbers are 1-based as in Excel.
        /// </summary>
        public Result SetFont(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, string strFontName, int iFontSize, bool bBold, bool bItalic, System.Drawing.Color clColor)
        {
            // The result starts as failed, so a throw on any property leaves OpSucceeded false
            // even if earlier properties were already applied.
            Result oResult = new Result(false, string.Empty);
            Range cell = null;

            try
            {
                myWS.Activate();
                // A range built from two corner cells covers their bounding rectangle, so swapped
                // start and end values still select the same block; rows 2 to 4 with columns 1 to
                // 3 give A2:C4.
                cell = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                cell.Font.Name = strFontName;
                cell.Font.Size = iFontSize;
                cell.Font.Bold = bBold;
                cell.Font.Italic = bItalic;
                // ToOle packs the System.Drawing colour into the OLE colour int that Font.Color
                // expects.
                cell.Font.Color = System.Drawing.ColorTranslator.ToOle(clColor);
                oResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // The log prefix is the runtime type name of this instance, unless that name is
                // "String", in which case ToString() is used.
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFont: {ex.Message}");
                oResult.ErrMsg = "SetFont: Error while trying to set font of data. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                // Runs on success and on failure; cell is still null here if building the range
                // threw.
                ReleaseObject(cell);
            }
            return oResult;
        }

        /// <summary>
        /// Letter-based overload: strColStart and strColEnd are column letters such as "C" or "AA",
        /// not full cell addresses.
        /// </summary>
        public Result SetFont(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, string strFontName, int iFontSize, bool bBold, bool bItalic, System.Drawing.Color clColor)
        {
            Result oResult = new Result(false, string.Empty);
            Range cell = null;
            try
            {
                myWS.Activate();

                // Appending "1" makes an address in row 1 only to read its Column; "C" gives 3 and
                // "AA" gives 27.
                cell = myWS.Range[strColStart + "1", strColStart + "1"];
                int iCol_Start = cell.Column;
                ReleaseObject(cell);
                cell = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iCol_End = cell.Column;

                // The numeric overload does the formatting and builds its own range, so only the
                // column lookups happen here.
                oResult = SetFont(myWS, iRowStart, iRowEnd, iCol_Start, iCol_End, strFontName, iFontSize, bBold, bItalic, clColor);
                // A failed inner result is rethrown so the shared catch below handles it. The
                // error is then logged by both methods, and ErrMsg carries the "SetFont:" prefix
                // twice.
                if (!oResult.OpSucceeded) throw new XLSException(oResult.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFont: {ex.Message}");
                oResult.ErrMsg = "SetFont: Error while trying to set font of data. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return oResult;
        }

        public Result SetFontUnderline(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlUnderlineStyle xlStyle)
        {
            Result oResult = new Result(false, string.Empty);
            Range cell = null;

            try
            {
                myWS.Activate();
                cell = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                // Assigns the XlUnderlineStyle value to the whole block in a single step.
                cell.Font.Underline = xlStyle;
                oResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFontUnderline: {ex.Message}");
                oResult.ErrMsg = "SetFontUnderline: Error while trying to underline data. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return oResult;
        }

        public Result SetFontUnderline(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlUnderlineStyle xlStyle)
        {
            Result oResult = new Result(false, string.Empty);
            Range cell = null;
            try
            {
                myWS.Activate();

                cell = myWS.Range[strColStart + "1", strColStart + "1"];
                int iCol_Start = cell.Column;
                ReleaseObject(cell);
                cell = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iCol_End = cell.Column;

                // Same flow as the letter-based SetFont: the columns are resolved here and the
                // numeric overload does the work.
                oResult = SetFontUnderline(myWS, iRowStart, iRowEnd, iCol_Start, iCol_End, xlStyle);
                if (!oResult.OpSucceeded) throw new XLSException(oResult.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFontUnderline: {ex.Message}");
                oResult.ErrMsg = "SetFontUnderline: Error while trying to underline data. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return oResult;
        }

        /// <summary>
        /// Styles only the single border chosen by xlBorder across the block; other borders are
        /// left as they are.
        /// </summary>
        public Result SetFrame(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlBordersIndex xlBorder, System.Drawing.Color clLineColor, XlLineStyle xlStyle, XlBorderWeight xlWeight)
        {
            Result oResult = new Result(false, string.Empty);
            Range cell = null;

            try
            {
                myWS.Activate();
                cell = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                // The colour is set through Borders[xlBorder], and that same border index is used
                // again for line style and weight below.
                cell.Borders[xlBorder].Color = System.Drawing.ColorTranslator.ToOle(clLineColor);
                // The range is rebuilt over the same corners before each border property, so all
                // three settings land on the same block.
                ReleaseObject(cell);
                cell = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                cell.Borders[xlBorder].LineStyle = xlStyle;
                ReleaseObject(cell);
                cell = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                cell.Borders[xlBorder].Weight = xlWeight;
                oResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFrame: {ex.Message}");
                oResult.ErrMsg = "SetFrame: Error while trying to set frame. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                // The range from the last assignment is released here, the earlier ones before
                // they were replaced.
                ReleaseObject(cell);
            }
            return oResult;
        }

        public Result SetFrame(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlBordersIndex xlBorder, System.Drawing.Color clLineColor, XlLineStyle xlStyle, XlBorderWeight xlWeight)
        {
            Result oResult = new Result(false, string.Empty);
            Range cell = null;
            try
            {
                myWS.Activate();

                // Column letters are resolved through row-1 cells, in the same way as in the other
                // letter-based overloads.
                cell = myWS.Range[strColStart + "1", strColStart + "1"];
                int iCol_Start = cell.Column;
                ReleaseObject(cell);
                cell = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iCol_End = cell.Column;

                oResult = SetFrame(myWS, iRowStart, iRowEnd, iCol_Start, iCol_End, xlBorder, clLineColor, xlStyle, xlWeight);
                // An inner failure is rethrown, so the error is logged by both SetFrame overloads
                // and ErrMsg is prefixed twice.
                if (!oResult.OpSucceeded) throw new XLSException(oResult.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, $"{(this.GetType().Name == "String" ? this.ToString() : this.GetType().Name)} SetFrame: {ex.Message}");
                oResult.ErrMsg = "SetFrame: Error while trying to set frame. " + ex.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(cell);
            }
            return oResult;
        }
    }
}
