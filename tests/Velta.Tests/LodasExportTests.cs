using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Datev.CC.Interfaces;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Db;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz;
using Xunit;

namespace Velta.Tests
{
    [Collection("Program")]
    public class LodasExportTests
    {
        /// <summary>
        /// The LODAS request as MainForm starts it (one client, month marker 12024, recalculations
        /// asked for): the computing-centre stand-in answers from the sample bookings of 4711/101,
        /// the receiver program stores the answer, and the importer's wait ends with the answer in
        /// u_daltevo_DatenLodas and "Query Complete", with or without a progress callback.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RequestedMonthArrivesInTheLodasTable(bool withProgress)
        {
            ComputingCentre.StepDelay = 200;
            List<string> messages = new List<string>();
            ManualResetEvent complete = new ManualResetEvent(false);
            RzCallManager manager = new RzCallManager();
            if (withProgress)
            {
                manager.OnRzProgress = (sender, msg, hint) => { };
            }
            manager.OnRzQueryComplete = (sender, msg, hint) =>
            {
                messages.Add(msg);
                complete.Set();
            };

            ImporterRz importer = new ImporterRz(new List<string> { "101" }, manager, 12024, 12024, DateTime.Now.Year, "4711", true, true, true);
            Thread worker = new Thread(importer.FillDbFromRzData);
            worker.Start();

            Assert.True(complete.WaitOne(60000));
            Assert.True(worker.Join(5000));
            Assert.Equal(new[] { "Query Complete" }, messages);
            AppDataSet.LodasDataDataTable rows = new AppDataContext().GetLocalBuBeData();
            Assert.Equal(11, rows.Rows.Count);
            Assert.All(rows, r => Assert.Equal("012024 4711 101", r["ABR_INTERVAL"] + " " + r["bnr"] + " " + r["mnr"]));
            Assert.Equal(11105.00m, rows.Sum(r => r.Betrag));
            AppDataSet.LodasDataRow first = rows.First(r => r.PersNr == 1 && r.Lohnart == 1000 && r.Betrag > 0);
            Assert.Equal("Bäckerei Sonnenschein", first.Unternehmensname);
        }

        /// <summary>
        /// The name line of a LODAS employee has at most 20 characters: first and last name of 20 letters together give
        /// "F. last", a 19-letter surname is printed alone, a 21-letter one leaves the line empty with the warning.
        /// </summary>
        [Theory]
        [InlineData("Friederike", "Hohenstein", "F. Hohenstein", false)]
        [InlineData("Hans", "Müller-Lüdenscheidt", "Müller-Lüdenscheidt", false)]
        [InlineData("Anna", "Graf von Stauffenberg", "", true)]
        public void NameLineHasAtMost20Characters(string vorname, string familienname, string zeile1, bool tooLong)
        {
            AppDataContext context = new AppDataContext();
            context.TruncateExportDataTable();
            context.TruncateBuBeDataTable();
            DataTable imported = new DataTable();
            for (int i = 0; i < 17; i++)
            {
                imported.Columns.Add();
            }
            // the columns of u_daltevo_DatenLodas in their order
            imported.Rows.Add("022024", 7, 1000, 10m, "1", vorname, familienname, "Firma", "Werkstr. 2", "4109", "Leipzig", "Privatweg 1", "1067", "Dresden", "", 9, 9);
            SqlUtilities.BulkCopy(imported, Common.AppWorkDb.Connection.Connection, "[DATEV].[u_daltevo_DatenLodas]");
            context.WriteLohnartToGewaehlteLohnartenLodas(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1000, "Gehalt") }, 9, 9);

            new GeneratorExportData().GenerateExportDataFromBuBe(false, 9, 9, out bool _, out bool longName);
            context.TruncateBuBeDataTable();

            Assert.Equal(zeile1 + "|" + tooLong, context.GetExportData().Rows[0]["AufdruckZeile1"] + "|" + longName);
        }
    }
}
