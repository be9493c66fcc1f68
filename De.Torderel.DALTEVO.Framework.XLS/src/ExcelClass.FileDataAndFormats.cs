/*
 * Reads spreadsheet files through the Jet and ACE OLE DB providers into ADO.NET tables, applies
 * number formats and background colours to worksheet cell blocks through Excel Interop, and
 * converts between column letters and zero-based column indexes. Each reader tries the Jet
 * provider first and, on any failure, repeats the whole query with the ACE provider. All
 * formatting methods end in one of two workers, FormatUserDefined or SetBackgroundColor, which
 * take numeric row and column bounds. The string-column overloads first ask Excel for the column
 * number of a cell in row 1 and then delegate. Formatting methods never throw; they report failure
 * through a Result whose OpSucceeded flag is false and whose ErrMsg carries the logged message.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using De.Torderel.DALTEVO.Framework.Utils;
using System.Text;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;

namespace De.Torderel.DALTEVO.Framework.XLS
{
	public partial class ExcelClass : IDisposable
	{
        /// <summary>
        /// Returns the first table read from one named sheet, or null if the file does not exist,
        /// the workbook cannot be opened or the query yields no table. The workbook is opened
        /// through OpenWorkbook with the password before any query runs; a null workbook ends the
        /// call early, and the finally block still closes the connection and releases it. Provider
        /// errors from both attempts end in the outer catch, which logs them and rethrows a plain
        /// Exception that carries only the original message.
        /// </summary>
        public DataTable GetSheetData(string strInputFile, string strSheetName, string strPassword)
        {
            DataSet myDataSet = null;
            OleDbConnection myConn2007 = new OleDbConnection();
            Excel.Workbook myWB = null;

            // HDR=No makes the provider treat the first row as data and generate column names, and
            // IMEX=1 asks it to read mixed-type columns as text. The same settings are used for
            // the ACE fallback below.
            string strConnString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strInputFile + ";Extended Properties=\"Excel 8.0;HDR=No;IMEX=1\"";
            string strConnString2010 = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + strInputFile + ";Extended Properties=\"Excel 12.0;HDR=No;IMEX=1\"";
            // A null sheet name becomes empty, and every ']' is removed so the name cannot end the
            // bracketed table identifier built later.
            string strSafeSheetName = (strSheetName ?? string.Empty).Replace("]", string.Empty);
            if (File.Exists(strInputFile))
            {
                try
                {
                    // The workbook object opened here must be closed and released in the finally
                    // block on every path, including the early return below.
                    myWB = OpenWorkbook(strInputFile, strPassword, false);
                    if (myWB == null) // Error while trying to open file
                    {
                        return null;
                    }
                    try
                    {
                        myConn2007.ConnectionString = strConnString;
                        myConn2007.Open();
                        // The '$' suffix tells the provider to read the whole worksheet with that
                        // name, for example "Data" becomes [Data$].
                        OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [" + strSafeSheetName + "$]", myConn2007);
                        myDataSet = new DataSet();
                        myCommand.Fill(myDataSet);

                        if (myDataSet.Tables.Count > 0)
                        {
                            return myDataSet.Tables[0];
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch
                    {
                        // Any failure of the Jet attempt, including a wrong or unsupported file
                        // format, switches to a fresh connection with the ACE provider and repeats
                        // the same query once; an error here is not caught again and goes to the
                        // outer catch.
                        myConn2007.Close();
                        myConn2007 = new OleDbConnection();
                        myConn2007.ConnectionString = strConnString2010;
                        myConn2007.Open();
                        OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [" + strSafeSheetName + "$]", myConn2007);
                        myDataSet = new DataSet();
                        myCommand.Fill(myDataSet);

                        if (myDataSet.Tables.Count > 0)
                        {
                            return myDataSet.Tables[0];
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The original exception is logged here and then replaced, so callers receive
                    // only its message text, not its type or stack.
                    LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " GetSheetData: " + ex.Message);
                    throw new Exception("GetSheetData: Error while data of specified sheet. " + ex.Message);
                }
                finally
                {
                    // Closing is done here rather than after each attempt, so it runs on the
                    // success, the null and the exception paths. The workbook is closed without
                    // saving changes before its COM reference is released.
                    myConn2007.Close();
                    if (myWB != null)
                    {
                        ((Excel._Workbook)myWB).Close(false, false, Type.Missing);
                    }
                    ReleaseObject(myWB);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads every worksheet of the file into one DataSet, one table per sheet, named after the
        /// sheet as the provider reports it, such as "Sheet1$". bHeaders selects whether the first
        /// row supplies column names. Unlike GetSheetData, no workbook is opened and no
        /// file-existence check is made; errors from the ACE retry are logged and rethrown as
        /// XLSException with the original message.
        /// </summary>
        public DataSet GetFileData(string strFilePath, Boolean bHeaders)
        {
            DataSet myDataSet = null;
            OleDbConnection myConn2007 = new OleDbConnection();
            // The Extended Properties part is appended later, once the header setting is known.
            string strConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFilePath + ";";
            string strConnString2010 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + strFilePath + ";";
            try
            {
                try
                {
                    if (bHeaders)
                    {
                        //Headers in the first row
                        myConn2007.ConnectionString = strConnString + "Extended Properties=\"Excel 8.0;HDR=Yes;IMEX=1\"";
                    }
                    else
                    {
                        //No Headers in the first row
                        myConn2007.ConnectionString = strConnString + @"Extended Properties=""Excel 8.0;HDR=No;IMEX=1""";
                    }
                    myConn2007.Open();

                    myDataSet = new DataSet();
                    // The restrictions array limits the schema query to entries of type TABLE,
                    // which covers worksheets and named ranges.
                    foreach (DataRow row in myConn2007.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Rows)
                    {
                        string sheet = row["Table_Name"].ToString();
                        // The comparison is case-insensitive, so this metadata sheet is skipped
                        // whatever its casing.
                        if (sheet.ToLower() != "__goal_metadata$")
                        {
                            // Only names whose first '$' is their last character, or whose first
                            // "$'" ends the name, are kept; this admits "Sheet1$" and "'My
                            // Sheet$'" but drops named ranges such as "Sheet1$Print_Area" or plain
                            // "Total".
                            if (sheet.IndexOf("$'") == (sheet.Length - 2) || sheet.IndexOf("$") == (sheet.Length - 1))
                            {
                                // Quoted names lose their outer single quotes while doubled quotes
                                // inside survive as one apostrophe, using a placeholder so the two
                                // kinds are not mixed up. Example: 'Bob''s Sheet$' becomes Bob's
                                // Sheet$.
                                sheet = sheet.Replace("''", "%123XYZ%").Replace("'", "").Replace("%123XYZ%", "'");
                                OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [" + sheet + "]", myConn2007);
                                // Each sheet fills its own table in the shared DataSet, keyed by
                                // the cleaned sheet name.
                                myCommand.Fill(myDataSet, sheet);
                            }
                        }
                    }
                }
                catch
                {
                    // The DataSet is rebuilt from scratch below, so tables filled by a partly
                    // successful Jet attempt are not kept.
                    myConn2007.Close();
                    myConn2007 = new OleDbConnection();
                    if (bHeaders)
                    {
                        //Headers in the first row
                        myConn2007.ConnectionString = strConnString2010 + "Extended Properties=\"Excel 12.0;HDR=Yes;IMEX=1\"";
                    }
                    else
                    {
                        //No Headers in the first row
                        myConn2007.ConnectionString = strConnString2010 + @"Extended Properties=""Excel 12.0;HDR=No;IMEX=1""";
                    }
                    myConn2007.Open();

                    myDataSet = new DataSet();
                    foreach (DataRow row in myConn2007.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Rows)
                    {
                        string sheet = row["Table_Name"].ToString();
                        if (sheet.ToLower() != "__goal_metadata$")
                        {
                            if (sheet.IndexOf("$'") == (sheet.Length - 2) || sheet.IndexOf("$") == (sheet.Length - 1))
                            {
                                sheet = sheet.Replace("''", "%123XYZ%").Replace("'", "").Replace("%123XYZ%", "'");
                                OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [" + sheet + "]", myConn2007);
                                myCommand.Fill(myDataSet, sheet);
                            }
                        }
                    }
                }

                return myDataSet;

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " GetFileData: " + ex.Message);
                // XLSException carries only the message, so the type and stack of the provider
                // error are lost to the caller.
                throw new XLSException(ex.Message);
            }
            finally
            {
                myConn2007.Close();
            }
        }

        /// <summary>
        /// Turns a zero-based column index into letters: 0 gives "A", 25 gives "Z", 26 gives "AA"
        /// and 702 gives "AAA". The index is expected to be zero or more.
        /// </summary>
        public string GetColumnName(int nColumnIndex)
        {
            LoggingService.Log(LogLevelEnum.Debug, "Excel Struktur Form: Index <==> Column.");
            StringBuilder sb = new StringBuilder();
            // The original index is kept because nColumnIndex is overwritten for the recursive
            // prefix, while the last letter must come from the requested value.
            int nRequestedColumnIndex = nColumnIndex;
            // For 702, the prefix index is 702 / 26 - 1 = 26, which recursion turns into "AA";
            // then 702 % 26 = 0 adds "A", giving "AAA". The minus one accounts for the letters
            // having no zero digit.
            if (nColumnIndex > 25)
            {
                // More then 25 based Columns
                nColumnIndex = nColumnIndex / 26 - 1;
                // Recall Method:
                sb.Append(GetColumnName(nColumnIndex));
            }
            sb.Append((char)(0x41 + nRequestedColumnIndex % 26));

            return sb.ToString();
        }

        /// <summary>
        /// Inverse of GetColumnName: it returns the zero-based index for a name made of capital
        /// letters A to Z only, so "A" gives 0, "Z" gives 25 and "AA" gives 26. An empty string
        /// throws at the first index access, and lower-case or non-letter characters produce
        /// meaningless offsets.
        /// </summary>
        public int GetColumnIndex(string strColumnName)
        {
            LoggingService.Log(LogLevelEnum.Debug, "Excel Struktur Form: Column <==> Index.");
            // The first letter alone is the answer for one-letter names.
            int nCurrPosition = strColumnName[0] - 0x41; // A-65 = 0
            bool is2ndCharCase = true;
            // Each pass folds the next letter into the running value and then drops the leading
            // character, so strColumnName[1] is always the next unread letter. Example "ABC": A
            // gives 0, then B gives 26 + 0 * 26 + 1 = 27, then C gives (27 + 1) * 26 + 2 = 730.
            while (strColumnName.Length > 1)
            {
                if (is2ndCharCase)
                {
                    // Rescale integer to a value correct for based Columns
                    nCurrPosition = 26 + nCurrPosition * 26 + strColumnName[1] - 0x41;
                    is2ndCharCase = false;
                }
                else
                {
                    nCurrPosition = (nCurrPosition + 1) * 26 + strColumnName[1] - 0x41;
                }
                strColumnName = strColumnName.Substring(1);
            }
            // The loop ends when a single character is left, which has already been counted in the
            // previous pass.
            return nCurrPosition;

        }

        /// <summary>
        /// Applies a euro currency format with two decimals. Because the format is set through
        /// NumberFormatLocal, its separators must follow the culture held in _excelCulture. A '.'
        /// currency decimal separator selects "," grouping; any other separator, or no culture at
        /// all, selects the German-style pattern.
        /// </summary>
        public Result FormatEuro(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            if (_excelCulture != null && _excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00 €");
            }
            else
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");
            }

        }

        /// <summary>
        /// Column letters are resolved by Excel rather than by GetColumnIndex, and the numbers it
        /// returns are one-based, as Excel Interop Cells expects: "C" gives 3.
        /// </summary>
        public Result FormatEuro(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                // The cell in row 1 only serves to learn the column number; the row bounds come
                // from the parameters.
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                if (_excelCulture != null && _excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                {
                    myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00 €");
                }
                else
                {
                    myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");
                }
                // A failed inner Result is turned into an exception so the catch below logs it and
                // prefixes the message again; the caller still receives a Result and never an
                // exception.
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatEuro: " + ex.Message);
                myResult.ErrMsg = "FormatEuro: Error while trying to set data format to Euro. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }

            return myResult;
        }

        /// <summary>
        /// Same culture rule as FormatEuro, giving two decimals with grouping but no currency sign,
        /// for example 1234.5 shown as 1,234.50 or 1.234,50.
        /// </summary>
        public Result FormatDecimal(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            if (_excelCulture != null && _excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00");
            }
            else
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");
            }

        }

        public Result FormatDecimal(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                if (_excelCulture != null && _excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                {
                    myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00");
                }
                else
                {
                    myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");
                }

                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatDecimal: " + ex.Message);
                myResult.ErrMsg = "FormatDecimal: Error while trying to set data format to decimal. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// "###0" shows whole numbers without grouping or decimals; fractional values are rounded
        /// for display only, while the cell value stays unchanged.
        /// </summary>
        public Result FormatInteger(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "###0");
        }

        public Result FormatInteger(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "###0");
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatInteger: " + ex.Message);
                myResult.ErrMsg = "FormatInteger: Error while trying to set data format to integer. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// "@" is the Excel text format, so values entered afterwards are kept as typed text
        /// instead of being converted to numbers or dates.
        /// </summary>
        public Result FormatText(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "@");
        }

        public Result FormatText(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "@");
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatText: " + ex.Message);
                myResult.ErrMsg = "FormatText: Error while trying to set data format to text. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// bGerman picks the German-locale date pattern, whose day and year letters are only
        /// understood by a German Excel through NumberFormatLocal; otherwise an ISO-style
        /// year-month-day pattern is used.
        /// </summary>
        public Result FormatDate(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, bool bGerman)
        {
            string strFormat = "";
            if (bGerman)
            {
                strFormat = "tt.MM.jjjj";
            }
            else
            {
                strFormat = "yyyy-mm-dd";
            }
            return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, strFormat);
        }

        /// <summary>
        /// Delegates to the numeric FormatDate so the choice of pattern stays in one place.
        /// </summary>
        public Result FormatDate(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, bool bGerman)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = FormatDate(myWS, iRowStart, iRowEnd, iColStart, iColEnd, bGerman);
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatDate: " + ex.Message);
                myResult.ErrMsg = "FormatDate: Error while trying to set data format to date. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// Excel percent formats display the stored value times 100, so 0.125 appears as 12.50% or
        /// 12,50% depending on the culture check.
        /// </summary>
        public Result FormatPercent(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            if (_excelCulture != null && _excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "0.00%");
            }
            else
            {
                return FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "0,00%");
            }
        }

        public Result FormatPercent(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = FormatPercent(myWS, iRowStart, iRowEnd, iColStart, iColEnd);
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatPercent: " + ex.Message);
                myResult.ErrMsg = "FormatPercent: Error while trying to set data format to percent. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// Central worker for all number formats. It always returns a Result: OpSucceeded is set to
        /// true only after the format has been assigned, and any COM or argument error is logged
        /// and reported through ErrMsg.
        /// </summary>
        public Result FormatUserDefined(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, string strFormat)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Cells[iRowStart, iColStart];
                // Resize uses absolute differences plus one from the start cell, so the block
                // always grows right and down from (iRowStart, iColStart); callers should pass
                // start values not above end values. Example rows 2 to 5 and columns 1 to 3 give a
                // block of 4 by 3 cells.
                myRange = myRange.Resize[Math.Abs(iRowEnd - iRowStart) + 1, Math.Abs(iColEnd - iColStart) + 1];
                // The format string is read in Excel's local language and separators, which is why
                // the callers choose patterns by culture.
                myRange.NumberFormatLocal = strFormat;
                myResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatUserDefined: " + ex.Message);
                myResult.ErrMsg = "FormatUserDefined: Error while trying to set user defined data format. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        public Result FormatUserDefined(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, string strFormat)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, strFormat);
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " FormatUserDefined: " + ex.Message);
                myResult.ErrMsg = "FormatUserDefined: Error while trying to set user defined data format. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }

        /// <summary>
        /// Fills the block between the two corner cells with the given colour and reports success
        /// or the logged error through a Result, never by throwing.
        /// </summary>
        public Result SetBackgroundColor(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, Color clColor)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                // The block is spanned from two corner cells, so Excel covers the same rectangle
                // whichever corner is given first.
                myRange = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
                // The integer assigned is the OLE colour (0x00BBGGRR) that Excel expects.
                myRange.Interior.Color = ColorTranslator.ToOle(clColor);
                myResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetBackgroundColor: " + ex.Message);
                myResult.ErrMsg = "SetBackgroundColor: Error while trying to set background color. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);

            }
            return myResult;
        }

        /// <summary>
        /// Resolves the column letters to one-based numbers through Excel as the format overloads
        /// do, then delegates to the numeric SetBackgroundColor and turns its failure into a logged
        /// Result.
        /// </summary>
        public Result SetBackgroundColor(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, Color clColor)
        {
            Result myResult = new Result(false, string.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = myRange.Column;
                myRange = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = myRange.Column;
                myResult = SetBackgroundColor(myWS, iRowStart, iRowEnd, iColStart, iColEnd, clColor);
                if (!myResult.OpSucceeded)
                {
                    throw new XLSException(myResult.ErrMsg);
                }

            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, this.GetType().Name + " SetBackgroundColor: " + ex.Message);
                myResult.ErrMsg = "SetBackgroundColor: Error while trying to set background color. " + ex.Message;
                myResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return myResult;
        }


    }
}
