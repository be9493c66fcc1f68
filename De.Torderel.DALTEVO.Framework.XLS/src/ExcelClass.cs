/*
 * Drives one hidden or visible spreadsheet application session through COM automation and hands
 * workbooks and worksheets back to the caller as COM objects. Open, create, lookup and add
 * operations throw XLSException on failure. Save, close, copy, rename, delete and insert
 * operations log the error and return a Result with OpSucceeded false. The InsertData overloads
 * accept a table, a row array, a single row or a string grid at a numeric or lettered start cell,
 * and the lettered forms resolve the column number and delegate to the numeric ones. Callers
 * release received objects through ReleaseObject or CloseWorkbook, then call CloseExcel before
 * Dispose.
 */
using De.Torderel.DALTEVO.Framework.Utils;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;




namespace De.Torderel.DALTEVO.Framework.XLS
{
    /// <summary>
    /// Basisklassen zum Zugriff auf die Excel-Integration
    /// </summary>
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used by every workbook call. It is released only in
        /// Dispose, and the application is asked to quit only by CloseExcel.
        /// </summary>
        private Excel.Application _myExcel;            //the one Excel session for all file handling
        /// <summary>
        /// Set to true after a successful start and to false when starting fails. The constructor
        /// reads it before starting the application.
        /// </summary>
        private bool _bInitialized = false;           //indicates whether excel class has been initialized
        /// <summary>
        /// Assigned only through ExcelCulture, whose setter also sets the current thread culture.
        /// </summary>
        private CultureInfo _excelCulture;             //to retain the excel culture, so that it does not get stomped when the thread culture changes            

        /// <summary>
        /// Setting this changes two things at once: the stored culture and the culture of the
        /// calling thread. Number and date text produced with ToString on that thread then follows
        /// the new culture. The getter returns only the stored value and never reads the thread.
        /// </summary>
        public CultureInfo ExcelCulture
        {
            get { return _excelCulture; }
            set
            {
                _excelCulture = value;
                Thread.CurrentThread.CurrentCulture = value;
            }
        }
        /// <summary>
        /// Constructor for Excel Class
        /// </summary>
        /// <param name="bVisible">If TRUE, Excel application is open and visible to user. Otherwise it's not visible.</param>
        public ExcelClass(bool bVisible = false)
        {
            if (!_bInitialized)
            {
                // open excel activeX interface
                try
                {
                    // Starts a new application instance through COM. If the application is missing
                    // or not registered, this throws and the handler below deals with it.
                    _myExcel = new Excel.Application();
                    // Hidden by default, so automation runs without a window unless the caller
                    // passes true.
                    _myExcel.Visible = bVisible;
                    _bInitialized = true;
                    // Captures the thread culture that is current at construction and writes it
                    // back through the property setter, so the stored field and the thread start
                    // out equal.
                    ExcelCulture = Thread.CurrentThread.CurrentCulture;
                    LoggingService.Log(LogLevelEnum.Debug, "Excel has been started.");
                }
                catch (Exception ex)
                {
                    // The start-up failure is logged and then rethrown as XLSException with the
                    // original message appended, so any instance that finishes construction has a
                    // running application.
                    _bInitialized = false;
                    LoggingService.Log(LogLevelEnum.Error, "EXCEL could not be started. Check that your office installation and project references are correct." + ex.Message);
                    throw new XLSException("EXCEL could not be started. Check that your office installation and project references are correct." + ex.Message);
                }
            }
        }

