/*
 * These tests drive the request and answer side of the RZ component from start to finish. Each
 * test begins with TestRequest.NewRoot and then does one of two things. Request tests write a
 * query file and reload it through RzFolderMgr to check the orders, clients, months and query
 * commands. Answer tests build answer bytes in the expected record format, store them with
 * SaveData or SaveDataBPCN, and read the rows of DATEV.Person back. The test that switches the
 * thread culture restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.RZ.QueryXml;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace FV.Tests
{
    /// <summary>
    /// Stores raw answers into DATEV.Person of the work database, through the identifier table
    /// DATEV.PersonKZF (kzf → column, Notwendig).
    /// </summary>
    public class TestStore : TestRequest
    {
        /// <summary>
        /// These settings point the inherited storing code at DATEV.Person and at DATEV.PersonKZF,
        /// whose columns carry the k_ prefix. The DataSet test reads back the Abrechnungsmonat
        /// column name, _ABR_INTERVAL, which Person does not declare here.
        /// </summary>
        public TestStore()
        {
            TableName = "Person";
            TableNameKZF = "PersonKZF";
            DBScheme = "DATEV";
            TablePrefix = "";
            TablePrefixKZF = "k_";
            Abrechnungsmonat = "_ABR_INTERVAL";
            MyDB = WorkDb();
            // Only PNR is marked Notwendig (1), and the BPCN test relies on that to repeat PersNr
            // in every row. DDA1000190 and DDA1000210 feed Firma and Monat in the Buh1 test.
            MyDB.ExecuteStmt("CREATE TABLE [DATEV].[Person] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [PersNr] INT, [Name] NVARCHAR(50), [Betrag] DECIMAL(18,2), [Firma] NVARCHAR(50), [Monat] NVARCHAR(6));"
                + "CREATE TABLE [DATEV].[PersonKZF] ([k_KZF] NVARCHAR(20), [k_Spaltenname] NVARCHAR(50), [k_Notwendig] INT);"
                + "INSERT INTO [DATEV].[PersonKZF] VALUES ('PNR', 'PersNr', 1), ('NAME', 'Name', 0), ('BETR', 'Betrag', 0), ('DDA1000190', 'Firma', 0), ('DDA1000210', 'Monat', 0)");
        }

        /// <summary>
        /// An answer of records (kzfÿvalue entries joined by ú), each record closed by ú, ý and the separator.
        /// </summary>
        public static byte[] Answer(char? separator, params string[] records)
        {
            // For example, Answer(null, "PNRÿ1úNAMEÿAnna") gives "PNRÿ1úNAMEÿAnnaúý" followed by
            // the inherited _chFirstSep. It is encoded as windows-1252 so that ÿ, ú and ý stay
            // single bytes.
            return Encoding.GetEncoding("windows-1252").GetBytes(string.Concat(records.Select(r => r + "úý" + (separator ?? _chFirstSep))));
        }

        public object[][] Rows(string columns)
        {
            // Ordering by ID keeps rows in insertion order, so each item array can be compared
            // position by position with the expected arrays.
            return MyDB.GetDataTable("SELECT " + columns + " FROM [DATEV].[Person] ORDER BY [ID]").Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray();
        }
    }

    public class DatenRzTests
    {
        /// <summary>
        /// A fresh manager parses the file that was written, so the assertions check the stored XML
        /// rather than state held in memory. The test fails if InitRzFolder returns false.
        /// </summary>
        private static RzFolder Reload(string file)
        {
            RzFolderMgr mgr = new RzFolderMgr();
            Assert.True(mgr.InitRzFolder(file));
            return mgr.CurrentRzFolder;
        }

        /// <summary>
        /// The template's VNR is switched to the given version, and that decides the MON part:
        /// VNR=0300 through GenerateQueryXMLFile gives 01AJ-12VJ, and VNR=0400 through GetData
        /// gives 000001-000012.
        /// </summary>
        [Theory]
        [InlineData("VNR=0300", false, "MON=01AJ-12VJ")]
        [InlineData("VNR=0400", true, "MON=000001-000012")]
        public void RequestForMonthsHasOneOrderPerClient(string version, bool obsolete, string mon)
        {
            string root = TestRequest.NewRoot();
            string template = Path.Combine(root, TestRequest.Component, "Konfig", "RzQueryTest.xml");
            // The template inside the new root is rewritten before the request reads it, so the
            // version change reaches the generated orders.
            File.WriteAllText(template, File.ReadAllText(template).Replace("VNR=0400", version));
            TestRequest request = new TestRequest();
            string file;
            // According to the assertions below, these arguments ask for month 1 of the current
            // year up to month 12, with MonthToCurrentYear false.
            Result result = obsolete ? request.GetData("4711", new[] { "101", "102" }, out file, 1, true, 12, false, false, false)
                : request.GenerateQueryXMLFile("4711", new[] { "101", "102" }, out file, 1, true, 12, false, false, false);
            Assert.True(result.OpSucceeded, result.ErrMsg);

            RzFolder folder = Reload(file);
            // There is one order per client: BuBe0 for 101 and BuBe1 for 102.
            Assert.Equal(new[] { "BuBe0", "BuBe1" }, folder.Orders.Keys);
            for (int i = 0; i < 2; i++)
            {
                RzOrder o = folder.Orders["BuBe" + i];
                Assert.Equal(new object[] { 4711, 101 + i, 101 + i, 1, 12, true, false }, new object[] { o.Consultant, o.Client, o.ClientBis, o.MonthFrom, o.MonthTo, o.MonthFromCurrentYear, o.MonthToCurrentYear });
                // Parts of the DALM command are separated by non-breaking spaces (U+00A0), not
                // ordinary spaces.
                Assert.StartsWith(version + "\u00A0NBW=N\u00A0" + mon + "\u00A0KZF=SBPNR", o.QueryCommandDALM);
            }
        }

        [Fact]
        public void RequestPerEmployeeHasOneOrderPerPersonnelNumber()
        {
            TestRequest.NewRoot();
            TestRequest request = new TestRequest();
            string file;
            Dictionary<string, List<int>> employees = new Dictionary<string, List<int>> { { "101", new List<int> { 1, 2 } }, { "102", new List<int> { 3 } } };
            // Clients 101 (personnel numbers 1 and 2) and 102 (number 3) give three orders. Month
            // 2 of 2024 appears as 01022024 for both the start and the end date.
            Result result = request.GenerateQueryXMLFile("4711", employees, out file, 2, true, 2, true, false, false, 2024);
            Assert.True(result.OpSucceeded, result.ErrMsg);

            RzFolder folder = Reload(file);
            Assert.Equal(new object[] { 4711, 101, TestRequest.Component }, new object[] { folder.Consultant, folder.Client, folder.Definition.ComponentId });
            Assert.Equal(new[] { " #4711,101,1,VNR=0400,01022024,01022024#", " #4711,101,2,VNR=0400,01022024,01022024#", " #4711,102,3,VNR=0400,01022024,01022024#" },
                folder.Orders.Values.Select(o => o.QueryCommandBPCN));
        }

        [Fact]
        public void RequestFromATemplateWithoutOrdersFails()
        {
            string root = TestRequest.NewRoot();
            string template = Path.Combine(root, TestRequest.Component, "Konfig", "RzQueryTest.xml");
            // The folder has no order element, so generation must fail with the shown error
            // prefix.
            File.WriteAllText(template, "<daltevo.rz><folder id=\"\" name=\"Leer\" basis-info=\"DALM\" /></daltevo.rz>");
            string file;
            Result result = new TestRequest().GenerateQueryXMLFile("4711", new[] { "101" }, out file, 1, true, 1, true, false, false);
            Assert.False(result.OpSucceeded);
            Assert.StartsWith("RZ Daten: Error while trying to get data: ", result.ErrMsg);
        }

        [Fact]
        public void MaliAnswerFillsOneRowPerRecord()
        {
            TestRequest.NewRoot();
            TestStore store = new TestStore();
            // Passing false keeps the earlier rows, so Carl is appended. Passing true below
            // replaces everything stored, leaving only Dora.
            Assert.True(store.SaveData(TestStore.Answer(null, "PNRÿ1úNAMEÿAnna", "PNRÿ2úNAMEÿBernd")).OpSucceeded);
            Assert.True(store.SaveData(TestStore.Answer(null, "PNRÿ3úNAMEÿCarl"), false).OpSucceeded);
            Assert.Equal(new[] { new object[] { 1, "Anna" }, new object[] { 2, "Bernd" }, new object[] { 3, "Carl" } }, store.Rows("PersNr, Name"));

            Assert.True(store.SaveData(TestStore.Answer(null, "PNRÿ4úNAMEÿDora"), true).OpSucceeded);
            Assert.Equal(new[] { new object[] { 4, "Dora" } }, store.Rows("PersNr, Name"));
        }

        [Fact]
        public void Buh1AnswerCopiesTheFirstRecordsCompanyAndMonth()
        {
            TestRequest.NewRoot();
            TestStore store = new TestStore();
            Result result = store.SaveData(TestStore.Answer('\u0018', "PNRÿ1úDDA1000190ÿMusterbau GmbHúDDA1000210ÿ022024", "PNRÿ2"), true, true);
            Assert.True(result.OpSucceeded, result.ErrMsg);
            // kept rows: the new answer's first record's values go into its rows only, the stored rows stay
            Assert.True(store.SaveData(TestStore.Answer('\u0018', "PNRÿ3úDDA1000190ÿBau AGúDDA1000210ÿ032024", "PNRÿ4"), false, true).OpSucceeded);
            Assert.Equal(new[] { new object[] { 1, "Musterbau GmbH", "022024" }, new object[] { 2, "Musterbau GmbH", "022024" }, new object[] { 3, "Bau AG", "032024" }, new object[] { 4, "Bau AG", "032024" } },
                store.Rows("PersNr, Firma, Monat"));
        }

        [Fact]
        public void MaliAnswerAfterABuh1AnswerIsRead()
        {
            TestRequest.NewRoot();
            TestStore store = new TestStore();
            Assert.True(store.SaveData(TestStore.Answer('\u0018', "PNRÿ1"), true, true).OpSucceeded);
            Result result = store.SaveData(TestStore.Answer('?', "PNRÿ2úNAMEÿBernd"));
            Assert.True(result.OpSucceeded, result.ErrMsg);
            // Only the Mali row remains, so this call did not keep the Buh1 row.
            Assert.Equal(new[] { new object[] { 2, "Bernd" } }, store.Rows("PersNr, Name"));
        }

        [Fact]
        public void BpcnAnswerPairsKzfsWithValues()
        {
            TestRequest.NewRoot();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator. The expected 12.50m therefore shows
            // that the dot-decimal value is read independently of the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                TestStore store = new TestStore();
                // '#' ends a record and '|' separates identifiers from values. '$' starts extra
                // text after the last value, and Betrag still comes out as 12.50.
                byte[] answer = Encoding.GetEncoding("windows-1252").GetBytes("PNR|1|NAME|Anna|BETR|12.50$Zusatz#NAME|Bernd|BETR|7.25#");
                Result result = store.SaveDataBPCN(answer, true, '#', '|', '$');
                Assert.True(result.OpSucceeded, result.ErrMsg);
                // PersNr is Notwendig: the only value goes into every row
                Assert.Equal(new[] { new object[] { 1, "Anna", 12.50m }, new object[] { 1, "Bernd", 7.25m } }, store.Rows("PersNr, Name, Betrag"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DataSetAnswerRecreatesTheTableWithAnIdColumn()
        {
            TestRequest.NewRoot();
            TestStore store = new TestStore();
            string file;
            // The store's own folder manager receives orders for clients 101 and 102 in month 3,
            // whose response tables are filled below.
            Assert.True(store.GenerateQueryXMLFile("4711", new[] { "101", "102" }, out file, 3, true, 3, true, false, false).OpSucceeded);
            DataSet ds = new DataSet();
            foreach (RzOrder order in store.RzFldMgr.CurrentRzFolder.Orders.Values)
            {
                order.BuildResponseDataTable(store.RzFldMgr.DtCreationStyle);
                // According to the expected rows, the client number ends up in PersNr and 22.5 in
                // Betrag.
                order.ResponseData.Rows.Add("", order.Client, 1000m, 22.5m, "Anna");
                ds.Tables.Add(order.ResponseData);
            }
            Result result = store.SaveData(ds);
            Assert.True(result.OpSucceeded, result.ErrMsg);

            // The month is the current year times 100 plus 3; in 2024 that is 202403, stored as
            // the string "202403".
            string month = (DateTime.Now.Year * 100 + 3).ToString();
            // IDs 1L and 2L show the table was recreated with a new numbering, and PersNr comes
            // back as decimal.
            Assert.Equal(new[] { new object[] { 1L, month, 101m, 22.5m }, new object[] { 2L, month, 102m, 22.5m } }, store.Rows("ID, _ABR_INTERVAL, PersNr, Betrag"));
        }

        [Theory]
        [InlineData("SBVORN", true, "")]
        [InlineData("SBXYZ", false, "MetaField zu Kzf 'SBXYZ konnte nicht eindeutig ermittelt werden")]
        [InlineData("SBGEB", false, "MetaField zu Kzf 'SBGEB konnte nicht eindeutig ermittelt werden")]
        public void TemplateFieldsCarryTheMetadata(string kzf, bool created, string error)
        {
            // Only SBVORN resolves to exactly one metadata field. SBXYZ and SBGEB fail with the
            // given message, and no template file is written.
            string root = TestRequest.NewRoot();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string mapping = Path.Combine(root, "DalyFormatMapping.xml"), template = Path.Combine(root, "template.xml");
            // The UAMETA database is built from UaMeta.sql next to the test assembly, and the
            // format mapping is generated from DalyMeta.xml, before the template is created with
            // that mapping.
            Assert.True(new DBFunctions(Path.Combine(root, "UAMETA.MDF"), out _).ExecuteStmt(File.ReadAllText(Path.Combine(dir, "UaMeta.sql"))).OpSucceeded);
            Assert.True(new QueryXmlCreator(Path.Combine(dir, "DalyMeta.xml"), null).CreateFormatXml(root, "UAMETA", mapping).OpSucceeded);

            QueryOrder order = new QueryOrder { Name = "BuBe", Version = "VNR=0400", Consultant = "", Client = "", Year = "" };
            order.FieldNameToKzf.Add("PersNr", "SBPNR");
            order.FieldNameToKzf.Add("Feld", kzf);
            QueryFolder folder = new QueryFolder { Name = "Test", Description = "", Componentid = "", Applicationname = "FV.Tests", Applicationversion = "1.0", Basisinfo = "DALM", Consultant = "", Client = "", Year = "" };
            folder.QryOrders.Add(order);
            Result result = new QueryXmlCreator(Path.Combine(dir, "DalyMeta.xml"), mapping).CreateXml(template, folder, "0");

            // The created flag is both the expected success and the expected existence of the
            // file; error is empty when generation succeeds.
            Assert.Equal(new object[] { created, error, created }, new object[] { result.OpSucceeded, result.ErrMsg, File.Exists(template) });
            if (created)
            {
                RzOrder o = Reload(template).Orders["BuBe"];
                // Each entry joins the identifier, CLR type, code (POS, LNG, FOR, NB) and decimal
                // places. SBPNR is at position 1 and the mapped field at position 2.
                Assert.Equal(new[] { "SBPNR System.Decimal KZF=SBPNRPOS=1LNG=5FOR=NNB=N 0", "SBVORN System.String KZF=SBVORNPOS=2LNG=30FOR=CNB=N " },
                    o.Definition.FieldsByName.Values.Select(f => f.Kzf + " " + f.ClrType + " " + f.Code + " " + f.DecimalPlace));
            }
        }
    }
}
