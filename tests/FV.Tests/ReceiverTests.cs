/*
 * Runs the receiver end to end and checks what it leaves behind. SentRequestFixture builds a fresh
 * configuration root and generates one request for consultant 4711, client 101, month 012024. It
 * sends the request, waits for the communication centre to finish and reloads the folder from the
 * request file. It then keeps snapshots of the completion checks, the notification files, the
 * stored raw rows and the answer table. xUnit builds that fixture once for all ReceiverTests, so
 * the sending happens only once. Some tests add their own rows to rz_raw_data or start the
 * receiver executable again with a folder id, then read the database and log folder back.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Datev.CC.Interfaces;
using Datev.Framework.WorkItemModel;
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace FV.Tests
{
    /// <summary>
    /// The request generator as a program derives it: the test template in the Konfig folder of
    /// the receiver's default component.
    /// </summary>
    public class TestRequest : DatenRZ
    {
        /// <summary>
        /// TableName "BuBe" is the key later used for Orders["BuBe"] and Tables["BuBe"]. The
        /// Berater and Mandant values "bnr" and "mnr" come back as the last two column names of the
        /// answer table checked in AnswerFieldsLandInTheirColumns.
        /// </summary>
        public TestRequest()
        {
            TableName = "BuBe";
            // MyConfig has to be assigned before TemplateDir and DataRootDir, because both are
            // read from it.
            MyConfig = new ConfigDBNet(new ConfigDBCompSpec(Component, "Data", "1.0"));
            QueryXmlFileName = "RzQueryTest.xml";
            TemplateDir = MyConfig.KonfigDir;
            DataRootDir = Path.Combine(MyConfig.CurrentActiveDataDir, "RzQueryTest");
            Berater = "bnr";
            Mandant = "mnr";
        }

        public const string Component = "DALTEVO0000";

        /// <summary>
        /// A fresh configuration root, copied from the build output's, with the test template.
        /// </summary>
        public static string NewRoot()
        {
            // A new GUID in "N" format (32 hex digits, no hyphens) names each root, so roots made
            // by different tests never share a folder.
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestRoots", Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DALTEVO");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The target path swaps the source prefix for the new root. For example, source
                // ".../DALTEVO" and file ".../DALTEVO/X/Konfig/a.xml" give root +
                // "/X/Konfig/a.xml".
                string target = root + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The copy loop only creates folders that hold files, so the component's empty Daten
            // folder is created here explicitly.
            Directory.CreateDirectory(Path.Combine(root, Component, "Daten"));
            // File.Copy without overwrite throws if the target exists; it succeeds here because
            // the root is brand new.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RzQueryTest.xml"), Path.Combine(root, Component, "Konfig", "RzQueryTest.xml"));
            // The variable is set for the whole process. Configuration objects built afterwards
            // read this root, and so do child processes started afterwards, since they inherit the
            // environment. The last call wins, which is why the ReceiverTests constructor sets it
            // again.
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", root);
            return root;
        }

        /// <summary>
        /// Runs the receiver program as the communication centre starts it.
        /// </summary>
        public static void RunReceiver(int folderId)
        {
            // For folder 7 the arguments are "/ComponentId DALTEVO0000 /CCFolderId 7".
            // UseShellExecute must be false for standard input to be redirected.
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "De.Torderel.DALTEVO.Framework.FV.exe"),
                "/ComponentId " + Component + " /CCFolderId " + folderId) { UseShellExecute = false, RedirectStandardInput = true };
            using (Process p = Process.Start(psi))
            {
                // Closing standard input at once gives the program end-of-input instead of leaving
                // it waiting on the console.
                p.StandardInput.Close();
                // WaitForExit returns false once 60 seconds pass, which fails the test; the
                // process itself is not killed.
                Assert.True(p.WaitForExit(60000));
            }
        }

        public static DBFunctions WorkDb()
        {
            // Each call opens a new handle on the work database RZFV.MDF. DBFunctionsTests shows
            // that this constructor builds the file from the FvDbSetup files when it is missing.
            return new DBFunctions(new ConfigDBNet(new ConfigDBCompSpec(Component, "Data", "1.0")), "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\RzFvDb.xdmt");
        }
    }

    /// <summary>
    /// One request for consultant 4711, client 101, January 2024 sent through the communication
    /// centre stand-in, answered and handed to the receiver program.
    /// </summary>
    public class SentRequestFixture
    {
        public SentRequestFixture()
        {
            Root = TestRequest.NewRoot();
            // Points DALTEVO_FV_EXE at the receiver executable in the build output, the same one
            // RunReceiver starts.
            Environment.SetEnvironmentVariable("DALTEVO_FV_EXE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "De.Torderel.DALTEVO.Framework.FV.exe"));
            Globals.Init(new WorkItem(), InitType.Everything);
            ComputingCentre.StepDelay = 100;

            Request = new TestRequest();
            string file;
            // Months are passed as month*10000+year: 12024 gives "012024" (RzFolderMgrTests shows
            // 32024 becoming "MON=032024-032024"). The fourth argument false gives NBW=N. The out
            // value is the request file path.
            Assert.True(Request.GenerateDalmQueryXmlFileAbsYear("4711", new[] { "101" }, out file, 12024, 12024, false, true, false).OpSucceeded);
            RequestFile = file;
            ICContext ccc = Request.RzFldMgr.CreateContext("FV.Tests");
            Assert.True(Request.RzFldMgr.SendRzTask(Globals.CCManager, ccc));
            // This check runs before Completion.Wait, and
            // OrdersCountAsReceivedOnlyOnceTheAnswerIsStored expects it to fail. The cast throws
            // InvalidCastException if Globals.CCManager is not a CommunicationCentre.
            CompleteBefore = Request.CheckNumberOfReceivedOrders().OpSucceeded;
            ((CommunicationCentre)Globals.CCManager).Completion.Wait();

            // Rereading the folder from the request file picks up what the receiver wrote, so the
            // second check sees the stored answer.
            Assert.True(Request.RzFldMgr.InitRzFolder(RequestFile));
            CompleteAfter = Request.CheckNumberOfReceivedOrders().OpSucceeded;
            // Notifications are looked for only in the request file's own folder.
            Notifications = Directory.GetFiles(Path.GetDirectoryName(RequestFile), "receive_*.daltevo");
            // Stored is a snapshot taken here, so rows that later tests insert do not change it.
            Stored = TestRequest.WorkDb().GetDataTable("SELECT orderKey, orderName, consultant, client FROM DATEV.rz_raw_data");
            // The indexer returns null if the response data has no "BuBe" table.
            Answer = Request.RzFldMgr.GetFolderResponseData().Tables["BuBe"];
        }

        /// <summary>
        /// These fields are shared by every test in ReceiverTests; the tests only read them.
        /// </summary>
        public string Root;
        public TestRequest Request;
        public string RequestFile;
        public bool CompleteBefore, CompleteAfter;
        public string[] Notifications;
        public DataTable Stored, Answer;
    }

    public class ReceiverTests : IClassFixture<SentRequestFixture>
    {
        private readonly SentRequestFixture _f;

        public ReceiverTests(SentRequestFixture f)
        {
            _f = f;
            // Other tests call NewRoot, which points DALTEVO_ROOT elsewhere, so each test puts it
            // back to the fixture's root before anything reads the configuration.
            Environment.SetEnvironmentVariable("DALTEVO_ROOT", f.Root);
        }

        [Fact]
        public void ReceiverStoresTheAnswerAndNotifiesTheSender()
        {
            RzOrder order = _f.Request.RzFldMgr.CurrentRzFolder.Orders["BuBe"];
            // Assert.Single fails on zero rows as well as on several, so the receiver must have
            // stored exactly one row.
            DataRow stored = Assert.Single(_f.Stored.Rows.Cast<DataRow>());
            // The row's orderKey is the order's FqResponseFilename; the other tests look up the
            // stored answer by this key.
            Assert.Equal(order.FqResponseFilename, stored["orderKey"]);
            Assert.Equal("BuBe", stored["orderName"]);
            Assert.Equal(4711, Convert.ToInt32(stored["consultant"]));
            string notification = Assert.Single(_f.Notifications);
            // A notification file holds the request file path, possibly followed by whitespace
            // that Trim removes.
            Assert.Equal(_f.RequestFile, File.ReadAllText(notification).Trim());
        }

        [Fact]
        public void OrdersCountAsReceivedOnlyOnceTheAnswerIsStored()
        {
            Assert.False(_f.CompleteBefore);
            Assert.True(_f.CompleteAfter);
        }

        [Fact]
        public void AnswerFieldsLandInTheirColumns()
        {
            // The answer fields come first in template order, followed by the Berater and Mandant
            // columns set in TestRequest.
            Assert.Equal(new[] { "_ABR_INTERVAL", "PersNr", "Lohnart", "Betrag", "Vorname", "bnr", "mnr" }, _f.Answer.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(9, _f.Answer.Rows.Count);
            // The row's last two items hold the consultant and client numbers as integers, even
            // though their column names are "bnr" and "mnr".
            Assert.Equal(new object[] { "012024", 1m, 1000m, 2250m, "Anna", 4711, 101 }, _f.Answer.Rows[0].ItemArray);
        }

        /// <summary>
        /// One record stored under a new key (no amount: nothing stored), read into the request's order.
        /// </summary>
        [Theory]
        [InlineData("2250", "50&x20AC-Gutschein", true, "50€-Gutschein")]
        [InlineData("k.A.", "Anna", false, null)]
        [InlineData(null, null, false, null)]
        public void StoredRecordIsReadIntoTheOrdersTable(string betrag, string vorname, bool read, string readVorname)
        {
            // A fresh key keeps this row apart from the fixture's row and from the other
            // InlineData cases.
            string key = Guid.NewGuid().ToString("N");
            // With betrag null nothing is inserted, so the read must report false for a key that
            // has no row.
            if (betrag != null)
            {
                DataTable seed = new DataTable();
                seed.Columns.Add("orderKey", typeof(string));
                seed.Columns.Add("raw_bytes", typeof(byte[]));
                seed.Columns.Add("time_stamp", typeof(DateTime));
                // The fields are joined by U+00A0, which ISO-8859-1 turns into the single byte
                // 0xA0. The trailing "" leaves a separator at the end. The "&x20AC" escape in
                // vorname is expected back as the character U+20AC, and betrag "k.A." is expected
                // to make the read return false.
                seed.Rows.Add(key, Encoding.GetEncoding("iso-8859-1").GetBytes(string.Join("\u00A0", "DALM", "VNR=0400", "BNR=4711", "MNR=101", "MON=012024-012024", "NBW=N",
                    "20240201", "120000", "ANZ=1", "012024", "SBPNR", "1", "SBLA", "1000", "SBBETR", betrag, "SBVORN", vorname, "")), DateTime.Now);
                Assert.True(TestRequest.WorkDb().InsertRows("rz_raw_data", "DATEV", seed).OpSucceeded);
            }
            // A separate RzFolderMgr keeps the fixture's order and its ResponseData untouched.
            RzFolderMgr mgr = new RzFolderMgr();
            Assert.True(mgr.InitRzFolder(_f.RequestFile));
            RzOrder order = mgr.CurrentRzFolder.Orders["BuBe"];
            Assert.Equal(read, order.PopulateResponseDataTable(TestRequest.Component, mgr.DtCreationStyle, key, "DALM"));
            if (read)
            {
                Assert.Equal(readVorname, order.ResponseData.Rows[0]["Vorname"]);
            }
        }

        [Fact]
        public void StoredAnswerIsReadTwiceOnOneConnection()
        {
            // Both reads go through one connection object. The test passes only if the first read
            // leaves the connection usable and both reads return equal values.
            var connection = TestRequest.WorkDb().Connection.Connection;
            string key = _f.Request.RzFldMgr.CurrentRzFolder.Orders["BuBe"].FqResponseFilename;
            FvImportAdapter adapter = new FvImportAdapter();
            Assert.Equal(adapter.GetRawData(connection, key), adapter.GetRawData(connection, key));
        }

        [Fact]
        public void ReceiverStartedAgainPurgesRowsAMonthOld()
        {
            DataTable seed = new DataTable();
            seed.Columns.Add("orderKey", typeof(string));
            seed.Columns.Add("raw_bytes", typeof(byte[]));
            seed.Columns.Add("time_stamp", typeof(DateTime));
            // These two rows sit one minute past and one hour short of a month old. After the
            // receiver runs again, only "old" may be gone.
            seed.Rows.Add("old", new byte[] { 1 }, DateTime.Now.AddMonths(-1).AddMinutes(-1));
            seed.Rows.Add("recent", new byte[] { 1 }, DateTime.Now.AddMonths(-1).AddHours(1));
            Assert.True(TestRequest.WorkDb().InsertRows("rz_raw_data", "DATEV", seed).OpSucceeded);

            // The receiver is started on the fixture's own folder id, so it handles the same order
            // again.
            TestRequest.RunReceiver(_f.Request.RzFldMgr.CurrentRzFolder.Id.Value);

            string[] keys = TestRequest.WorkDb().GetDataTable("SELECT orderKey FROM DATEV.rz_raw_data").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
            Assert.DoesNotContain("old", keys);
            Assert.Contains("recent", keys);
            // Two rows with the fixture's key are expected, which means running again adds a
            // second row rather than replacing the first.
            Assert.Equal(2, keys.Count(k => k == _f.Request.RzFldMgr.CurrentRzFolder.Orders["BuBe"].FqResponseFilename));
        }

        [Fact]
        public void ReceiverOnAnUnknownFolderLogsAndWritesNoNotification()
        {
            string logDir = Path.Combine(_f.Root, TestRequest.Component, "Log");
            // Notifications are counted over the whole root before the run so that the count can
            // be compared after it.
            int notifications = Directory.GetFiles(_f.Root, "receive_*.daltevo", SearchOption.AllDirectories).Length;

            // No folder with id 999 is expected to exist in this root.
            TestRequest.RunReceiver(999);

            Assert.Equal(notifications, Directory.GetFiles(_f.Root, "receive_*.daltevo", SearchOption.AllDirectories).Length);
            // The German text must appear in at least one file in the component's Log folder; the
            // other log contents are not checked.
            Assert.Contains(Directory.GetFiles(logDir).Select(File.ReadAllText), log => log.Contains("CC-Mappe 999 existiert nicht"));
        }
    }
}
