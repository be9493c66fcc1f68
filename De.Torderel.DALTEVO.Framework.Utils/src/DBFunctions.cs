/*
 * Access to one SQL Server database file through an open connection that all callers share
 * (DBConnection.Connection). The two-argument constructor opens an existing file; the
 * five-argument one opens <CurrentActiveDataDir>/<file> of a component and, when that file does
 * not exist yet, creates the database from its setup files: the model (.xdbm, the tables) and the
 * model's content (.xdmt), both plain SQL, paths relative to the program folder. Methods report
 * errors through Result (or null for reads) and the log instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    /// <summary>
    /// Holds the open connection of a DBFunctions instance.
    /// </summary>
    public class DBConnection
    {
        public DBConnection(string fqDatabaseFile)
        {
            Connection = new SqlConnection(@"Data Source=(LocalDB)\MSSQLLocalDB;Integrated Security=True;AttachDbFilename=" + fqDatabaseFile);
            Connection.Open();
        }

        public SqlConnection Connection { get; }
    }

    public class DBFunctions
    {
        public DBFunctions(string fqDatabaseFile, out string message)
        {
            message = "";
            try
            {
                Connection = new DBConnection(fqDatabaseFile);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                LoggingService.Log(LogLevelEnum.Error, "DBFunctions: " + fqDatabaseFile + ": " + ex.Message);
            }
        }

        public DBFunctions(ConfigDBNet config, string dbFileName, string dbSetupFile, string dbSetupDir, string dbMetaFile)
        {
            string fqDatabaseFile = Path.Combine(config.CurrentActiveDataDir, dbFileName);
            bool create = !File.Exists(fqDatabaseFile);
            Connection = new DBConnection(fqDatabaseFile);
            if (!create)
                return;
            try
            {
                foreach (string setupFile in new[] { dbSetupFile, dbMetaFile })
                {
                    Result res = ExecuteStmt(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setupFile)));
                    if (!res.OpSucceeded)
                        throw new Exception(res.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                Connection.Connection.Close();
                File.Delete(fqDatabaseFile);
                throw new Exception("Datenbank " + fqDatabaseFile + " konnte nicht angelegt werden: " + ex.Message, ex);
            }
        }

        public DBConnection Connection { get; }

        public Result ExecuteStmt(string sql)
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(sql, Connection.Connection))
                    cmd.ExecuteNonQuery();
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return Failed("ExecuteStmt", ex);
            }
        }

        /// <summary>
        /// One table named tableName, and an adapter whose UpdateTable writes its changes back.
        /// </summary>
        public DataSet GetDataSet(string sql, string tableName, ref SqlDataAdapter adapter)
        {
            try
            {
                DataSet ds = new DataSet();
                adapter = new SqlDataAdapter(sql, Connection.Connection);
                new SqlCommandBuilder(adapter);
                adapter.Fill(ds, tableName);
                return ds;
            }
            catch (Exception ex)
            {
                Failed("GetDataSet", ex);
                return null;
            }
        }

        // Callers pass the adapter as ref (RZ) and as out (SettingsForms); the extra parameter makes the out form a legal overload.
        public DataSet GetDataSet(string sql, string tableName, out SqlDataAdapter adapter, bool outAdapter = true)
        {
            adapter = null;
            return GetDataSet(sql, tableName, ref adapter);
        }

        public DataTable GetDataTable(string sql, string tableName = null, params SqlParameter[] parameters)
        {
            try
            {
                DataTable dt = new DataTable(tableName);
                using (SqlCommand cmd = new SqlCommand(sql, Connection.Connection))
                {
                    foreach (SqlParameter p in parameters)
                        cmd.Parameters.Add(p);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                        dt.Load(reader);
                }
                return dt;
            }
            catch (Exception ex)
            {
                Failed("GetDataTable", ex);
                return null;
            }
        }

        public DataRow[] GetDataRows(string filter, DataSet ds, string tableName)
        {
            return ds.Tables[tableName].Select(filter);
        }

        public Result UpdateTable(SqlDataAdapter adapter, DataSet ds, string tableName)
        {
            try
            {
                adapter.Update(ds, tableName);
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return Failed("UpdateTable", ex);
            }
        }

        /// <summary>
        /// Succeeds also when the table does not exist.
        /// </summary>
        public Result DropTable(string tableName, string schema)
        {
            return ExecuteStmt("DROP TABLE IF EXISTS [" + schema + "].[" + tableName + "]");
        }

        /// <summary>
        /// Creates [schema].[tableName] with an identity column <prefix>ID and one column per
        /// column of template: text, decimal (scale from decimalPlaces, default 2), date, integer.
        /// </summary>
        public Result CreateTableAddIdColumn(string schema, string tableName, DataTable template, Dictionary<string, int> decimalPlaces, string prefix = "")
        {
            List<string> columns = new List<string> { "[" + prefix + "ID] INT IDENTITY(1,1) PRIMARY KEY" };
            foreach (DataColumn col in template.Columns)
            {
                string type = "NVARCHAR(4000)";
                if (col.DataType == typeof(decimal))
                    type = "DECIMAL(18, " + (decimalPlaces.ContainsKey(col.ColumnName) ? decimalPlaces[col.ColumnName] : 2) + ")";
                else if (col.DataType == typeof(DateTime))
                    type = "DATETIME";
                else if (col.DataType == typeof(int))
                    type = "INT";
                columns.Add("[" + col.ColumnName + "] " + type);
            }
            return ExecuteStmt("CREATE TABLE [" + schema + "].[" + tableName + "] (" + string.Join(", ", columns) + ")");
        }

        /// <summary>
        /// Inserts all rows of rows into [schema].[tableName], by column name, in one transaction.
        /// </summary>
        public Result InsertRows(string tableName, string schema, DataTable rows)
        {
            string sql = "INSERT INTO [" + schema + "].[" + tableName + "] (" + string.Join(", ", rows.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "]"))
                         + ") VALUES (" + string.Join(", ", rows.Columns.Cast<DataColumn>().Select(c => "@p" + c.Ordinal)) + ")";
            try
            {
                using (SqlTransaction tr = Connection.Connection.BeginTransaction())
                {
                    foreach (DataRow row in rows.Rows)
                    {
                        using (SqlCommand cmd = new SqlCommand(sql, Connection.Connection, tr))
                        {
                            foreach (DataColumn col in rows.Columns)
                                cmd.Parameters.AddWithValue("@p" + col.Ordinal, row[col]);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tr.Commit();
                }
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return Failed("InsertRows", ex);
            }
        }

        /// <summary>
        /// Runs a stored procedure. Output and return values land in the caller's parameters,
        /// which are released afterwards so that a retry can pass them again.
        /// </summary>
        public Result ExecuteStoredProc(string procName, ArrayList parameters)
        {
            using (SqlCommand cmd = new SqlCommand(procName, Connection.Connection) { CommandType = CommandType.StoredProcedure })
            {
                try
                {
                    foreach (SqlParameter p in parameters)
                        cmd.Parameters.Add(p);
                    cmd.ExecuteNonQuery();
                    return new Result(true, "");
                }
                catch (Exception ex)
                {
                    return Failed("ExecuteStoredProc " + procName, ex);
                }
                finally
                {
                    cmd.Parameters.Clear();
                }
            }
        }

        public Result ExecuteStoredProc(string procName, SqlParameter parameter)
        {
            return ExecuteStoredProc(procName, new ArrayList { parameter });
        }

        private static Result Failed(string what, Exception ex)
        {
            LoggingService.Log(LogLevelEnum.Error, "DBFunctions." + what + ": " + ex.Message);
            return new Result(false, ex.Message);
        }
    }

    public static class DBSQLStatements
    {
        public static string GetSelectSQL(string tableName, string schema)
        {
            return "SELECT * FROM [" + schema + "].[" + tableName + "]";
        }
    }
}
