/*
 * Checks that DBFunctions builds the work database from its setup files inside a TempRoot, and
 * leaves no file behind when a setup file is missing. It also checks that ConfigDBNet rejects a
 * component folder that does not exist. The "DALTEVO_ROOT" collection keeps these tests from
 * running at the same time as other tests in that collection.
 */
using System.Data;
using System.IO;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace LAUD.Tests
{
    [Collection("DALTEVO_ROOT")]
    public class DBFunctionsTests
    {
        [Fact]
        public void CreatesTheWorkDatabaseFromItsSetupFilesWhenItDoesNotExist()
        {
            using (var root = new TempRoot())
            {
                Directory.CreateDirectory(Path.Combine(root.Dir, "DALTEVO0000"));
                var config = new ConfigDBNet(new ConfigDBCompSpec("DALTEVO0000", "Data", "1.0"));
                // The data folder must exist before DBFunctions creates the MDF file in it.
                Directory.CreateDirectory(config.CurrentActiveDataDir);

                var db = new DBFunctions(config, "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\RzFvDb.xdmt");

                Assert.True(File.Exists(Path.Combine(config.CurrentActiveDataDir, "RZFV.MDF")));
                // The row is inserted under one schema name and read back under the other, through
                // a second DBFunctions opened on the file path. The test therefore expects both
                // names to reach the same table, and the first generated id to be the long value
                // 1.
                Assert.True(db.ExecuteStmt("INSERT INTO DATEV.rz_raw_data (orderKey, consultant) VALUES ('k', 4711)").OpSucceeded);
                DataTable raw = new DBFunctions(Path.Combine(config.CurrentActiveDataDir, "RZFV.MDF"), out string msg).GetDataTable("SELECT id, orderKey FROM TORDEREL.rz_raw_data");
                Assert.Equal(1L, raw.Rows[0]["id"]);
                // The settings table must exist after setup, but with no rows.
                Assert.Equal(0, db.GetDataTable(DBSQLStatements.GetSelectSQL("u_cpwsfw_settings", "Torderel")).Rows.Count);
            }
        }

        [Fact]
        public void LeavesNoDatabaseWhenASetupFileIsMissing()
        {
            using (var root = new TempRoot())
            {
                Directory.CreateDirectory(Path.Combine(root.Dir, "DALTEVO0000", "Daten"));
                var config = new ConfigDBNet(new ConfigDBCompSpec("DALTEVO0000", "Data", "1.0"));

                // ThrowsAny accepts any exception type; what matters afterwards is that no partly
                // built RZFV.MDF is left behind.
                Assert.ThrowsAny<System.Exception>(() => new DBFunctions(config, "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\Missing.xdmt"));
                Assert.False(File.Exists(Path.Combine(config.CurrentActiveDataDir, "RZFV.MDF")));
            }
        }
    }

    public class ConfigDBNetTests
    {
        [Fact]
        public void RefusesAComponentThatIsNotInstalled()
        {
            // An unknown component id throws DirectoryNotFoundException, while the PWS spec
            // resolves its KonfigDir under DALTEVO/P0000028/Konfig.
            Assert.Throws<DirectoryNotFoundException>(() => new ConfigDBNet(new ConfigDBCompSpec("P9999999", "Data", "1.0")));
            Assert.EndsWith(Path.Combine("DALTEVO", "P0000028", "Konfig"), new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec()).KonfigDir);
        }
    }
}