        /// <summary>
        /// Implementation of IDisposable Interface
        /// </summary>
        public void Dispose()
        {
            // Runs the disposing path, then tells the garbage collector that this object needs no
            // finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does any work: it releases the application's COM reference and
        /// logs. It does not call Quit, so CloseExcel has to run first if the application should
        /// end. Workbooks handed out earlier must be closed or released by the caller.
        /// </summary>
        protected virtual void Dispose(bool bDispose)
        {
            if (bDispose)
            {
                ReleaseObject(_myExcel);
                LoggingService.Log(LogLevelEnum.Debug, "Excel closed properly.");
            }
        }
        /// <summary>
        /// This method releases com objects that are referenced in an Excel session. 
        /// </summary>
        public void ReleaseObject(object obj)
        {
            // Decrements the runtime wrapper's reference count for the COM object. Any exception,
            // for example for a null or non-COM argument, is logged as a warning and not rethrown.
            // This lets error paths pass references that were never assigned.
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                // Log entries throughout the class are prefixed with the runtime type name of this
                // instance, followed by the method name and the exception message.
                LoggingService.Log(LogLevelEnum.Warn, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " ReleaseObject: " + ex.Message);
            }
            finally
            {
                // A full garbage collection runs after every release, whether or not the release
                // succeeded, so that unreachable wrappers are collected; each call in a loop pays
                // this cost.
                GC.Collect();
            }
        }

        /// <summary>
        /// Asks the application to quit but leaves _myExcel unreleased, which is left to Dispose.
        /// Call this before Dispose.
        /// </summary>
        public void CloseExcel()
        {
            _myExcel.Quit();
        }
        /// <summary>
        /// This method opens an excel workbook in a given path.
        /// </summary>
        /// <param name="strFilePath">Contains the path of the Excel file to open.</param>
        /// <returns>A workbook object representing the open excel file.</returns>
        public Excel.Workbook OpenWorkbook(string strFilePath)
        {
            Excel.Workbook  myWB = null;
            FileInfo fileInfo = new System.IO.FileInfo(strFilePath);
            // A missing file is not treated as an error here: a warning is logged and null is
            // returned, so callers must check the return value for null.
            if (fileInfo.Exists)
            {
                try
                {
                    // Positional Open arguments: the file name, UpdateLinks left at its default,
                    // ReadOnly false, and every further option left at its default through
                    // Missing.Value.
                    myWB = _myExcel.Application.Workbooks.Open(strFilePath, Missing.Value, false, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    // Makes the opened workbook the application's active workbook before it is
                    // returned.
                    myWB.Activate();
                }
                catch (Exception ex)
                {
                    // On failure the workbook is released (null if Open itself threw), the error
                    // is logged, and it is rethrown as XLSException with the original message
                    // appended.
                    ReleaseObject(myWB);
                    LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " OpenWorkbook: " + ex.Message);
                    throw new XLSException("OpenWorkbook: Error while opening existing file. " + ex.Message);
                }
            }
            else
            {
                LoggingService.Log(LogLevelEnum.Warn, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " OpenWorkbook: File does not exist!");
            }
            return myWB;
        }

        /// <summary>
        /// This method opens an excel workbook in a given path and gives the user the choice to open it as read only or editable.
        /// </summary>
        /// <param name="strFilePath">Contains the path of the Excel file to open.</param>
        /// <param name="bReadOnly">Indicates whether the workbook is going to be read only or can be written to.</param>
        /// <returns>A workbook object representing the open excel file.</returns>
        public Excel.Workbook OpenWorkbook(string strFilePath, string strPassword,  bool bReadOnly)
        {
            Excel.Workbook myWB = null;
            FileInfo fileInfo = new System.IO.FileInfo(strFilePath);
            if (fileInfo.Exists)
            {
                try
                {
                    // The same call as in the one-argument overload, except that the third
                    // position carries bReadOnly and the fifth carries the password used to open a
                    // protected file.
                    myWB = _myExcel.Application.Workbooks.Open(strFilePath, Missing.Value, bReadOnly, Missing.Value, strPassword,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    myWB.Activate();
                }
                catch (Exception ex)
                {
                    ReleaseObject(myWB);
                    LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " OpenWorkbook: " + ex.Message);
                    throw new XLSException("OpenWorkbook: Error while opening existing file. " + ex.Message);
                }
            }
            else
            {
                // As in the other overload, a missing file yields null with only a warning logged.
                LoggingService.Log(LogLevelEnum.Warn, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " OpenWorkbook: File does not exist!");
            }
            return myWB;
        }

