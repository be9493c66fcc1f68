/*
 * Stand-in for the System.Data.OleDb spreadsheet providers (Microsoft.Jet.OLEDB.4.0 with "Excel 8.0",
 * Microsoft.ACE.OLEDB.12.0 with "Excel 12.0"), which Mono does not have: it reads .xlsx files through ClosedXML.
 * Offers what ExcelClass (003) and ExcelDriver (005) call: the connection with its connection string, the sheet list
 * (GetOleDbSchemaTable(OleDbSchemaGuid.Tables, ...)) and "SELECT * FROM [Sheet$]" filled into a DataSet.
 * As with the real providers: Jet's "Excel 8.0" reads only the old .xls format (so an .xlsx file is refused and callers
 * fall back to ACE); HDR=Yes takes column names from the first row (else F1, F2, ...); a column whose cells are all
 * numbers, dates or truth values gets that type, any other column is text; sheets are listed by name, "Sheet1$", quoted
 * when the name holds other characters than letters, digits and "_".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b522d1-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        internal XLWorkbook Workbook;
        internal bool Header;

        public string ConnectionString { get; set; }

        public void Open()
        {
            var builder = new Common.DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string provider = builder.TryGetValue("Provider", out object p) ? (string)p : "";
            string file = builder.TryGetValue("Data Source", out object d) ? (string)d : "";
            string properties = builder.TryGetValue("Extended Properties", out object e) ? (string)e : "";
            if (!provider.Equals("Microsoft.Jet.OLEDB.4.0", StringComparison.OrdinalIgnoreCase)
                && !provider.Equals("Microsoft.ACE.OLEDB.12.0", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The '" + provider + "' provider is not registered on the local machine.");
            }
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            }
            if (!Regex.IsMatch(properties, @"(^|;)\s*Excel 12\.0", RegexOptions.IgnoreCase))
            {
                throw new InvalidOperationException("External table is not in the expected format.");
            }
            Header = !Regex.IsMatch(properties, @"(^|;)\s*HDR\s*=\s*No", RegexOptions.IgnoreCase);
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Workbook = new XLWorkbook(stream);
            }
        }

        public void Close()
        {
            Workbook?.Dispose();
            Workbook = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>The sheets as tables (TABLE_NAME "Sheet1$"), sorted by name; restrictions are not applied.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (Workbook == null || schema != OleDbSchemaGuid.Tables)
            {
                throw new InvalidOperationException("The connection is not open or the schema is not offered.");
            }
            var table = new DataTable("Tables");
            foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
            {
                table.Columns.Add(column);
            }
            foreach (string name in Workbook.Worksheets.Select(ws => ws.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                table.Rows.Add(null, null, Regex.IsMatch(name, @"^\w+$") ? name + "$" : "'" + name.Replace("'", "''") + "$'", "TABLE");
            }
            return table;
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string _select;
        private readonly OleDbConnection _connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            _select = selectCommandText;
            _connection = selectConnection;
        }

        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet, "Table");
        }

        /// <summary>Reads the sheet named in "SELECT * FROM [Sheet$]" (its used range) into the table srcTable, which is
        /// created or extended; returns the number of rows added.</summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            Match m = Regex.Match(_select ?? "", @"^\s*select\s+\*\s+from\s+\[(.+)\$\]\s*$", RegexOptions.IgnoreCase);
            IXLWorksheet sheet = null;
            if (_connection.Workbook == null || !m.Success || !_connection.Workbook.TryGetWorksheet(m.Groups[1].Value, out sheet))
            {
                throw new InvalidOperationException("The database engine could not find the object '" + (m.Success ? m.Groups[1].Value + "$" : _select) + "'.");
            }
            IXLRange used = sheet.RangeUsed(XLCellsUsedOptions.Contents);
            int rows = used?.RowCount() ?? 0, columns = used?.ColumnCount() ?? 0;
            int first = _connection.Header ? 2 : 1;
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            var targets = new DataColumn[columns];
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int c = 1; c <= columns; c++)
            {
                string header = _connection.Header ? used.Cell(1, c).GetFormattedString() : "";
                string name = header.Length == 0 ? "F" + c : header;
                for (int n = 1; !names.Add(name); n++)
                {
                    name = (header.Length == 0 ? "F" + c : header) + n;
                }
                var values = Enumerable.Range(first, Math.Max(0, rows - first + 1)).Select(r => used.Cell(r, c).Value).Where(v => !v.IsBlank).ToList();
                Type type = values.Count > 0 && values.All(v => v.IsNumber) ? typeof(double)
                    : values.Count > 0 && values.All(v => v.IsDateTime) ? typeof(DateTime)
                    : values.Count > 0 && values.All(v => v.IsBoolean) ? typeof(bool) : typeof(string);
                targets[c - 1] = table.Columns.Contains(name) ? table.Columns[name] : table.Columns.Add(name, type);
            }
            for (int r = first; r <= rows; r++)
            {
                DataRow row = table.NewRow();
                for (int c = 1; c <= columns; c++)
                {
                    XLCellValue value = used.Cell(r, c).Value;
                    Type type = targets[c - 1].DataType;
                    row[targets[c - 1]] = value.IsBlank ? DBNull.Value
                        : type == typeof(double) && value.IsNumber ? value.GetNumber()
                        : type == typeof(DateTime) && value.IsDateTime ? value.GetDateTime()
                        : type == typeof(bool) && value.IsBoolean ? value.GetBoolean()
                        : (object)(value.IsNumber ? value.GetNumber().ToString(CultureInfo.CurrentCulture) : value.ToString());
                }
                table.Rows.Add(row);
            }
            return Math.Max(0, rows - first + 1);
        }
    }
}
