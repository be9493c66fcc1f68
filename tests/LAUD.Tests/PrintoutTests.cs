/*
 * Parses payslip printouts into three tables, header rows, wage-type rows and deduction rows, by
 * way of the static BNSchema. The file source sets the expected output, and the StreamReader and
 * MemoryStream sources must produce the same header rows from a CRLF copy. The last test writes a
 * small schema, initialises BNSchema with an English culture and evaluates its value maps line by
 * line. Tests that touch BNSchema share one collection so they never run at the same time.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using De.Torderel.DALTEVO.Framework.LAUD;
using Xunit;

namespace LAUD.Tests
{
    // BNSchema is static: every test that runs ExtractBN belongs to this collection, so they do not run at the same time.
    // Printout layout: see the comment in 006_…/Konfig/DB_SchemaProbe_87Zeilen.xml; sample Data/Probeabrechnung.txt.
    [Collection("BNSchema")]
    public class PrintoutTests
    {
        /// <summary>
        /// Both paths point into the build output, so the Konfig folder and the sample file must be
        /// copied there.
        /// </summary>
        private static readonly string Konfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Konfig");
        private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Probeabrechnung.txt");

        private static string Rows(DataTable dt) =>
            string.Join("\n", dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));

        [Fact]
        public void FileGivesHeaderWageTypeAndDeductionRowsPerPayslip()
        {
            // Parsing runs under de-DE; Rows prints invariantly whatever the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            DataSet ds = new DataSourceFile(Konfig).ExtractBN(Sample, Encoding.UTF8);

            // second payslip: header from its first page, payout from its continuation page, gross added up over both
            Assert.Equal("12345|678|00001|01.24|Erika Mustermann|04/01/2019 00:00:00|2050.00|3250.00|3250.00|-200.00\n" +
                         "12345|678|00002|01.24|Max Mustermann|08/15/2021 00:00:00|2695.51|4400|4400.00|-49.00", Rows(ds.Tables[0]));
            Assert.Equal("12345|678|00001|01.24|A||1000|Gehalt|3000.00\n" +
                         "12345|678|00001|01.24|A||2000|Fahrtkostenzuschuss|250.00\n" +
                         "12345|678|00002|01.24|A||1000|Gehalt|3600.00\n" +
                         "12345|678|00002|01.24|A||1200|Ueberstundenverguetung|300.00\n" +
                         "12345|678|00002|01.24|A||3100|Urlaubsgeld|500.00", Rows(ds.Tables[1]));
            Assert.Equal("12345|678|00001|01.24|A||9000|Vorschuss|-200.00\n" +
                         "12345|678|00002|01.24|A||9100|Jobticket Eigenanteil|-49.00", Rows(ds.Tables[2]));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StreamSourcesReadCrlfPrintoutsLikeTheFile(bool memoryStream)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            string expected = Rows(new DataSourceFile(Konfig).ExtractBN(Sample, Encoding.UTF8).Tables[0]);
            // Turning every "\n" into "\r\n" checks that the stream sources treat CRLF line ends
            // the same way the file source treats the original.
            byte[] crlf = Encoding.UTF8.GetBytes(File.ReadAllText(Sample).Replace("\n", "\r\n"));

            DataSet ds = memoryStream
                ? new DataSourceMemStream(Konfig).ExtractBN(new MemoryStream(crlf))
                : new DataSourceStreamReader(Konfig).ExtractBN(new StreamReader(new MemoryStream(crlf)));

            Assert.Equal(expected, Rows(ds.Tables[0]));
        }

        [Fact]
        public void RepeatedLinesReadTheirOwnLineAtEnglishPositions()
        {
            string schema = Path.GetTempFileName();
            try
            {
                File.WriteAllText(schema, "<schema><section base='la' type='multiple_lines' line-begin='2' line-end='4'>" +
                                          "<condition name='c' rcl='2:1:4' rcl_en='2:1:4' comp='isNum' val=''/>" +
                                          "<value-map type='nb-kennz' name='nb' rcl='2:1:12' rcl_en='2:1:12' cond='c'/></section></schema>");
                // Init replaces the static schema, so it must run before LAValueMaps and
                // LAConditions are read.
                BNSchema.Init(schema, new CultureInfo("en"));
                string[] lines = { "@A@", "1000 x a1", "2000 y b2", "Text z c3" };
                // Each repeated line is read on its own. The two lines starting with numbers give
                // "1" and "2", and "Text z c3" fails condition c and gives null.
                Assert.Equal(new[] { "1", "2", null }, BNSchema.LAValueMaps.Select(vm => vm.Value(lines, BNSchema.LAConditions)));
            }
            finally
            {
                // The temporary schema file is deleted in finally, even when an assertion fails.
                File.Delete(schema);
            }
        }
    }
}