        /// <summary>
        /// This method creates an Excel file at a given location with a predefined name, saves it and activates it.
        /// </summary>
        /// <param name="strPath">Contains the path of the Excel file to create.</param>
        /// <param name="strFileName">Contains the name of the Excel file to be created.</param>
        /// <returns>A workbook object representing the open excel file.</returns>
        public Excel.Workbook CreateWorkbook(string strPath, string strFileName)
        {
            Result result = null;
            Excel.Workbook myWB = null;

            FileInfo fileInfo = new System.IO.FileInfo(Path.Combine(strPath, strFileName));
            DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(System.IO.Path.GetFullPath(strPath));

            // If the target file already exists, nothing is created or opened, and null is
            // returned without a log entry. Callers who want that file should use OpenWorkbook
            // instead.
            if (!fileInfo.Exists)
            {
                // The directory is resolved to an absolute path and created if needed. A failure
                // here throws before any workbook is added.
                result = FileIO.EnsureDirectoryExists(System.IO.Path.GetFullPath(strPath));
                if (!result.OpSucceeded)
                {
                    throw new XLSException("CreateWorkbook: Directory does not exist and could not be created. " + result.ErrMsg);
                }
                else
                {
                    try
                    {
                        // Adds a blank workbook, which exists only in the session until
                        // SaveWorkbookAs writes it to strPath combined with strFileName.
                        myWB = _myExcel.Application.Workbooks.Add(Missing.Value);
                        result = SaveWorkbookAs(myWB, strPath, strFileName);
                        if (!result.OpSucceeded)
                        {
                            // A workbook that could not be saved is closed without saving and
                            // released, so no blank workbook stays open. The XLSException thrown
                            // next is caught by the handler below, logged again, and rethrown with
                            // the CreateWorkbook prefix.
                            myWB.Close(false, false, Missing.Value);
                            ReleaseObject(myWB);
                            throw new XLSException("Newly created workbook could not be saved. " + result.ErrMsg);
                        }
                        else
                        {
                            // Only a workbook that was saved successfully is activated and
                            // returned.
                            myWB.Activate();
                        }
                    }
                    catch (Exception ex)
                    {
                        ReleaseObject(myWB);
                        LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CreateWorkbook: " + ex.Message);
                        throw new XLSException("CreateWorkbook: " + ex.Message);
                    }

                }
            }
            return myWB;
        }

