/*
 * Reads payroll printouts from a LODAS database that is created fresh in a temporary folder. The
 * test runs once as is and once after dropping the u_lod_aus_probeauswertungen table, and expects
 * the same newest printout per employee either way. It belongs to the "BNSchema" collection so
 * that it does not run at the same time as the other ExtractBN tests.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using De.Torderel.DALTEVO.Framework.LAUD;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace LAUD.Tests
{
    // The stand-in LODAS database (stubs/SqlServer/LODAS.sql) is created in a fresh folder; pair 4711/101 has printouts for 02/2024.
    [Collection("BNSchema")]
    public class DataSourceLodasTests
    {
        /// <summary>
        /// Values are joined with "|" and rows with "\n", using the invariant culture. Dates
        /// therefore print as MM/dd/yyyy HH:mm:ss (04/01/2019 is 1 April), and DBNull prints as an
        /// empty string, which explains the empty last field.
        /// </summary>
        private static string Rows(DataTable dt) =>
            string.Join("\n", dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DatabaseGivesTheNewestPrintoutOfEachEmployee(bool onlyOlderPrintoutTable)
        {
            // Parsing runs under German formats, while Rows always prints in the invariant format;
            // the culture stays set on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            string dir = Path.Combine(Path.GetTempPath(), "lodas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The database file is created in the fresh folder; msg is not checked.
                var dbLodas = new DBFunctions(Path.Combine(dir, "LODAS.MDF"), out string msg);
                if (onlyOlderPrintoutTable)
                    Assert.True(dbLodas.ExecuteStmt("DROP TABLE [TORDEREL].[u_lod_aus_probeauswertungen]").OpSucceeded);

                // The client is passed as "0101" but comes back as 101, and the first of February
                // 2024 shows as "02.24".
                DataSet ds = new DataSourceLodas(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Konfig")).ExtractBN("4711", "0101", new DateTime(2024, 2, 1), dbLodas);

                // employee 1 also has an older printout (gross 2200.00); employee 2 a negative amount
                Assert.Equal("4711|101|00001|02.24|Anna Schmidt|04/01/2019 00:00:00|1594.94|2345.50|2345.50|\n" +
                             "4711|101|00002|02.24|Peter Müller|01/15/2020 00:00:00|1684.00|2550.00|2550.00|-50.00\n" +
                             "4711|101|00003|02.24|Maximilian Hohenzollern-Sigmar|03/01/2021 00:00:00|1904.00|2800.00|2800.00|\n" +
                             "4711|101|00004|02.24|Lena Vogel|07/01/2022 00:00:00|2074.00|3050.00|3050.00|", Rows(ds.Tables[0]));
                // Only the row count of the second table is checked here.
                Assert.Equal(9, ds.Tables[1].Rows.Count);
            }
            finally
            {
                // The folder is deleted in finally, so it goes even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
