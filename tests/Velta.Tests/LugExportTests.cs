using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using Xunit;

namespace Velta.Tests
{
    [Collection("Program")]
    public class LugExportTests
    {
        /// <summary>Chooses the wage types 1000 (Gehalt) and 4200 (Sachbezug Gutschein) for a pair.</summary>
        private static void ChooseWageTypes(int bnr, int mnr)
        {
            new AppDataContext().WriteLohnartToGewaehlteLohnartenLuG(new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(1000, "Gehalt"), new KeyValuePair<int, string>(4200, "Sachbezug Gutschein")
            }, bnr, mnr);
        }

        /// <summary>What the export button runs for LuG (key 1): empty the export table, import, generate, protocol, Excel file.</summary>
        private static string Export(int bnr, int mnr, int year, int month, bool nachBer, out bool anredeMissing, out bool tooLong)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velta-lug-" + Guid.NewGuid().ToString("N"))).FullName;
            string path = Path.Combine(folder, String.Format("Veltalix_LUG_{0}_{1}_{2}_{3:00}.xlsx", bnr, mnr, year, month));
            new AppDataContext().TruncateExportDataTable();
            new ImporterLug().ImportDataFromLugToLocal(bnr, mnr, month, year, nachBer);
            GeneratorExportData generator = new GeneratorExportData();
            generator.GenerateExportDataFromLuG(false, bnr, mnr, out anredeMissing, out tooLong);
            generator.GenerateNegOrNullProtocol(false, path, bnr, mnr);
            new ExporterExcel().GenerateExportExcelFile(path);
            return path;
        }

        /// <summary>Columns A..P of a sheet row as Excel shows them.</summary>
        private static string Shown(IXLWorksheet sheet, int row)
        {
            return String.Join("|", Enumerable.Range(1, 16).Select(column => sheet.Cell(row, column).GetFormattedString()));
        }

        private static string Protocol(string path)
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(path), "Protokoll_" + Path.GetFileNameWithoutExtension(path) + ".csv"), Encoding.GetEncoding("iso-8859-1"));
        }

        /// <summary>
        /// LuG 4711/201, February 2024: one row per employed person from row 5 with the sum of the chosen wage types
        /// (Julia Berg's 60.00 of wage type 2000 and Stefan Wolf's -44.00 stay out) shown with two decimals; the
        /// protocol (ISO-8859-1) lists the negative amount; both warnings are raised; the work tables are empty.
        /// </summary>
        [Fact]
        public void ExportOfAMonth()
        {
            ChooseWageTypes(4711, 201);
            string path = Export(4711, 201, 2024, 2, false, out bool anredeMissing, out bool tooLong);

            Assert.True(anredeMissing);
            Assert.True(tooLong);
            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                IXLWorksheet sheet = workbook.Worksheet("Personalisierungsvorlage");
                Assert.Equal("1|Frau|Julia|Berg|Julia Berg|||2,244.00|Karolinenstr. 12|||90402|Nürnberg|DEU||", Shown(sheet, 5));
                Assert.Equal("2|Herr|Stefan|Wolf|Stefan Wolf|||2,544.00|Fürther Str. 100a|||90429|Nürnberg|DEU||", Shown(sheet, 6));
                Assert.Equal("3||Sam|Lehmann|Sam Lehmann|||2,844.00|Hallplatz|||90402|Nürnberg|DEU||", Shown(sheet, 7));
                Assert.Equal("4|Frau|Johanna|Graf von Stauffenberg-Lautlingen||||3,144.00|Burgstr. 1|||90513|Zirndorf|DEU||", Shown(sheet, 8));
                Assert.True(sheet.Row(9).IsEmpty());
            }
            Assert.Equal("Folgende Datensätze enthalten negative bzw. keine Beträge: \r\n\r\n" +
                         "Mitarbeiternummer;Vorname;Familienname;Geschlecht;Unternehmensname;StrassePrivat;StrasseUnternehmen;OrtPrivat;OrtUnternehmen;PlzPrivat;PlzUnternehmen;Land;EMail;Betrag;Lohnart\r\n" +
                         "2;Stefan;Wolf;m;Autohaus Berg;Fürther Str. 100a;Industriestr. 40;Nürnberg;Nürnberg;90429;90441;DEU;;-44.00;4200\r\n",
                         Protocol(path).Replace(Environment.NewLine, "\r\n"));
            AppDataContext context = new AppDataContext();
            Assert.Empty(context.GetLocalLugData().Rows);
            Assert.Empty(context.GetExportData().Rows);
        }
    }
}