        /// <summary>
        /// This method saves an excel workbook given in the parameters.
        /// </summary>
        /// <param name="myWB">Contains the workbook to save.</param>
        /// <returns>A result object that contains the status of the excel file save operation.</returns>
        public Result SaveWorkbook(Excel.Workbook myWB)
        {
            // The Result starts as failed with an empty message and is switched to success only
            // after Save returns.
            Result result = new Result(false,string.Empty);
            try
            {
                // Writes to the workbook's current file name and format; this overload chooses no
                // path or format.
                myWB.Save();
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                result.ErrMsg = "SaveWorkbook: Workbook has not been saved. " + ex.Message;
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " SaveWorkbook: " + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// This method saves the given workbook at the specified path with the specified save option.
        /// </summary>
        /// <param name="myWB">Contains the workbook to be saved.</param>
        /// <param name="strPath">Specifies the path for the saved object.</param>
        /// <param name="strFileName">Specifies the name of the saved object.</param>
        /// <returns>A result object that contains the status of the excel file save operation.</returns>
        public Result SaveWorkbookAs(Excel.Workbook myWB, string strPath, string strFileName)
        {
            Result result = new Result(false, string.Empty);
            // Path.Combine joins the folder and the file name, so "Reports" and "Out.xlsx" give
            // "Reports\Out.xlsx". If strFileName is itself rooted, Path.Combine returns it
            // unchanged and strPath is ignored.
            string strNewFileAbsolutePath = Path.Combine(strPath, strFileName);
            try
            {
                // Positional SaveAs arguments: the file name, the format left at the application's
                // default, no passwords, ReadOnlyRecommended and CreateBackup both false, and the
                // access mode left unchanged.
                myWB.SaveAs(strNewFileAbsolutePath, Missing.Value, Missing.Value,
                Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                result.ErrMsg = "SaveWorkbookAs: Workbook could not be saved. " + ex.Message;
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " SaveWorkbookAs: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The same as the overload above, but with an explicit file format in the second position,
        /// so xlFormat sets the saved file type instead of the default.
        /// </summary>
        public Result SaveWorkbookAs(Excel.Workbook myWB, string strPath, string strFileName, Excel.XlFileFormat xlFormat)
        {
            Result result = new Result(false, string.Empty);
            string strNewFileAbsolutePath = Path.Combine(strPath, strFileName);
            try
            {
                myWB.SaveAs(strNewFileAbsolutePath, xlFormat, Missing.Value, Missing.Value,
                false, false, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                result.ErrMsg = "SaveWorkbookAs: Workbook could not be saved. " + ex.Message;
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " SaveWorkbookAs: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// This method closes a given workbook and saves it if the user chose so.
        /// </summary>
        /// <param name="myWB">Contains the workbook to save.</param>
        /// <param name="bSaveBeforeClosing">Indicates whether the workbook is to be saved before closing</param>
        /// <returns>A result object that contains the status of the close operation.</returns>
        public Result CloseWorkbook(Excel.Workbook myWB, bool bSaveBeforeClosing)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // The first Close argument is SaveChanges: true saves to the workbook's current
                // file, and false discards unsaved changes.
                if (bSaveBeforeClosing)
                {
                    myWB.Close(true, false, Missing.Value);
                }
                else
                {
                    myWB.Close(false, false, Missing.Value);
                }
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                result.ErrMsg = "CloseWorkbook: Workbook could not be closed properly. " + ex.Message;
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CloseWorkbook: " + ex.Message);
            }
            finally
            {
                // The workbook reference is released in every case, including after a failed
                // close, so the caller must not use myWB after this method returns.
                ReleaseObject(myWB);
            }
            return result;
        }
        /// <summary>
        /// This method retrieves a worksheet from its given name.
        /// </summary>
        /// <param name="myWB">Contains the workbook to search a worksheet into.</param>
        /// <param name="strWSName">Contains the name of the worksheet to find.</param>
        /// <returns>An object representing the worksheet or NULL if none found.</returns>
        public Excel.Worksheet GetWorksheet(Excel.Workbook myWB, string strWSName)
        {
            Excel.Worksheet myWS = null;
            try
            {
                // Walks the sheets in workbook order and stops at the first whose name equals
                // strWSName under an ordinal, case-sensitive comparison, so "Data" does not match
                // "data". If no sheet matches, null is returned without error or log entry.
                foreach (Excel.Worksheet myCurrentWS in myWB.Worksheets)
                {
                    if (myCurrentWS.Name == strWSName)
                    {
                        myWS = myCurrentWS;
                        myWS.Activate();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the sheet found so far, if any, is released before the error is
                // rethrown as XLSException.
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " GetWorksheet: " + ex.Message);
                throw new XLSException("GetWorksheet: Error while searching for worksheet by name. " + ex.Message);
            }
            return myWS;
        }
        /// <summary>
        /// This method creates a worksheet in the given workbook without specifying a name.
        /// </summary>
        /// <param name="myWB">Contains the workbook to create a worksheet in.</param>
        /// <returns>An object reresenting the newly created worksheet.</returns>
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB)
        {
            Excel.Worksheet myWS = null;
            try
            {
                // With all four Add arguments missing (Before, After, Count, Type), one standard
                // worksheet with a default name is inserted before the active sheet.
                myWS = (Excel.Worksheet)myWB.Worksheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorksheet: Error while trying to add a worksheet. " + ex.Message);
            }
            return myWS;
        }
        /// <summary>
        /// This method creates a worksheet in the given workbook and attributes a name to it.
        /// </summary>
        /// <param name="myWB">Contains the workbook to create a worksheet in.</param>
        /// <param name="strNameWS">Contains the name of the worksheet to be created.</param>
        /// <returns>An object reresenting the newly created worksheet.</returns>
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB, string strNameWS)
        {
            Excel.Worksheet myWS = null;
            try
            {
                // Creation is delegated to the unnamed overload, and the sheet is named
                // afterwards. If the name is rejected, for example because another sheet already
                // uses it, the sheet stays in the workbook under its default name, its wrapper is
                // released and XLSException is thrown.
                myWS = CreateWorksheet(myWB);
                myWS.Name = strNameWS;
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorksheet: Error while trying to add a worksheet and rename it. " + ex.Message);
            }
            return myWS;
        }
        /// <summary>
        /// This method creates a worksheet in the given workbook at a given position and attributes a name to it.
        /// </summary>
        /// <param name="myWB">Contains the workbook to create the worksheet in.</param>
        /// <param name="strNameWS">Contains the name of the worksheet to create.</param>
        /// <param name="wsReference">The worksheet that indicates the position the newly created worksheet to be added to.</param>
        /// <param name="bBeforeWSReference">Indicates if the user wants the worksheet to be added before the indicated worksheet.</param>
        /// <returns>An object reresenting the newly created worksheet.</returns>
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB, string strNameWS, Excel.Worksheet wsReference, bool bBeforeWSReference)
        {
            Excel.Worksheet myWS = null;
            try
            {
                // Add takes Before as its first argument and After as its second, so exactly one
                // of them receives wsReference, depending on bBeforeWSReference.
                if (bBeforeWSReference)
                {
                    myWS = (Excel.Worksheet)myWB.Worksheets.Add(wsReference, Missing.Value, Missing.Value, Missing.Value);
                }
                else
                {
                    myWS = (Excel.Worksheet)myWB.Worksheets.Add(Missing.Value, wsReference, Missing.Value, Missing.Value);
                }
                // The sheet is named only after it has been inserted, so a rejected name leaves
                // the new sheet at that position under its default name.
                myWS.Name = strNameWS;
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorkbook: Error while trying to add worksheet at specified position and rename it. " + ex.Message);
            }
            return myWS;
        }
        /// <summary>
        /// This method creates a copy of a given worksheet in a specified position and attribues a name to it.
        /// </summary>
        public Result CopyWorksheet(Excel.Worksheet myWS, string strNameNewWS, Excel.Worksheet wsAfterInsert)
        {
            Result result = new Result(false, string.Empty);

            Excel.Worksheet myWSCopy = null;

            try
            {
                myWS.Activate();
                // Copy with Before missing and After set places the copy directly after
                // wsAfterInsert and returns nothing. The copy is therefore found on the next line
                // as the sheet that follows wsAfterInsert.
                myWS.Copy(Missing.Value, wsAfterInsert);

                myWSCopy = (Excel.Worksheet)wsAfterInsert.Next;
                myWSCopy.Activate();
                // Until this assignment the copy has the name the application gave it. If the new
                // name is rejected, the copy stays under that name and the method reports failure.
                myWSCopy.Name = strNameNewWS;
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " CopyWorksheet: " + ex.Message);
                result.ErrMsg = "CopyWorksheet: Worksheet could not be copied. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Only the copy's wrapper is released; the copied sheet stays in the workbook.
                // Callers who need it must look it up again, for example with GetWorksheet and
                // strNameNewWS. myWS and wsAfterInsert stay owned by the caller.
                ReleaseObject(myWSCopy);
            }
            return result;
        }

        /// <summary>
        /// This method deletes a given worksheet and all its contents.
        /// </summary>
        /// <param name="myWS">Contains the worksheet to delete from the workbook.</param>
        /// <returns>A result object that contains the status of the worksheet delete operation.</returns>
        public Result DeleteWorksheet(Excel.Worksheet myWS)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // The sheet is activated before it is deleted. The caller's myWS afterwards refers
                // to a deleted sheet, and this method does not release it.
                myWS.Activate();
                myWS.Delete();
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " DeleteWorksheet: " + ex.Message);
                result.ErrMsg = "DeleteWorksheet: Worksheet could not be deleted." + ex.Message;
                result.OpSucceeded = false;
            }
            return result;
        }
        /// <summary>
        /// This method renames a worksheet given as a parameter.
        /// </summary>
        /// <param name="wsRename">The worksheet to be renamed.</param>
        /// <param name="strNewName">New name for the worksheet.</param>
        /// <returns>A result object that contains the status of the worksheet rename operation.</returns>
        public Result RenameWorksheet(Excel.Worksheet wsRename, string strNewName)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // Activates the sheet, then renames it. A name the application refuses surfaces as
                // the exception caught below and is reported in the Result.
                wsRename.Activate();
                wsRename.Name = strNewName;
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " RenameWorksheet: " + ex.Message);
                result.ErrMsg = "RenameWorksheet: Given worksheet could not be renamed. " + ex.Message;
                result.OpSucceeded = false;
            }
            return result;
        }
        /// <summary>
        /// This method renames a worksheet from the existing name to the new name.
        /// </summary>
        /// <param name="myWB">Contains the workbook the worksheet is located in.</param>
        /// <param name="strOldName">The name of the worksheet that is to be changed.</param>
        /// <param name="strNewName">The new name for the worksheet.</param>
        /// <returns>A result object that contains the status of the worksheet rename operation.</returns>
        public Result RenameWorksheet(Excel.Workbook myWB, string strOldName, string strNewName)
        {
            Result result = new Result(false, string.Empty);
            try
            {
                // Searches by exact, case-sensitive name, as GetWorksheet does, and renames only
                // the first match.
                foreach (Excel.Worksheet myWS in myWB.Worksheets)
                {
                    if (myWS.Name == strOldName)
                    {
                        myWS.Activate();
                        myWS.Name = strNewName;
                        result.OpSucceeded = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " RenameWorksheet: " + ex.Message);
                result.ErrMsg = "RenameWorksheet: Error while searching for worhksheet by name and renaming it. " + ex.Message;
                result.OpSucceeded = false;
            }
            // If no sheet matches, the Result stays failed with an empty ErrMsg and nothing is
            // logged. This separates "not found" from an automation error, which always has a
            // message.
            return result;
        }
        /// <summary>
        /// This method inserts a data table into an Excel worksheet at a given position.
        /// </summary>
        /// <param name="myWS">Contains the worksheet the data is to be inserted into.</param>
        /// <param name="myData">Contains the data to insert into the worksheet.</param>
        /// <param name="iRowStart">Contains the row number to start inserting the data into.</param>
        /// <param name="iColStart">Contains the column number to start inserting the data into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataTable myData, int iRowStart, int iColStart)
        {
            Result result = new Result(false, string.Empty);
            Excel.Range rngData = null;

            try
            {
                myWS.Activate();
                // Starts from the single cell at row iRowStart and column iColStart, both counted
                // from 1 as in worksheet indexing.
                rngData = myWS.Cells[iRowStart, iColStart];
                // A table with no rows or no columns writes nothing but still reports success.
                if ((myData.Rows.Count > 0) && ((myData.Columns.Count > 0)))
                {
                    // Resize grows the anchor to the table's rows × columns. For example, anchor
                    // (2, 1) with 10 rows and 4 columns covers A2:D11. Only data rows are written,
                    // because CopyFromRecordset does not output field names, so no header row
                    // appears.
                    rngData = rngData.Resize[myData.Rows.Count, myData.Columns.Count];
                    // CopyFromRecordset needs an ADO recordset, so the table first goes through
                    // ConvertToRecordset. The recordset's rows are then written starting at the
                    // range's top-left cell.
                    rngData.CopyFromRecordset(this.ConvertToRecordset(myData));
                }
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while tying to insert data from datatable. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // The range wrapper is released in every case; the worksheet stays owned by the
                // caller.
                ReleaseObject(rngData);
            }
            return result;
        }

        /// <summary>
        /// This method inserts a data table into an Excel worksheet at a given position.
        /// </summary>
        /// <param name="myWS">Contains the worksheet the data is to be inserted into.</param>
        /// <param name="myData">Contains the data to insert into the worksheet.</param>
        /// <param name="iRowStart">Contains the row number to start inserting the data into.</param>
        /// <param name="strColStart">Contains the column name to start inserting the data into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataTable myData, int iRowStart, string strColStart)
        {
            Result result = new Result(false, string.Empty);
            Excel.Range rngTemp = null;

            try
            {
                myWS.Activate();
                // Turns a column letter into a number by building a one-cell address. For example,
                // strColStart "C" with iRowStart 5 gives "C5", whose Column is 3, and "AA" gives
                // 27 in the same way.
                rngTemp = myWS.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString()];
                int iColStart = rngTemp.Column;

                // Delegates to the numeric overload. A failure there becomes an exception, so the
                // handler below logs it a second time and replaces ErrMsg with this overload's
                // prefix followed by the inner message.
                result = InsertData(myWS, myData, iRowStart, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while trying to insert data from datatable. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Releases only the one-cell helper range; the numeric overload releases its own
                // range.
                ReleaseObject(rngTemp);
            }
            return result;
        }

        /// <summary>
        /// This method inserts data contained in a data row array into an excel sheet at the selected position.
        /// </summary>
        /// <param name="myWS">Contains the worksheet to insert the data into.</param>
        /// <param name="myData">Contains the data that is to be inserted in the worksheet.</param>
        /// <param name="iRowStart">Contains the row number to start inserting the data into.</param>
        /// <param name="iColStart">Contains the column number the data is to be inserted into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow[] myData, int iRowStart, int iColStart)
        {
            // CopyToDataTable builds a new table from the rows' shared schema and copies their
            // values. An empty array makes it throw InvalidOperationException, which this overload
            // does not catch, so the caller gets the exception instead of a Result.
            return InsertData(myWS, myData.CopyToDataTable<DataRow>(), iRowStart, iColStart);
        }

        /// <summary>
        /// This method inserts tdata contained in a data row array into an excel sheet at the selected position.
        /// </summary>
        /// <param name="myWS">Contains the worksheet to insert the data into.</param>
        /// <param name="myData">Contains the data that is to be inserted in the worksheet.</param>
        /// <param name="iRowStart">Contains the row number to start inserting the data into.</param>
        /// <param name="strColStart">Contains the column name the data is to be inserted into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow[] myData, int iRowStart, string strColStart)
        {
            Result result = new Result(false, string.Empty);
            Excel.Range rngTemp = null;

            try
            {
                myWS.Activate();
                rngTemp = myWS.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString()];
                int iColStart = rngTemp.Column;
                // Here the conversion runs inside the try, so an empty row array comes back as a
                // failed Result instead of an exception.
                result = InsertData(myWS, myData.CopyToDataTable<DataRow>(), iRowStart, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while trying to insert data from datarow array. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(rngTemp);
            }
            return result;
        }
        /// <summary>
        /// This method inserts data contained in a data row into an excel worksheet at the specified position.
        /// </summary>
        /// <param name="myWS">Contains the worksheet the data is to be inserted to.</param>
        /// <param name="myData">Contains the data that is to be inserted in the worksheet.</param>
        /// <param name="iRow">Contains the row number to start inserting the data into.</param>
        /// <param name="iColStart">Contains the column number the data is to be inserted into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow myData, int iRow, int iColStart)
        {
            Result result = new Result(false, string.Empty);
            int iColCurrent = iColStart;

            try
            {
                myWS.Activate();
                // Writes one cell per item, moving right from iColStart along row iRow. For
                // example, a row of 3 items starting at column 2 fills columns 2, 3 and 4. Each
                // write is a separate automation call.
                for (int iCount = 0; iCount < myData.ItemArray.Length; iCount++)
                { 
                    // Values are written as their ToString() text, so numbers and dates arrive as
                    // strings formatted by the current thread culture, and DBNull becomes an empty
                    // string.
                    myWS.Cells[iRow, iColCurrent] = myData[iCount].ToString();
                    iColCurrent++;
                }
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while trying to insert data from datarow." + ex.Message;
                result.OpSucceeded = false;
            }
            return result;
        }

        /// <summary>
        /// Diese Methode fügt Daten aus einer Datarow in die Excel-Tabelle - als Worksheet darstellend - in Ziel-Tabellenkalkulation ein.
        /// </summary>
        /// <param name="myWS">Contains the worksheet to copy the data into.</param>
        /// <param name="myData">Contiasn the data that is to be copied into the worksheet.</param>
        /// <param name="iRow">Contains the row number to start inserting the data into.</param>
        /// <param name="strColStart">Contains the column name the data is to be inserted into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow myData, int iRow, string strColStart)
        {
            Result result = new Result(false, string.Empty);
            Excel.Range rngTemp = null;

            try
            {
                myWS.Activate();
                // Uses the same column-letter lookup as the other lettered overloads, so "B" on
                // row 7 gives column 2, before delegating to the cell-by-cell overload.
                rngTemp = myWS.Range[strColStart + iRow.ToString(), strColStart + iRow.ToString()];
                int iColStart = rngTemp.Column;
                result = InsertData(myWS, myData, iRow, iColStart);
                if (!result.OpSucceeded)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while trying to insert data from datarow. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(rngTemp);
            }
            return result;
        }
        /// <summary>
        /// This method inserts data contained in a string array
        /// </summary>
        /// <param name="myWS">Contains the worksheet to copy the data into.</param>
        /// <param name="myData">Contains the data that is to be inserted in the worksheet.</param>
        /// <param name="iRowStart">Contains the row number to start inserting the data into.</param>
        /// <param name="iColStart">Contains the column number the data is to be inserted into.</param>
        /// <returns>A result object that contains the status of the data insert oepration.</returns>
        public Result InsertData(Excel.Worksheet myWS, string[,] myData, int iRowStart, int iColStart)
        {
            Result result = new Result(false, string.Empty);
            Excel.Range rngData = null;

            try
            {
                myWS.Activate();
                rngData = myWS.Cells[iRowStart, iColStart];
                // Dimension 0 gives the number of rows and dimension 1 the number of columns. A
                // grid with either dimension at zero writes nothing but still returns success.
                if ((myData.GetLength(0) > 0) && ((myData.GetLength(1) > 0)))
                {
                    // The whole grid is written in one Value2 assignment to a range of the same
                    // shape. Element [i, j] lands in row iRowStart + i and column iColStart + j,
                    // so a 2 × 3 array at (1, 1) fills A1:C2.
                    rngData = rngData.Resize[myData.GetLength(0), myData.GetLength(1)];
                    rngData.Value2 = myData;
                }
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, (this.GetType().Name.Equals("String") ? ToString() : this.GetType().Name) + " InsertData: " + ex.Message);
                result.ErrMsg = "InsertData: Error while trying to insert data from string array. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Releases the resized range wrapper whether the write succeeded or not.
                ReleaseObject(rngData);
            }
            return result;
        }
    }
}
