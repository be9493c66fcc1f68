/*
 * README example for the 003 Excel library: creates a workbook, writes a table with header and a sum formula, formats
 * it, reads the used range back, saves it, and reads the file into a DataTable through GetFileData.
 * Usage: XlsExample.exe [output folder]
 */
using System;
using System.Data;
using System.IO;
using De.Torderel.DALTEVO.Framework.XLS;

class Program
{
    static void Main(string[] args)
    {
        string dir = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
        var table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Betrag", typeof(decimal));
        table.Rows.Add("Meyer", 1234.5m);
        table.Rows.Add("Schulz", 99.25m);

        File.Delete(Path.Combine(dir, "Beispiel.xlsx"));   // CreateWorkbook creates no file that exists already
        var excel = new ExcelClass();
        var wb = excel.CreateWorkbook(dir, "Beispiel.xlsx");
        var ws = excel.CreateWorksheet(wb, "Daten");
        excel.InsertDataWithColumnHeader(ws, table, 1, "A");
        excel.InsertFormulaSum(ws, 2, 3, "B", "B", 4, "B", false);
        excel.FormatDecimal(ws, 2, 4, "B", "B");
        excel.SetFont(ws, 1, 1, "A", "B", "Arial", 11, true, false, System.Drawing.Color.Black);

        string[,] used = excel.GetUsedRangeData(ws);
        for (int r = 0; r < used.GetLength(0); r++)
        {
            Console.WriteLine(string.Join(" | ", used[r, 0], used[r, 1]));
        }
        excel.SaveWorkbook(wb);
        excel.CloseWorkbook(wb, false);
        excel.CloseExcel();
        excel.Dispose();

        DataTable read = excel.GetFileData(Path.Combine(dir, "Beispiel.xlsx"), true).Tables["Daten$"];
        foreach (DataRow row in read.Rows)
        {
            Console.WriteLine(row["Name"] + ": " + row["Betrag"]);
        }
    }
}
