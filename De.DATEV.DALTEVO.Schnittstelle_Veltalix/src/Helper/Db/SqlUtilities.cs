/*
 * Wraps ADO.NET calls on a SqlConnection that the caller always creates and owns: opening and
 * closing it only when its state calls for it, filling DataTables from query text or ready-made
 * commands, running non-query commands, bulk-copying rows and emptying tables. FillDataTable is
 * the core: the GetDataTable overloads create a named table and delegate to it. Filling works on a
 * closed connection because SqlDataAdapter.Fill opens and closes it itself. ExecuteCommand and
 * TruncateTable call ExecuteNonQuery directly, so the connection must already be open, typically
 * via OpenConnection. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Db
{
    public static class SqlUtilities
    {
        /// <summary>
        /// Only a Closed or Broken connection is opened; one that is already open, connecting or
        /// executing is left as it is, and null is ignored.
        /// </summary>
        public static void OpenConnection(SqlConnection sqlConnection)
        {
            //Open the connection if there is no connection or if the connection is broken
            if (sqlConnection != null && (sqlConnection.State == System.Data.ConnectionState.Broken || sqlConnection.State == System.Data.ConnectionState.Closed))
            {
                sqlConnection.Open();
            }
        }

        /// <summary>
        /// Closes the connection in any state other than Closed, including Broken, so it is fine to
        /// call after a failure; null does nothing.
        /// </summary>
        public static void CloseConnection(SqlConnection sqlConnection)
        {
            //Close the connection if exists
            if (sqlConnection != null && sqlConnection.State != System.Data.ConnectionState.Closed)
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Execute a SqlCommand and fill the DataTable
        /// </summary>
        /// <param name="sqlConnection"></param>
        /// <param name="dt"></param>
        /// <param name="selectQuery"></param>
        public static void FillDataTable(SqlConnection sqlConnection, DataTable dt, string selectQuery)
        {
            // Passes null parameters, so the defaults apply: the table is cleared first and no
            // transaction is set.
            FillDataTable(sqlConnection, dt, selectQuery, null);
        }

        /// <summary>
        /// Execute a SqlCommand and fill a DataTable
        /// </summary>
        /// <param name="sqlConnection"></param>
        /// <param name="dt"></param>
        /// <param name="selectQuery"></param>
        /// <param name="sqlParams"></param>
        /// <param name="clearBeforeFill"></param>
        /// <param name="transaction"></param>
        public static void FillDataTable(SqlConnection sqlConnection, DataTable dt, string selectQuery, IList<SqlParameter> sqlParams = null, bool clearBeforeFill = true, SqlTransaction transaction = null)
        {
            if (dt == null)
            {
                throw new ArgumentNullException("dt", "The DataTable can´t be null");
            }

            if (string.IsNullOrEmpty(selectQuery))
            {
                throw new ArgumentNullException("selectQuery", "The selectQuery is null or empty");
            }

            if (sqlConnection == null)
            {
                throw new ArgumentNullException("sqlConnection", "The SqlConnection is required");
            }

            try
            {
                SqlCommand cd = new SqlCommand() { Connection = sqlConnection, CommandText = selectQuery };
                using (cd)
                {
                    if (transaction != null)
                    {
                        cd.Transaction = transaction;
                    }

                    // A parameter is added only if its name occurs as a substring of the query
                    // text. For example, "@Id" in "WHERE Id = @Id" is added. Parameters that do
                    // not appear are skipped silently, without an error.
                    if (sqlParams != null && sqlParams.Count > 0)
                    {
                        foreach (SqlParameter sp in sqlParams)
                        {
                            if (selectQuery.Contains(sp.ParameterName))
                            {
                                cd.Parameters.Add(sp);
                            }
                        }
                    }

                    using (SqlDataAdapter sda = new SqlDataAdapter(cd))
                    {
                        if (clearBeforeFill)
                        {
                            // Clear removes rows but keeps the columns. With clearBeforeFill
                            // false, Fill appends rows, or merges rows whose primary key already
                            // exists if the table has a PrimaryKey.
                            dt.Clear();
                        }

                        sda.Fill(dt);
                    }

                    // Detaches the caller's SqlParameter objects from this command. A parameter
                    // that still belongs to one collection cannot be added to another command's
                    // collection.
                    cd.Parameters.Clear();
                }
            }
            catch (InvalidOperationException oe)
            {
                throw new InvalidOperationException("Cannot fill data table", oe);
            }
        }
        /// <summary>
        /// A null table or command makes the method do nothing. The command is disposed by the
        /// using block, so the caller hands it over to this method.
        /// </summary>
        public static void FillDataTable(DataTable dt, SqlCommand command, bool clearBeforeFill = true)
        {
            if (dt != null && command != null)
            {
                try
                {
                    using (command)
                    {
                        using (SqlDataAdapter sda = new SqlDataAdapter(command))
                        {
                            if (clearBeforeFill)
                            {
                                dt.Clear();
                            }

                            sda.Fill(dt);
                        }
                    }
                }
                catch (InvalidOperationException oe)
                {
                    throw new InvalidOperationException(string.Format("Cannot fill data table.\r\nErrorMessage:{0}", oe.Message), oe);
                }
            }
        }

        /// <summary>
        /// An empty or null query returns a table that has the given name but no columns or rows;
        /// otherwise the table is filled with the default options.
        /// </summary>
        public static DataTable GetDataTable(SqlConnection sqlConnection, string dtName, string selectQuery, IList<SqlParameter> sqlParams)
        {
            DataTable dt = new DataTable(dtName);
            if (!string.IsNullOrEmpty(selectQuery))
            {
                FillDataTable(sqlConnection, dt, selectQuery, sqlParams);
            }

            return dt;
        }


        public static DataTable GetDataTable(string tableName, SqlCommand command)
        {
            DataTable dt = new DataTable(tableName);
            FillDataTable(dt, command);
            return dt;
        }

        /// <summary>
        /// Returns the row count that ExecuteNonQuery reports, which is -1 for statements other
        /// than INSERT, UPDATE and DELETE. A SqlException is wrapped in a plain Exception. The
        /// finally block closes the connection when asked, even if the command fails.
        /// </summary>
        public static int ExecuteCommand(SqlCommand cmd, bool closeConnectionAfterExecution = false)
        {
            int ret = 0;

            try
            {
                ret = cmd.ExecuteNonQuery();
            }
            catch (SqlException se)
            {
                throw new Exception("Command failed", se);
            }
            finally
            {
                if (closeConnectionAfterExecution)
                {
                    CloseConnection(cmd.Connection);
                }
            }

            return ret;
        }

        /// <summary>
        /// A null or empty table makes no server call. Without column mappings, SqlBulkCopy matches
        /// source and target columns by position.
        /// </summary>
        public static void BulkCopy(DataTable dataTable, SqlConnection destinationConnection, string destinationTableName)
        {
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(destinationConnection))
                {
                    bulkCopy.DestinationTableName = destinationTableName;
                    bulkCopy.WriteToServer(dataTable);
                }
            }
        }

        /// <summary>
        /// Sets the primary keys.
        /// </summary>
        /// <param name="dt">The DataTable.</param>
        /// <param name="columnNames">The column names.</param>
        public static void SetPrimaryKeysForDataTable(DataTable dt, IList<string> columnNames)
        {
            // Keys are set only if the table has rows and has at least as many columns as names
            // are given, so an empty table is left without a key.
            if (dt != null && dt.Rows.Count > 0 && columnNames != null && dt.Columns.Count >= columnNames.Count)
            {
                try
                {
                    IList<DataColumn> dataColumns = new List<DataColumn>();
                    foreach (string columnName in columnNames)
                    {
                        DataColumn dc = dt.Columns[columnName];
                        dataColumns.Add(dc);
                    }

                    dt.PrimaryKey = dataColumns.ToArray();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Primary key error", e);
                }
            }
        }
        public static bool TruncateTable(SqlConnection sqlConnection, string tableName)
        {
            int result = 0;
            // The table name is bracket-quoted per part before it is concatenated into the
            // statement text.
            string truncateQuery = "TRUNCATE TABLE " + QuoteTableName(tableName);
            try
            {
                using (SqlCommand command = new SqlCommand(truncateQuery, sqlConnection))
                {
                    result = command.ExecuteNonQuery();
                }

                // TRUNCATE reports -1 rows affected; a failure throws instead.
                return result == -1;
            }
            catch (SqlException se)
            {
                throw new Exception("Truncate failed: " + tableName, se);
            }
        }

        private static string QuoteTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return tableName;
            }

            // Each dot-separated part loses its outer brackets, has any inner "]" doubled, and is
            // rebracketed. "[dbo].[Lohn]" gives "[dbo].[Lohn]", and "dbo.My]Table" gives
            // "[dbo].[My]]Table]".
            return string.Join(".", tableName.Split('.').Select(part => "[" + part.Trim('[', ']').Replace("]", "]]") + "]"));
        }

        /// <summary>
        /// Returns the list values separated by commas.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="placeholderName">Name of the placeholder. </param>
        /// <param name="list">The object set (must have ToString()).</param>
        /// <returns></returns>
        public static string ReplaceWhereInPlaceholder<T>(string placeholderName, IList<T> list)
        {
            // placeholderName is only checked for being non-empty; it is not used otherwise. Items
            // are joined by their ToString without quoting, so the list 1, 2, 3 gives "1,2,3" and
            // an empty list gives "".
            if (!string.IsNullOrEmpty(placeholderName))
            {
                return string.Join(",", list);
            }

            return string.Empty;
        }
    }
}
