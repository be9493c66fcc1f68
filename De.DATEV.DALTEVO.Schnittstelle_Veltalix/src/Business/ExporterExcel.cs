/*
 * Writes the prepared export rows into a copy of the Excel order template, then empties the local
 * work tables. The template is opened and immediately saved under the target path, so later writes
 * and saves go to the copy. The data is placed on the worksheet 'Personalisierungsvorlage'
 * starting at row 5, column 1, and the amount column gets a number format.
 */
using static Common;
using De.Torderel.DALTEVO.Framework.Utils;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using Microsoft.Office.Interop.Excel;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business
{
    public class ExporterExcel
    {
        /// <summary>Generates an export Excel file based on a template</summary>
        /// <param name="outpath">File to export.</param>
        public void GenerateExportExcelFile(string outpath)
        {
            var appDataContext = new AppDataContext();

            var excelDataTable = appDataContext.GetExportData();

            using (var eExDriver = new ExcelDriver())
            {
                var pathConfigDir = AppDtvConfig.KonfigDir;

                // open Excel template
                eExDriver.OpenWorkbook(pathConfigDir + @"\Excel\VeltalixVorlage.xlsx");

                // save file as export name
                eExDriver.SaveWorkbookAs(outpath, XlFileFormat.xlOpenXMLWorkbook);

                // select worksheet
                eExDriver.SelectWorksheet("Personalisierungsvorlage");

                var rowstart = 5;
                var colstart = 1;

                // Fill Excel
                eExDriver.PutRangeDataTable(rowstart, colstart, excelDataTable);

                eExDriver.GetUsedRange(out var rStart, out var cStart, out var rEnd, out var cEnd);

                // set default number-column ('Aufladebetrag') format to two decimal numbers; 
                eExDriver.SetCellValueFormat(rowstart, 8, "#,##0.00", rEnd - 1, 1);

                // save changes
                eExDriver.SaveWorkbook();
                eExDriver.CloseWorkbook(false);
            }

            // The truncation runs only after the workbook has been saved and closed, so if any
            // Excel step throws, the work tables keep their data. After a successful run, a second
            // export finds no data until a new import fills the tables again.
            appDataContext.TruncateExportDataTable();
            appDataContext.TruncateBuBeDataTable();
            appDataContext.TruncateLugDataTable();
        }
    }
}
