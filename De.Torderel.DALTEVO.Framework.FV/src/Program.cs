/*
 * Handles one delivered response per run. Main creates the singleton and the framework calls
 * Start, which initialises globals, takes the component id from the command line, runs
 * Common.StartUp and lets RzFolderMgr receive the response. RzFolderMgr gets SichereInDatenbank as
 * its LasseSichern callback, so rows are written to the local database during ReceiveRzResponse,
 * and each write first purges rows a month old or more. On success a notification file naming the
 * request XML is written next to the request file. Start never rethrows: each of its three nested
 * catch blocks ends the run.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;
using De.Torderel.DALTEVO.Framework.Utils;
using De.Torderel.DALTEVO.Framework.RZ;
using Datev.Framework.WorkItemModel;
using Datev.CC.Interfaces;
using Datev.Framework.ConfigurationModel;

namespace De.Torderel.DALTEVO.Framework.FV
{
    class Program : global::Datev.Framework.ApplicationModel.Application<WorkItem>
    {
        /// <summary>
        /// Set in Main before Run, so Instance is null until then.
        /// </summary>
        static Program _instance;
        RzFolderMgr _rzFldMgr;
        readonly string[] _args;

        public static Program Instance => _instance;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            _instance = new Program(args);
            _instance.Run();
        }

        public Program(string[] args)
        {
            _args = args;
            ConfigurationProfile = new AppConfigProfile();
            Setup.Name = "CPWSFV";
        }

        /// <summary>
        /// Returns the argument after the first "/ComponentId" and falls back to "DALTEVO0000" when
        /// the flag is absent or last. The match is case-sensitive. Example: {"/x", "/ComponentId",
        /// "ABC"} gives "ABC", while {"/ComponentId"} gives the default.
        /// </summary>
        string GetReceiverComponentId(string[] cmdLineArgs)
        {
            string res = "DALTEVO0000";
            for (int i = 0; i < cmdLineArgs.Length; i++)
            {
                if (cmdLineArgs[i] == "/ComponentId")
                {
                    if ((i+1) >= cmdLineArgs.Length)
                        break;
                    res = cmdLineArgs[i + 1];
                    break;
                }
            }
            return res;
        }

        protected override void Start()
        {
            try
            {
                // The prompt appears only when the user setting IsDebuggerAttachable is true; its
                // default is False.
                if (Properties.Settings.Default.IsDebuggerAttachable)
                {
                    if (MessageBox.Show("Möchten Sie den Debugger für die FV starten?", "Debuggen der FV", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        if (System.Diagnostics.Debugger.IsAttached == false)
                        {
                            System.Diagnostics.Debugger.Launch();
                        }
                    }
                }
                Globals.Init(RootWorkItem, InitType.Everything);

                // Must precede StartUp, because EnsureConfiguration builds the component spec from
                // APP_COMPONENT_ID.
                Common.APP_COMPONENT_ID = GetReceiverComponentId(_args);
                Common.StartUp();

                try
                {
                    LoggingService.Log(LogLevelEnum.High, "entering Start");
                    if (Globals.CCManager == null)
                    {
                        Console.WriteLine("Fehler beim Laden des ICCManagers!");
                        Console.ReadLine();
                        return;
                    }

                    _rzFldMgr = new RzFolderMgr();
                    // The callback must be set before ReceiveRzResponse, because storage happens
                    // from inside that call.
                    _rzFldMgr.LasseSichern = SichereInDatenbank;

                    var taskParameter = Globals.CCManager.CreateTaskParameter(_args);
                    var ccContext = Globals.CCManager.CreateContext(taskParameter, "CPWSFV", "1.0");
                    try
                    {
                        var res = _rzFldMgr.ReceiveRzResponse(Globals.CCManager, ccContext, taskParameter);
                        if (res.OpSucceeded)
                        {
                            // CurrentRzFolder is read only after a successful receive, and the
                            // notification goes into the directory of the request XML file.
                            var notificationDir = Path.GetDirectoryName(_rzFldMgr.CurrentRzFolder.Definition.FqXmlRequestFile);
                            WriteNotificationFile(notificationDir);
                        }
                            
                    }
                    catch (Exception ex)
                    {
                        // This failure goes to the console rather than the log, and "leaving
                        // Start" is not logged.
                        Console.WriteLine("Fehler beim Empfang der RZ Antwort-Daten!" + ex.Message);
                        Console.ReadLine();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    LoggingService.Log(LogLevelEnum.Error, "Start failed : " + ex.Message);
                    return;
                }
                LoggingService.Log(LogLevelEnum.High, "leaving Start");
            }
            catch (Exception ex)
            {
                // Catches failures from Globals.Init and Common.StartUp, which are outside the
                // inner try blocks.
                LoggingService.Log(LogLevelEnum.Error, ex.Message + "Fehler beim Start der Anwendung");
            }
        }

        /// <summary>
        /// Reads raw_bytes of the newest row for the key and copies it into a byte array in
        /// 100-byte chunks. Example: a 250-byte blob gives two full reads of 100 bytes, then a read
        /// of 50, and only those 50 are written from the last buffer. If no row matches, it returns
        /// an empty array.
        /// </summary>
        byte[] TestReadFromDB(string key)
        {
            var readCmd = new SqlCommand( @"SELECT orderName,  raw_bytes   FROM DATEV.rz_raw_data  WHERE orderKey=@orderKey"
                + @"   AND time_stamp = (SELECT MAX(time_stamp)                       FROM DATEV.rz_raw_data                      WHERE orderKey=@orderKey"
                + @")", Common.AppWorkDb.Connection.Connection);
            readCmd.Parameters.Add("@orderKey", System.Data.SqlDbType.NVarChar, 256).Value = (object)key ?? DBNull.Value;
            BinaryWriter bw;
            int bufferSize = 100; // Size of the BLOB buffer.
            Byte[] outbyte = new Byte[bufferSize]; // a way to Read the image
            long retval;
            long startIndex = 0;
            var ms = new MemoryStream();
            // SequentialAccess streams the row, so the blob is fetched with GetBytes at increasing
            // offsets instead of being loaded whole.
            SqlDataReader reader = readCmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
            while ( reader.Read())
            {
                bw = new BinaryWriter(ms);
                startIndex = 0;
                // Column 1 is raw_bytes, and orderName in column 0 is never read.
                retval = reader.GetBytes(1, startIndex, outbyte, 0, bufferSize);
                // Read the bytes into outbyte[] and retain the number of bytes returned.
                while (retval == bufferSize)
                {
                    bw.Write(outbyte);
                    bw.Flush();
                    // Reposition start index to end of last buffer and fill buffer.
                    startIndex += bufferSize;
                    retval = reader.GetBytes(1, startIndex, outbyte, 0, bufferSize);
                }
                // Write the remaining buffer.
                bw.Write(outbyte, 0, (int)retval);
                bw.Flush();
                bw.Close();
                ms.Close();
            }
            reader.Close();
            return ms.ToArray();
        }

        void TestStoreToDb()
        {
            // Only the first 1024 bytes of the 10 MiB buffer are set, and the byte cast wraps, so
            // i = 224 stores 0.
            var rawData = new byte[ 10 * 1024 * 1024];
            for (int i = 0; i < 1024; i++)
                rawData[i] = (byte)(i + 32);

            SichereInDatenbank("einsZeiDreiVier1234", rawData, 123, 1234, 55, 33, "einsZweiDreiVier1234");
        }

        /// <summary>
        /// Purges old rows, then inserts one row stamped with the current local time. It always
        /// returns true, and SQL errors surface as exceptions to the caller. It uses Common's
        /// shared connection, so StartUp must have run. Storing the same key again adds another
        /// row, and TestReadFromDB picks the newest.
        /// </summary>
        bool SichereInDatenbank(string key, byte[] rawData, int consultant, int client, int folderId, int orderId, string orderName)
        {
            DeleteOldRzData();

            var storeCmd = new SqlCommand(@"
            INSERT INTO DATEV.rz_raw_data
            (	  orderKey, raw_bytes, consultant, client, folderId, orderId, orderName, time_stamp
            )
            VALUES
            (@orderKey, @raw_bytes, @consultant, @client, @folderId, @orderId, @orderName, @timestamp)
                        ", Common.AppWorkDb.Connection.Connection);
            storeCmd.Parameters.Add("@orderKey", System.Data.SqlDbType.NVarChar, 256).Value = key;
            // The parameter size is the array length, so the whole blob is sent as varbinary.
            storeCmd.Parameters.Add("@raw_bytes", System.Data.SqlDbType.VarBinary, rawData.Length).Value = rawData;
            storeCmd.Parameters.Add("@consultant", System.Data.SqlDbType.Int).Value = consultant;
            storeCmd.Parameters.Add("@client", System.Data.SqlDbType.Int).Value = client;
            storeCmd.Parameters.Add("@folderId", System.Data.SqlDbType.Int).Value = folderId;
            storeCmd.Parameters.Add("@orderId", System.Data.SqlDbType.Int).Value = orderId;
            storeCmd.Parameters.Add("@orderName", System.Data.SqlDbType.NVarChar, 256).Value = orderName;
            // Local time, matching the cutoff computed in DeleteOldRzData, so the two compare on
            // the same clock.
            storeCmd.Parameters.Add("@timestamp", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
            storeCmd.ExecuteNonQuery();
            return true;
        }

        void WriteNotificationFile(string dir)
        {
            // The name has second resolution. OpenOrCreate does not truncate, so a file that
            // already has that name is written over from its start.
            using (var fs = new FileStream(dir + "\\receive_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".daltevo", FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                using (var sw = new StreamWriter(fs))
                {
                    // When the property is missing, a placeholder line is written so the file is
                    // still produced.
                    if (_rzFldMgr.CurrentRzFolder.CustomProperties.ContainsKey("FQXMLREQFILENAME"))
                    {
                        sw.WriteLine(_rzFldMgr.CurrentRzFolder.CustomProperties["FQXMLREQFILENAME"]);
                    }
                    else
                    {
                        sw.WriteLine("ERROR - could not determine query xml file");
                    }
                }
            }
        }

        void DeleteOldRzData()
        {
            var delCmd = new SqlCommand(@"
            DELETE FROM DATEV.rz_raw_data WHERE time_stamp <= @timestamp
                        ", Common.AppWorkDb.Connection.Connection);
            // AddMonths(-1) clamps to the last day of a shorter month. Rows stamped at or before
            // the cutoff are deleted.
            delCmd.Parameters.Add("@timestamp", System.Data.SqlDbType.DateTime).Value = DateTime.Now.AddMonths(-1);
            delCmd.ExecuteNonQuery();
        }
    }
}
