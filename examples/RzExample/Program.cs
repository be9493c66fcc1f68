/*
 * README example of the 001 library's jobs, with the configuration root DALTEVO beside the program (component DALTEVO0000):
 * a DatenRZ subclass builds the request for consultant 4711, clients 101 and 102, months 1 to 3 of the current year from the
 * template RzQueryTest.xml beside the program and prints its orders and their DALM commands; then it stores a raw answer in the
 * MALI format (records of kzf ÿ value entries, closed by ú, ý and ?) into its table DATEV.Mitarbeiter of the work database
 * RZFV.MDF, through its identifier table DATEV.MitarbeiterKZF, and prints the rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;

namespace RzExample
{
    public class MitarbeiterDaten : DatenRZ
    {
        public MitarbeiterDaten()
        {
            MyConfig = new ConfigDBNet(new ConfigDBCompSpec("DALTEVO0000", "Data", "1.0"));
            FileIO.EnsureDirectoryExists(MyConfig.CurrentActiveDataDir);
            MyDB = new DBFunctions(MyConfig, "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\RzFvDb.xdmt");
            TemplateDir = AppDomain.CurrentDomain.BaseDirectory;
            QueryXmlFileName = "RzQueryTest.xml";
            DataRootDir = Path.Combine(MyConfig.CurrentActiveDataDir, "RzQueryTest");
            DBScheme = "DATEV";
            TableName = "Mitarbeiter";
            TableNameKZF = "MitarbeiterKZF";
            TablePrefixKZF = "";

            MyDB.DropTable(TableName, DBScheme);
            MyDB.DropTable(TableNameKZF, DBScheme);
            MyDB.ExecuteStmt("CREATE TABLE [DATEV].[Mitarbeiter] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [PersNr] INT, [Vorname] NVARCHAR(30), [Lohnart] INT);"
                + "CREATE TABLE [DATEV].[MitarbeiterKZF] ([KZF] NVARCHAR(20), [Spaltenname] NVARCHAR(50), [Notwendig] INT);"
                + "INSERT INTO [DATEV].[MitarbeiterKZF] VALUES ('SBPNR', 'PersNr', 1), ('SBVORN', 'Vorname', 0), ('SBLA', 'Lohnart', 0)");
        }
    }

    public static class Program
    {
        public static void Main()
        {
            MitarbeiterDaten daten = new MitarbeiterDaten();
            Result result = daten.GenerateQueryXMLFile("4711", new[] { "101", "102" }, out string file, 1, true, 3, true, false, false);
            Console.WriteLine("request: " + result.OpSucceeded + " " + file);
            foreach (XElement order in XDocument.Load(file).Descendants("order"))
            {
                Console.WriteLine("  order " + string.Join(" ", new[] { "name", "consultant", "client", "monthfrom", "monthto", "monthfrom_currentyear", "monthto_currentyear" }
                    .Select(a => a + "=" + order.Attribute(a).Value)));
                Console.WriteLine("    " + daten.RzFldMgr.CurrentRzFolder.Orders[order.Attribute("name").Value].QueryCommandDALM.Replace('\u00A0', ' '));
            }

            byte[] answer = Encoding.GetEncoding("windows-1252").GetBytes("SBPNRÿ1úSBVORNÿAnnaúSBLAÿ1000úý?SBPNRÿ2úSBVORNÿBerndúSBLAÿ2000úý?");
            result = daten.SaveData(answer);
            Console.WriteLine("stored: " + result.OpSucceeded);
            foreach (DataRow row in daten.MyDB.GetDataTable("SELECT * FROM [DATEV].[Mitarbeiter]").Rows)
            {
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            }
        }
    }
}
