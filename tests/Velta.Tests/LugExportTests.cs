using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Db;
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

        /// <summary>
        /// A month without bookings (recalculations included, so the employees come without amounts) gives a file with
        /// the template's header rows only and a protocol that says there is nothing negative.
        /// </summary>
        [Fact]
        public void MonthWithoutBookingsGivesAnEmptyExport()
        {
            ChooseWageTypes(4711, 201);
            string path = Export(4711, 201, 2023, 2, true, out bool _, out bool _);

            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                IXLWorksheet sheet = workbook.Worksheet("Personalisierungsvorlage");
                Assert.Equal(4, sheet.LastRowUsed().RowNumber());
                Assert.Equal("ID|Anrede", Shown(sheet, 4).Substring(0, 9));
            }
            Assert.StartsWith("Es wurden keine Datensätze gefunden", Protocol(path));
        }

        /// <summary>An imported LuG row (the columns of u_daltevo_DatenLuG in their order).</summary>
        private static object[] Booking(int nr, string geschlecht, string vorname, string familienname, decimal betrag, int lohnart)
        {
            return new object[] { nr, vorname, familienname, (object)geschlecht ?? DBNull.Value, "Firma", "Privatweg 1", "Werkstr. 2",
                                  "Dresden", "Leipzig", "1067", "4109", "DEU", "", betrag, lohnart };
        }

        /// <summary>Generates the export rows of pair 9/9 (wage types 1000 and 4200 chosen) from these imported rows.</summary>
        private static DataTable Generate(bool sammelLieferung, out bool anredeMissing, out bool tooLong, params object[][] bookings)
        {
            AppDataContext context = new AppDataContext();
            context.TruncateExportDataTable();
            AppDataSet.LugDataDataTable imported = new AppDataSet.LugDataDataTable();
            foreach (object[] booking in bookings)
            {
                imported.Rows.Add(booking);
            }
            context.BulkCopyLugDataTable(imported);
            ChooseWageTypes(9, 9);
            new GeneratorExportData().GenerateExportDataFromLuG(sammelLieferung, 9, 9, out anredeMissing, out tooLong);
            return context.GetExportData();
        }

        /// <summary>
        /// The amount sums an employee's positive amounts of the chosen wage types only; an employee with none gets no row.
        /// </summary>
        [Fact]
        public void AmountSumsTheChosenWageTypes()
        {
            DataTable rows = Generate(false, out bool _, out bool _,
                Booking(1, "w", "Anna", "Berg", 100.50m, 1000), Booking(1, "w", "Anna", "Berg", 200m, 1000), Booking(1, "w", "Anna", "Berg", 50m, 1100),
                Booking(1, "w", "Anna", "Berg", 44m, 4200), Booking(1, "w", "Anna", "Berg", -10m, 4200), Booking(2, "m", "Ben", "Alt", 70m, 1100));

            Assert.Equal("1 344.50", String.Join(" ", rows.AsEnumerable().Select(row => row["ID"] + " " + row["Aufladebetrag"])));
        }

        /// <summary>
        /// Gender m/w gives Herr/Frau, none an empty salutation and the warning; the name line has at most 20 characters:
        /// "first last", else "F. last", else the surname alone, else it stays empty with the warning.
        /// </summary>
        [Theory]
        [InlineData("m", "Friedrich", "Hohenstein", "Herr", "Friedrich Hohenstein", false, false)]
        [InlineData("w", "Friederike", "Hohenstein", "Frau", "F. Hohenstein", false, false)]
        [InlineData("m", "Hans", "Müller-Lüdenscheidt", "Herr", "Müller-Lüdenscheidt", false, false)]
        [InlineData(null, "Anna", "Graf von Stauffenberg", "", "", true, true)]
        [InlineData("w", "Eva", "Gräfin v. Stauffenberg", "Frau", "", false, true)]
        public void SalutationAndNameLine(string geschlecht, string vorname, string familienname, string anrede, string zeile1, bool anredeMissing, bool tooLong)
        {
            DataTable rows = Generate(false, out bool missing, out bool longName, Booking(7, geschlecht, vorname, familienname, 10m, 1000));

            Assert.Equal(anrede + "|" + zeile1, rows.Rows[0]["Anrede"] + "|" + rows.Rows[0]["AufdruckZeile1"]);
            Assert.Equal(anredeMissing, missing);
            Assert.Equal(tooLong, longName);
        }

        /// <summary>A collective delivery goes to the company's address, otherwise to the employee's; postcodes get five digits.</summary>
        [Theory]
        [InlineData(true, "Firma|Werkstr. 2|04109|Leipzig")]
        [InlineData(false, "Privatweg 1||01067|Dresden")]
        public void DeliveryAddress(bool sammelLieferung, string address)
        {
            DataRow row = Generate(sammelLieferung, out bool _, out bool _, Booking(7, "m", "Ben", "Alt", 10m, 1000)).Rows[0];

            Assert.Equal(address, String.Join("|", row["Adresszeile1"], row["Adresszeile2"], row["PLZ"], row["Ort"]));
        }

        /// <summary>
        /// The Excel driver that writes the export file: a format covers the given height and width (one row by three
        /// columns, two rows by one column), gray is set as a colour; a cell's value reads back, each sheet into its own table.
        /// </summary>
        [Fact]
        public void ExcelDriverFormatsAndReads()
        {
            string path = Path.Combine(Path.GetTempPath(), "velta-driver-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (ExcelDriver driver = new ExcelDriver())
            {
                driver.CreateWorkbook(path);
                driver.CreateWorksheet("Zwei");
                driver.SetCellFontAttributes(2, 2, "GB", 1, 3);
                driver.SetCellValueFormat(4, 2, "0.00", 2, 1);
                driver.SetCellFormula(1, 1, "Wert");
                Assert.Equal("Wert", driver.GetCellValue(1, 1));
                driver.SaveWorkbook();
            }

            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                IEnumerable<IXLCell> cells = workbook.Worksheet("Zwei").Range("A1:F7").Cells();
                Assert.Equal("B2 C2 D2", String.Join(" ", cells.Where(c => c.Style.Font.Bold && c.Style.Fill.BackgroundColor == XLColor.LightGray).Select(c => c.Address)));
                Assert.Equal("B4 B5", String.Join(" ", cells.Where(c => c.Style.NumberFormat.Format == "0.00").Select(c => c.Address)));
            }
            Assert.Equal("Sheet1 Zwei", String.Join(" ", ExcelDriver.GetSheetsDataSet(path, ExcelDriver.GetSheetNames(path)).Tables.Cast<DataTable>().Select(t => t.TableName)));
        }

        /// <summary>Emptying the LuG work table, as the import does before its bulk copy, reports success.</summary>
        [Fact]
        public void EmptyingTheWorkTableReportsSuccess()
        {
            Assert.True(SqlUtilities.TruncateTable(Common.AppWorkDb.Connection.Connection, "[DATEV].[u_daltevo_DatenLuG]"));
        }

        /// <summary>A query without parameters fills a table inside the connection's pending transaction.</summary>
        [Fact]
        public void FillInsideAPendingTransaction()
        {
            var connection = Common.AppWorkDb.Connection.Connection;
            using (var transaction = connection.BeginTransaction())
            {
                DataTable table = new DataTable();
                SqlUtilities.FillDataTable(connection, table, "SELECT Lohnart FROM [DATEV].[u_daltevo_GewaehlteLohnartenLuG]", null, true, transaction);
                Assert.Equal("Lohnart", table.Columns[0].ColumnName);
            }
        }
    }
}
