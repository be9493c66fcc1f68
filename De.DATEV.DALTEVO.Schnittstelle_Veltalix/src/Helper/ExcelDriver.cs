/*
 * Drives one spreadsheet application instance through COM and keeps a current workbook and a
 * current worksheet that the instance methods act on. A workbook is created or opened first, then
 * a sheet is selected or created, and only then are the cell, range, format and row or column
 * methods used. Row and column indices are 1-based and go straight to the Cells indexer. A
 * separate group of static methods reads sheet names and sheet contents through an OleDb
 * connection to the file and needs no application instance. Disposal closes the workbook without
 * saving, quits the application and releases the COM references.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;

using Excel = Microsoft.Office.Interop.Excel;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper
{
    // ---------------------------------------------------------------
    // Die Klasse verwaltet Arbeitsmappen || Arbeitsblätter
    // ---------------------------------------------------------------
    public class ExcelDriver : IDisposable
    {
        // The workbook. A COM proxy object.
        private Excel.Workbook                  _workbook;
        // The application. A COM object too.
        private Excel.Application               _excelApp;
        /// <summary>
        /// Path of the current workbook. OpenWorkbook and SaveWorkbookAs set it, so CreateWorkbook
        /// does too. It is shown in the error when another workbook is opened or created while one
        /// is still loaded.
        /// </summary>
        private string                          _workbookPath;

        // The current worksheet. This is also a COM object.
        private Excel.Worksheet                 _worksheet;
        // The current range of a worksheet. This is another COM object.
        private Excel.Range                     _range;

        #region Öffentliche Methoden

        // Constructor.
        // Sets up everything to start working with Excel.
        public ExcelDriver()
        {
            // Create a new Excel instance. ActiveX GUID of excel.
            System.Guid clsid = new System.Guid("00024500-0000-0000-C000-000000000046");
            // A Type object created from the ActiveX GUID. - Don't confuse with GUID.
            Type type = System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(clsid); 
            // Get the Activator and create a new instance. ApplicationClass represents the instance.
            _excelApp = (Excel.Application)Activator.CreateInstance(type); 
        }


        /// <summary>
        /// Erstellt ein neues Workbook und speichert es unter dem angegebenen Pfad
        /// </summary>
        /// <param name="workbookPath">Dateipfad für aktuelles Workbook</param>
        public void CreateWorkbook(string workbookPath)
        {
            // Only one workbook is allowed per driver, so a second create fails until
            // CloseWorkbook has cleared the field.
            if (_workbook != null)
            {
                throw new Exception("Die Mappe '" + _workbookPath + "' ist noch geöffnet.");
            }
            // An existing file is refused rather than overwritten, and this check runs before any
            // workbook is added.
            if (System.IO.File.Exists(workbookPath))
            {
                throw new System.IO.IOException("Datei '" + workbookPath + "' ist bereits vorhanden.");
            }
            // Missing as the template creates a workbook with the default sheets. _worksheet is
            // not set here, so a sheet must be selected or created before any cell call.
            _workbook = _excelApp.Workbooks.Add(Missing.Value);

            // Saving at once binds the new workbook to its file and sets _workbookPath, using the
            // default format of SaveWorkbookAs.
            SaveWorkbookAs(workbookPath);
        }

        // Open an existing workbook from the specified path.
        public void OpenWorkbook(string workbookPath)
        {
            if (_workbook != null)
            {
                throw new Exception("Die Mappe '" + _workbookPath + "' ist noch geöffnet.");
            }
            if (!System.IO.File.Exists(workbookPath))
            {
                throw new System.IO.IOException("Datei '" + workbookPath + "' ist nicht vorhanden.");
            }
            // The third argument is ReadOnly, passed as false so SaveWorkbook can write back to
            // the same file. All other options keep their defaults.
            _workbook = _excelApp.Workbooks.Open(workbookPath, Missing.Value,
                            false, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            _workbookPath = workbookPath;
            // Makes this the application's active workbook.
            _workbook.Activate();
        }

        // Close the current workbook
        // doSave - should changes be saved before closing the workbook
        public void CloseWorkbook(bool doSave = false)
        {
            NullGuard(_workbook, "Keine Mappe geladen.");

            // doSave is the SaveChanges flag. Nulling the field afterwards is what lets
            // CreateWorkbook or OpenWorkbook run again.
            _workbook.Close(doSave, Missing.Value, Missing.Value);
            ReleaseObject(_workbook);

            _workbook = null;
        }

        // Save the current workbook
        public void SaveWorkbook()
        {
            NullGuard(_workbook, "Keine Mappe geladen.");
            _workbook.Save();
        }

        // Save the current workbook to a new path
        public void SaveWorkbookAs(string newWorkbookPath, Excel.XlFileFormat fileFormat = Excel.XlFileFormat.xlOpenXMLWorkbook)
        {
            NullGuard(_workbook, "Keine Mappe geladen.");

            // Arguments in order: file name, format, two passwords left missing, no read-only
            // recommendation, no backup, and unchanged access mode. The default format is the Open
            // XML workbook, so a caller using another extension should pass a matching format.
            _workbook.SaveAs(newWorkbookPath, fileFormat, Missing.Value, Missing.Value,
                false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            _workbookPath = newWorkbookPath;
        }

        // Select and activate a worksheet by its name
        // sheetName - sheet by name
        public void SelectWorksheet(string sheetName)
        {
            NullGuard(_workbook, "Keine Mappe geladen.");
            try
            {
                // Worksheets contains only worksheets, so chart sheets are never matched.
                foreach (Excel.Worksheet worksheet in _workbook.Worksheets)
                {
                    // String equality is ordinal and case-sensitive, so "Tabelle1" does not match
                    // "tabelle1". The first match wins.
                    if (worksheet.Name == sheetName)
                    {
                        // Save the current worksheet
                        _worksheet = worksheet;
                        _worksheet.Activate();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any COM failure during enumeration or activation is wrapped with the sheet name,
                // and the original error is kept as the inner exception.
                throw new Exception("Das Blatt '" + sheetName + "' konnte nicht aktiviert werden.", e);
            }
            // Reached only when no sheet matched. _worksheet keeps its previous value.
            throw new Exception("Das Blatt '" + sheetName + "' wurde in der aktuellen Mappe nicht gefunden.");
        }


        // Use the runtime binder to find the sheet in worksheets
        // index - sheet by number. Notice, that numbering begins with 1.
        public void SelectWorksheet(int index)
        {
            NullGuard(_workbook, "Keine Mappe geladen.");

            try
            {
                // The dynamic indexer passes the index to the collection's default member. Unlike
                // the name overload, the sheet is only stored, not activated. An index of 0, or
                // one past the sheet count, fails and is wrapped below.
                _worksheet = ((dynamic)_workbook.Worksheets)[index];
            }
            catch(Exception e)
            {
                throw new Exception("Das Blatt mit dem Index '" + index + "' konnte nicht aktiviert werden.", e);
            }
        }

        // Create a new tabelle in front of the active tabelle
        // sheetName - initial name of new tabelle. If empty,
        // the name will be provided by excel engine
        public void CreateWorksheet(string sheetName)
        {
            NullGuard(_workbook, "Keine Mappe geladen.");

            // With every argument missing, Add inserts one sheet and returns it. It becomes the
            // current sheet even when no name is given.
            _worksheet = ((dynamic)(_workbook.Worksheets.Add(Missing.Value,
                Missing.Value, Missing.Value, Missing.Value)));
            if (String.IsNullOrWhiteSpace(sheetName))
            {
                return;
            }
            // The rename happens after the sheet exists. If Excel refuses the name, the exception
            // propagates and the new sheet stays in the workbook under its default name.
            _worksheet.Name = sheetName;
        }

        // Select a range by using indices.
        // zeile - start index of 'zeile'
        // spalte - start index of 'spalte'
        // anzZeilen - difference from zeile must be greater than 1
        // anzSpalten - difference from spalte must be greater than 1
        // For convenience, we save the selected range
        public void SelectRange(int zeile, int spalte, int anzZeilen, int anzSpalten)
        {
            NullGuard(_worksheet, "Kein Blatt aktiviert.");

            // Both corners are inclusive, so the range has anzZeilen + 1 rows and anzSpalten + 1
            // columns. Example: zeile 2, spalte 3, anzZeilen 4, anzSpalten 1 gives cells (2,3) to
            // (6,4), which is five rows by two columns.
            _range = (Excel.Range)((dynamic)_worksheet).Range(
                _worksheet.Cells[zeile, spalte],
                _worksheet.Cells[zeile + anzZeilen, spalte + anzSpalten]);
        }

        // Get matrix from range
        // zeile - start index of 'zeile'
        // spalte - start index of 'spalte'
        // anzZeilen - difference from zeile must be greater than 1
        // anzSpalten - difference from spalte must be greater than 1
        public object[,] GetRangeMatrix(int zeile, int spalte, int anzZeilen, int anzSpalten)
        {
            // Uses the same corner rule as SelectRange, so the matrix has anzZeilen + 1 rows and
            // anzSpalten + 1 columns. The range is local, and _range is left unchanged.
            var range = (Excel.Range)((dynamic)_worksheet).Range(
                 _worksheet.Cells[zeile, spalte],
                 _worksheet.Cells[zeile + anzZeilen, spalte + anzSpalten]);

            // For a multi-cell range Excel returns a 1-based array, so callers index from [1,1],
            // not [0,0].
            return range.Value;
        }


        /// <summary>
        /// Bestimme den ausgefüllten Bereich eines aktuellen Worksheets
        /// </summary>
        /// <param name="zeile">Startzeile des ausgefüllten Bereichs</param>
        /// <param name="spalte">Startspalte des ausgefüllten Bereichs</param>
        /// <param name="anzZeilen">Anzahl der Zeilen</param>
        /// <param name="anzSpalten">Anzahl der Spalten</param>

        public void GetUsedRange(out int zeile, out int spalte, out int anzZeilen, out int anzSpalten)
        {
            // UsedRange starts at the first used cell, not necessarily A1. Example: data in B3:D7
            // yields zeile 3, spalte 2, anzZeilen 5, anzSpalten 3.
            Excel.Range usedRange = ((dynamic)_worksheet).UsedRange;
            zeile = usedRange.Row;
            spalte = usedRange.Column;
            // These are counts, whereas GetRangeMatrix takes offsets. To read exactly the used
            // area, pass anzZeilen - 1 and anzSpalten - 1.
            anzZeilen = usedRange.Rows.Count;
            anzSpalten = usedRange.Columns.Count;
        }

        // Put matrix into range
        public void PutRangeMatrix(int zeile, int spalte, object[,] matrix)
        {
            NullGuard(_worksheet, "Kein Blatt aktiviert.");

            // Only the array's lengths are used: dimension 0 gives the rows and dimension 1 the
            // columns.
            int anzZeilen = matrix.GetLength(0);
            int anzSpalten = matrix.GetLength(1);
            // Subtracting 1 sizes the range exactly to the matrix, so a 3 by 2 matrix placed at
            // (1,1) fills A1:B3.
            _range = (Excel.Range)((dynamic)_worksheet).Range(
                _worksheet.Cells[zeile, spalte],
                _worksheet.Cells[zeile + anzZeilen - 1, spalte + anzSpalten - 1]);
            // A single property assignment writes all values at once instead of setting each cell
            // separately.
            _range.Value = matrix;
        }


        // Put the column names of a table to an range as matrix
        public void PutRangeDataTableHeader(int zeile, int spalte, DataTable dataTable)
        {
            int anzSpalten = dataTable.Columns.Count;
            object[,] matrix = new object[1, anzSpalten];

            for (int i = 0; i < anzSpalten; ++i)
            {
                matrix[0, i] = dataTable.Columns[i].ColumnName;
            }
            // The header fills only row zeile, so data written below it with PutRangeDataTable
            // belongs at zeile + 1.
            PutRangeMatrix(zeile, spalte, matrix);
        }

        // Put the content of a table to an range as matrix
        public void PutRangeDataTable(int zeile, int spalte, DataTable dataTable)
        {
            int anzZeilen = dataTable.Rows.Count;
            int anzSpalten = dataTable.Columns.Count;
            // Rows keep the table's current order, and values are copied as stored, with no
            // conversion to text.
            object[,] matrix = new object[anzZeilen, anzSpalten];

            int i = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                for (int j = 0; j < anzSpalten; ++j)
                {
                    matrix[i, j] = row.ItemArray[j];
                }
                ++i;
            }
            PutRangeMatrix(zeile, spalte, matrix);
        }

        // Returns the value of the cell identified by 'zeile', 'spalte'
        // zeile - zeile index
        // spalte - spalte index
        public object GetCellValue(int zeile, int spalte)
        {
            NullGuard(_worksheet, "Kein Blatt aktiviert.");

            // Value2 gives the cell's value as stored, so dates and currency come as plain
            // numbers.
            return ((Excel.Range)_worksheet.Cells[zeile, spalte]).Value2;
        }

        // Inserts a value into the cell identified by 'zeile', 'spalte'
        // zeile - zeile index
        // spalte - spalte index
        // value - the value to insert. Can be any simple Excel type. Complex types,
        // like DateTime, will be converted to the simple representation before inserting
        // runtime. will call the right 'SetValue'-method for the current type
        public void SetCellFormula(int zeile, int spalte, object value)
        {
            NullGuard(_worksheet, "Kein Blatt aktiviert.");
            // Assigning through the Cells indexer sets the cell's default value property. Excel
            // enters a string beginning with "=" as a formula.
            _worksheet.Cells[zeile, spalte] = value;
        }

        // Use the runtime binder to set the appropriate
        // font attribut. Attributs can be simple sringes
        // or string specifications
        // formatSpec - current valid formatSpec values are
        // 'G' - gray background
        // 'B' - bold
        // 'U' - underline
        // 'I' - italic
        // 'L' - alignment left
        // 'C' - alignment center
        // 'R' - alignment right
        // anzZeilen - height of range (optional)
        // anzSpalten - width of range (optional)
        // a 'formatSpec' consits of these specifiers, like "GRB"
        // This will set the font with 'B', 'R' and make the background gray 'G'
        public void SetCellFontAttributes(int zeile, int spalte, String formatSpec,
                                        int anzZeilen = 1, int anzSpalten = 1)
        {
            // A dynamic variable can hold either a single cell or a range, since both expose
            // Interior, Font and HorizontalAlignment.
            dynamic cell;
            // Only the exact 1 by 1 default takes the single-cell path. Any other size spans
            // anzZeilen rows and anzSpalten columns, so anzZeilen 2 and anzSpalten 1 cover rows
            // zeile to zeile + 1 in column spalte.
            if (anzZeilen == 1 && anzSpalten == 1)
            {
                cell = ((dynamic)_worksheet).Cells[zeile, spalte];
            }
            else
            {
                cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[zeile, spalte],
                    ((dynamic)_worksheet).Cells[zeile + anzZeilen - 1, spalte + anzSpalten - 1]);
            }
            // Each letter is tested separately with case-sensitive Contains. Order within the
            // string does not matter, lowercase letters have no effect, and a null formatSpec
            // throws here.
            if (formatSpec.Contains("G"))
            {
                cell.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
            }
            if (formatSpec.Contains("B"))
            {
                cell.Font.Bold = true;
            }
            if (formatSpec.Contains("U"))
            {
                cell.Font.Underline = true;
            }
            if (formatSpec.Contains("I"))
            {
                cell.Font.Italic = true;
            }

            // Alignment is applied in the order L, C, R, so when several are given the last one
            // wins: "LR" ends up right-aligned.
            if (formatSpec.Contains("L"))
            {
                cell.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            }
            if (formatSpec.Contains("C"))
            {
                cell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            }
            if (formatSpec.Contains("R"))
            {
                cell.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
            }
        }

        // Set a common value format (numbers, emtpy, dates, ..)
        // zeile - zeile index
        // spalte - spalte index
        // formatTemplate - template which defines the format pattern
        // anzZeilen - height of range (optional)
        // anzSpalten - width of range (optional)
        public void SetCellValueFormat(int zeile, int spalte, String formatTemplate,
                                        int anzZeilen = 1, int anzSpalten = 1)
        {
            dynamic cell;
            // Follows the same size rule as SetCellFontAttributes: 1 by 1 is one cell, and
            // anything else spans anzZeilen rows and anzSpalten columns.
            if (anzZeilen == 1 && anzSpalten == 1)
            {
                cell = ((dynamic)_worksheet).Cells[zeile, spalte];
            }
            else
            {
                cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[zeile, spalte],
                    ((dynamic)_worksheet).Cells[zeile + anzZeilen - 1, spalte + anzSpalten - 1]);
            }
            // The template is an Excel number format code such as "0.00", applied unchanged to
            // every targeted cell.
            cell.NumberFormat = formatTemplate;
        }

        // Set autofit attribut for 'all' columns
        public void SetAutofit()
        {
            // Sizes every column of the current sheet to its contents.
            _worksheet.Columns.AutoFit();
        }

        // InsertRows
        public void InsertRows(int zeile, int anzZeilen)
        {
            // The range runs from row zeile to zeile + anzZeilen inclusive, widened to whole rows,
            // so anzZeilen + 1 rows are inserted. Example: zeile 5, anzZeilen 2 inserts rows 5 to
            // 7 and moves the old row 5 to row 8.
            dynamic cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[zeile, 1],
                    ((dynamic)_worksheet).Cells[zeile + anzZeilen, 1]).EntireRow;
            cell.Insert(Excel.XlInsertShiftDirection.xlShiftDown, false);
        }

        // InsertColumns
        public void InsertColumns(int spalte, int anzSpalten)
        {
            // The same inclusive rule applies to columns: spalte 2, anzSpalten 1 inserts two
            // columns at B and C and pushes the old B to D.
            dynamic cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[1, spalte],
                    ((dynamic)_worksheet).Cells[1, spalte + anzSpalten]).EntireColumn;
            cell.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, false);
        }

        // Remove rows
        public void RemoveRows(int zeile, int anzZeilen)
        {
            // Deletes rows zeile through zeile + anzZeilen and shifts the rows below upward.
            // Example: zeile 5, anzZeilen 0 removes only row 5.
            dynamic cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[zeile, 1],
                    ((dynamic)_worksheet).Cells[zeile + anzZeilen, 1]).EntireRow;
            cell.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
        }

        // Remove columns
        public void RemoveColumns(int spalte, int anzSpalten)
        {
            // Deletes anzSpalten + 1 whole columns starting at spalte and shifts the remaining
            // columns left.
            dynamic cell = ((dynamic)_worksheet).Range(
                    ((dynamic)_worksheet).Cells[1, spalte],
                    ((dynamic)_worksheet).Cells[1, spalte + anzSpalten]).EntireColumn;
            cell.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);
        }

    #endregion
        #region static Methoden

        // Holen sheetnames aus workbook
        public static IEnumerable<string> GetSheetNames(string workbookPath)
        {
            // Because this is an iterator, the read-only connection and the schema query run only
            // once the caller starts enumerating.
            var connection = GetOleConnection(workbookPath);
            // The fourth restriction filters on table type, so only entries of type TABLE are
            // returned.
            DataTable sheets = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                new object[] { null, null, null, "TABLE" });
            connection.Close();

            foreach (DataRow row in sheets.Rows)
            {
                // A missing name ends up as an empty string, so the trimming below never works on
                // null.
                string value = row["Table_Name"]?.ToString()??"";
                // The driver reports sheets with a trailing $ and quotes names that contain
                // spaces. The quotes are removed first because the $ sits inside them, so "'My
                // Sheet$'" becomes "My Sheet".
                if( value.StartsWith("'"))
                {
                    value = value.Substring(1);
                }
                if (value.EndsWith("'"))
                {
                    value = value.Substring(0, value.Length - 1);
                }
                if (value.EndsWith("$"))
                {
                    value = value.Substring(0, value.Length - 1);
                }
                yield return value;
            }
        }

        // Returns an Oledb connection for a given file.
        public static OleDbConnection GetOleConnection(string workbookPath, bool write=false)
        {
            // Write mode sets IMEX=0 and READONLY=false; read mode sets IMEX=1 and READONLY=true.
            // Both are placed inside Extended Properties.
            var imexCommand = (write)? "IMEX=0;READONLY=false;": "IMEX=1;READONLY=true;";

            OleDbConnection conn = new OleDbConnection();

            // HDR=No makes the driver treat the first row as data rather than as column names.
            string excelConnString1 = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                "Data Source=" + workbookPath + ";" +
                "Extended Properties=\"Excel 8.0;HDR=No;" + imexCommand + "\"";
            string excelConnString2 = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                "Data Source=" + workbookPath + ";" +
                "Extended Properties=\"Excel 12.0;HDR=No;" + imexCommand + "\"";

            // Versuch, 12er zu holen
            try
            {
                // The ACE 12.0 provider is tried first. If it is absent or cannot open the file,
                // the exception is discarded and Jet 4.0 with the Excel 8.0 format is tried next.
                conn.ConnectionString = excelConnString2;
                conn.Open();
                return conn;
            }
            catch { }
            // Versuch, 8er zu holen
            try
            {
                // The same connection object is reused with a new string, because a failed Open
                // leaves it closed.
                conn.ConnectionString = excelConnString1;
                conn.Open();
                return conn;
            }
            catch { }

            // Reached only when both providers have failed. Neither underlying exception is
            // attached.
            throw new Exception("OleDb-Verbindung zur Excel-Mappe'" + workbookPath + "' ist fehlgeschlagen.");
        }

        // Read complete data sets from work book
        // workbookPath - path os workbook
        // sheetNames - enumerable of sheet names
        public static DataSet GetSheetsDataSet(string workbookPath, IEnumerable<string> sheetNames)
        {
            // select all data by query
            DataSet excelDataSet = new DataSet();

            // One connection serves every sheet and is disposed after the last fill, so the
            // returned DataSet no longer depends on the file.
            using (OleDbConnection myConnection = GetOleConnection(workbookPath))
            {
                // Adding $ inside the brackets addresses the whole sheet as a table. This matches
                // the names from GetSheetNames, which have the $ removed.
                foreach (var sheetName in sheetNames)
                {
                    // Sheet names cannot contain ']', so it is stripped to keep the identifier closed
                    new OleDbDataAdapter("select * from [" + sheetName?.Replace("]", "") + "$]", myConnection).Fill(excelDataSet, sheetName);
                }
            }
            return excelDataSet;
        }

        // Read data sets from single 'tabelle'
        public static DataTable GetDataTable(string workbookPath, string sheetName)
        {
            DataSet dataSet = GetSheetsDataSet(workbookPath, new string[] { sheetName });
            // If nothing was filled, the empty result becomes an error naming both the sheet and
            // the workbook.
            if (dataSet.Tables.Count == 0)
            {
                throw new Exception("Blatt '" + sheetName +
                    "' in Mappe '" + workbookPath + "' konnte nicht ausgelesen werden.");
            }
            return dataSet.Tables[0];
        }


    #endregion
        #region Null guard + IDisposable-Interface + freigeben von Excel-Referenzen
        // Null Guard
        // Throws if the object is null
        private void NullGuard(object o, string msg)
        {
            // The single-string ArgumentNullException constructor takes msg as the parameter name,
            // and that text still appears in the exception message.
            if (o is null)
                throw new ArgumentNullException(msg);
        }

        // To be used in 'using'-clauses
        public void Dispose()
        {
            // GC.SuppressFinalize tells the runtime not to run a finalizer for this instance after
            // the explicit release.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Internal, optional dispose
        protected virtual void Dispose(bool bDispose)
        {
            // With false nothing is touched, because the COM fields are released only on the
            // explicit path.
            if( bDispose)
            {
                if (_excelApp is null)
                    return;

                if (_worksheet is object)
                    ReleaseObject(_worksheet);
                if (_workbook is object)
                {
                    // Closes without saving, so any unsaved changes are lost. Call SaveWorkbook
                    // first to keep them.
                    CloseWorkbook(false);
                    ReleaseObject(_workbook);
                }
                // The application is told to quit and released last, after the sheet and workbook
                // references that belong to it.
                _excelApp.Quit();
                ReleaseObject(_excelApp);
            }
        }

        // To be called when an excel object must be released properlty

        /// <summary>
        /// Make own C# referenced objekts available for garbage collection.
        /// </summary>
        /// <param name="obj"></param>
        public void ReleaseObject(object obj)
        {
            try
            {
                // Decrements the runtime callable wrapper's reference count. Any exception, such
                // as the one thrown for a null or non-COM argument, is swallowed.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            }
            catch { }
            finally
            {
                // A full garbage collection runs on every call, even when the release failed.
                System.GC.Collect();
            }
        }
        #endregion
    }
}
