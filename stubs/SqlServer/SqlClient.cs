/*
 * Stand-in for System.Data.SqlClient (SQL Server client), which has no server on these machines.
 * Only the members the code calls. The work goes to SQLite through Mono.Data.Sqlite: one SQLite
 * file per database, named by AttachDbFilename in the connection string (or, for a server
 * connection, <Data Source folder>/<Initial Catalog>.MDF). A database file that
 * does not exist yet is created; when a script SqlServer.<FILE NAME>.sql ships with the stand-in
 * (LODAS.sql, LUG.sql, embedded by Directory.Build.props), its schema and sample rows are loaded
 * into it. The T-SQL text is rewritten only where SQLite rejects or misreads it (TSql.cs). Results
 * are read whole when a command executes, typed per column from all its values, and reported
 * without key information (as SqlClient does without CommandBehavior.KeyInfo). Behaviour of
 * SqlClient the code relies on: one transaction at a time, a command on a connection with a
 * pending transaction must carry it, Dispose without Commit rolls back, a parameter belongs to one
 * collection at a time, CommandBehavior.CloseConnection, Fill opens and closes a closed
 * connection, TRUNCATE returns -1, SqlBulkCopy maps columns by ordinal, a connection runs no
 * command while a reader of it is open.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>
    /// SqlConnection holds the SQLite connection, its one pending transaction and its last reader.
    /// SqlCommand.Prepare checks all three before it builds a SqliteCommand, and ExecuteReader
    /// buffers the rows into a DataTable that SqlDataReader wraps. SqlDataAdapter.Update and
    /// SqlBulkCopy write through SqlCommand with generated INSERT, UPDATE and DELETE text.
    /// SqlException here carries SQLite's message and has no Number or Errors, unlike SqlClient's.
    /// </summary>
    public sealed class SqlException : DbException
    {
        internal SqlException(string message, Exception inner = null) : base(message, inner) { }
    }

    public sealed class SqlConnection : IDisposable
    {
        internal SqliteConnection Sqlite;
        internal SqlTransaction Transaction;
        internal SqlDataReader Reader;

        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; }

        public ConnectionState State => Sqlite != null && Sqlite.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;

        /// <summary>
        /// Opening a connection that is already open replaces its SQLite connection here, whereas
        /// SqlClient throws InvalidOperationException.
        /// </summary>
        public void Open()
        {
            var csb = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            // without AttachDbFilename: a server (Data Source) is a folder holding its databases (Initial Catalog) as <catalog>.MDF
            string server = csb.ContainsKey("Data Source") ? (string)csb["Data Source"] : "";
            if (!csb.ContainsKey("AttachDbFilename") && !(csb.ContainsKey("Initial Catalog") && Directory.Exists(server)))
                throw new SqlException("A network-related error occurred while establishing a connection to SQL Server: the server was not found.");
            string file = csb.ContainsKey("AttachDbFilename") ? (string)csb["AttachDbFilename"] : Path.Combine(server, csb["Initial Catalog"] + ".MDF");
            string script = TSql.Script(Path.GetFileNameWithoutExtension(file));
            bool load = script != null && !File.Exists(file);
            try
            {
                Sqlite = new SqliteConnection("Data Source=" + file);
                Sqlite.Open();
                using (var pragma = new SqliteCommand("PRAGMA busy_timeout = 30000", Sqlite))
                    pragma.ExecuteNonQuery();
            }
            catch (SqliteException ex)
            {
                Sqlite = null;
                throw new SqlException(ex.Message, ex);
            }
            if (load)
                using (var tr = BeginTransaction())
                {
                    new SqlCommand(script, this, tr).ExecuteNonQuery();
                    tr.Commit();
                }
        }

        public void Close()
        {
            Transaction?.Dispose();
            Sqlite?.Dispose();
            Sqlite = null;
            Reader = null;
        }

        public void Dispose() => Close();

        public SqlTransaction BeginTransaction()
        {
            if (Transaction != null)
                throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            return Transaction = new SqlTransaction(this, Sqlite.BeginTransaction());
        }
    }

    public sealed class SqlTransaction : IDisposable
    {
        private readonly SqlConnection _connection;
        internal readonly SqliteTransaction Sqlite;

        internal SqlTransaction(SqlConnection connection, SqliteTransaction sqlite)
        {
            _connection = connection;
            Sqlite = sqlite;
        }

        public void Commit()
        {
            Sqlite.Commit();
            _connection.Transaction = null;
        }

        public void Dispose()
        {
            if (_connection.Transaction == this)
            {
                Sqlite.Rollback();
                _connection.Transaction = null;
            }
        }
    }

    public sealed class SqlParameter
    {
        internal SqlParameterCollection Owner;

        public SqlParameter(string parameterName, SqlDbType dbType, int size = 0)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
            Size = size;
        }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        /// <summary>
        /// SqlDbType and Size are kept but never sent: Prepare passes only the value, whereas
        /// SqlClient types the parameter with them.
        /// </summary>
        public SqlDbType SqlDbType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    }

    public sealed class SqlParameterCollection : Collection<SqlParameter>
    {
        public new SqlParameter Add(SqlParameter parameter)
        {
            base.Add(parameter);
            return parameter;
        }

        public SqlParameter Add(string parameterName, SqlDbType dbType, int size = 0) => Add(new SqlParameter(parameterName, dbType, size));

        public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));

        /// <summary>
        /// Removing a parameter leaves Owner set here, so a removed parameter still cannot join
        /// another collection; SqlClient clears the owner on removal.
        /// </summary>
        protected override void InsertItem(int index, SqlParameter item)
        {
            if (item.Owner != null)
                throw new ArgumentException("The SqlParameter is already contained by another SqlParameterCollection.");
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (SqlParameter p in this)
                p.Owner = null;
            base.ClearItems();
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand(string commandText = null, SqlConnection connection = null, SqlTransaction transaction = null)
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public void Dispose() { }

        private SqliteCommand Prepare()
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open and available Connection.");
            if (Connection.Reader != null && !Connection.Reader.IsClosed)
                throw new InvalidOperationException("There is already an open DataReader associated with this Command which must be closed first.");
            if (Connection.Transaction != Transaction)
                throw new InvalidOperationException("The command must carry the pending local transaction of its connection.");
            // A stored procedure call always fails here with SqlException; SqlClient would run the
            // procedure on the server.
            if (CommandType == CommandType.StoredProcedure)
                throw new SqlException("Could not find stored procedure '" + CommandText + "'.");
            var cmd = new SqliteCommand(TSql.Rewrite(CommandText), Connection.Sqlite, Transaction?.Sqlite);
            // Output, InputOutput and ReturnValue parameters are skipped, and their Value is never
            // filled after execution, unlike in SqlClient.
            foreach (SqlParameter p in Parameters.Where(p => p.Direction == ParameterDirection.Input))
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            try
            {
                using (SqliteCommand cmd = Prepare())
                {
                    int n = cmd.ExecuteNonQuery();
                    return TSql.IsTruncate(CommandText) ? -1 : n;
                }
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Only the first result set is read, so NextResult never moves to a further result of a
        /// batch. Every behavior flag except CloseConnection (SchemaOnly, SingleRow, KeyInfo) is
        /// ignored; SqlClient honours them.
        /// </summary>
        public SqlDataReader ExecuteReader(CommandBehavior behavior = CommandBehavior.Default)
        {
            var table = new DataTable();
            try
            {
                using (SqliteCommand cmd = Prepare())
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    DataTable schema = r.GetSchemaTable();
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var values = new object[r.FieldCount];
                        r.GetValues(values);
                        rows.Add(values);
                    }
                    var scales = new int[schema.Rows.Count];
                    for (int i = 0; i < schema.Rows.Count; i++)
                    {
                        // Repeated column names get a number because DataTable needs unique names:
                        // a second Id reads as Id1, while SqlClient's GetName returns Id for both.
                        string name = r.GetName(i), unique = name;
                        for (int n = 1; table.Columns.Contains(unique); n++)
                            unique = name + n;
                        Type declared = string.IsNullOrEmpty(schema.Rows[i]["DataTypeName"] as string) ? null : (Type)schema.Rows[i]["DataType"];
                        table.Columns.Add(unique, declared ?? TSql.TypeOf(rows.Select(v => v[i])));
                        scales[i] = declared == typeof(decimal) && !(schema.Rows[i]["NumericScale"] is DBNull) ? System.Convert.ToInt32(schema.Rows[i]["NumericScale"]) : -1;
                    }
                    foreach (object[] values in rows)
                        table.Rows.Add(values.Select((v, i) => TSql.Convert(v, table.Columns[i].DataType, scales[i])).ToArray());
                }
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
            return Connection.Reader = new SqlDataReader(table.CreateDataReader(), (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
        }
    }

    /// <summary>Reads a result that was read whole when the command executed.</summary>
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly DataTableReader _r;
        private readonly SqlConnection _closeWith;

        internal SqlDataReader(DataTableReader reader, SqlConnection closeWith)
        {
            _r = reader;
            _closeWith = closeWith;
        }

        public override void Close()
        {
            _r.Close();
            _closeWith?.Close();
        }

        public override DataTable GetSchemaTable() => _r.GetSchemaTable();
        public override int Depth => 0;
        public override int FieldCount => _r.FieldCount;
        public override bool HasRows => _r.HasRows;
        public override bool IsClosed => _r.IsClosed;
        /// <summary>
        /// Always -1 here; SqlClient reports the rows changed by the statements once the reader is
        /// read through, and -1 only for a select.
        /// </summary>
        public override int RecordsAffected => -1;
        public override object this[int ordinal] => _r[ordinal];
        public override object this[string name] => _r[name];
        public override bool GetBoolean(int ordinal) => _r.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _r.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _r.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _r.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _r.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _r.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => _r.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _r.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _r.GetDouble(ordinal);
        public override Collections.IEnumerator GetEnumerator() => _r.GetEnumerator();
        public override Type GetFieldType(int ordinal) => _r.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => _r.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _r.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _r.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _r.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _r.GetInt64(ordinal);
        public override string GetName(int ordinal) => _r.GetName(ordinal);
        public override int GetOrdinal(string name) => _r.GetOrdinal(name);
        public override string GetString(int ordinal) => _r.GetString(ordinal);
        public override object GetValue(int ordinal) => _r.GetValue(ordinal);
        public override int GetValues(object[] values) => _r.GetValues(values);
        public override bool IsDBNull(int ordinal) => _r.IsDBNull(ordinal);
        public override bool NextResult() => _r.NextResult();
        public override bool Read() => _r.Read();
    }

    public sealed class SqlDataAdapter : IDisposable
    {
        internal bool HasCommandBuilder;

        public SqlDataAdapter(SqlCommand selectCommand) { SelectCommand = selectCommand; }

        public SqlDataAdapter(string selectCommandText, SqlConnection connection) : this(new SqlCommand(selectCommandText, connection)) { }

        public SqlCommand SelectCommand { get; set; }

        public void Dispose() { }

        public int Fill(DataTable dataTable)
        {
            SqlConnection con = SelectCommand.Connection;
            bool open = con.State == ConnectionState.Closed;
            if (open)
                con.Open();
            try
            {
                int before = dataTable.Rows.Count;
                using (SqlDataReader r = SelectCommand.ExecuteReader())
                    dataTable.Load(r);
                return dataTable.Rows.Count - before;
            }
            finally
            {
                if (open)
                    con.Close();
            }
        }

        public int Fill(DataSet dataSet, string srcTable) => Fill(dataSet.Tables[srcTable] ?? dataSet.Tables.Add(srcTable));

        /// <summary>
        /// Writes the changed rows back with the INSERT, UPDATE and DELETE statements a
        /// SqlCommandBuilder derives from the select: the target is the table it reads, an
        /// identity column is left to the database, rows are found by the primary key.
        /// </summary>
        public int Update(DataSet dataSet, string srcTable)
        {
            if (!HasCommandBuilder)
                throw new InvalidOperationException("Update requires a valid InsertCommand, UpdateCommand and DeleteCommand.");
            SqlConnection con = SelectCommand.Connection;
            string table = TSql.TableOf(SelectCommand.CommandText);
            DataTable source = dataSet.Tables[srcTable];
            TSql.Column[] columns = TSql.Columns(con, table).Where(c => source.Columns.Contains(c.Name)).ToArray();
            TSql.Column[] keys = columns.Where(c => c.Key).ToArray();
            DataRow[] changed = source.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Unchanged).ToArray();
            if (changed.Length == 0)
                return 0;
            if (keys.Length == 0 && changed.Any(r => r.RowState != DataRowState.Added))
                throw new InvalidOperationException("Dynamic SQL generation is not supported against a SelectCommand that does not return any key column information.");
            // Without a pending transaction, all rows go into one transaction here, so a failing
            // row keeps none of them and none is accepted. SqlClient's Update writes and accepts
            // each row as it goes.
            bool own = con.Transaction == null;
            SqlTransaction tr = con.Transaction ?? con.BeginTransaction();
            try
            {
                foreach (DataRow row in changed)
                {
                    var cmd = new SqlCommand(null, con, tr);
                    // Rows are matched by the key alone. A SqlCommandBuilder by default also
                    // compares the original values of all searchable columns, so a change made
                    // elsewhere to a non-key column goes unnoticed here.
                    string where = string.Join(" AND ", keys.Select((k, i) => "[" + k.Name + "] = @k" + i));
                    if (row.RowState == DataRowState.Added)
                    {
                        TSql.Column[] values = columns.Where(c => !c.Identity).ToArray();
                        cmd.CommandText = "INSERT INTO [" + table + "] (" + string.Join(", ", values.Select(c => "[" + c.Name + "]")) + ") VALUES ("
                                          + string.Join(", ", values.Select((c, i) => "@v" + i)) + ")";
                        for (int i = 0; i < values.Length; i++)
                            cmd.Parameters.AddWithValue("@v" + i, row[values[i].Name]);
                    }
                    else
                    {
                        DataRowVersion original = DataRowVersion.Original;
                        for (int i = 0; i < keys.Length; i++)
                            cmd.Parameters.AddWithValue("@k" + i, row[keys[i].Name, original]);
                        if (row.RowState == DataRowState.Deleted)
                            cmd.CommandText = "DELETE FROM [" + table + "] WHERE " + where;
                        else
                        {
                            TSql.Column[] values = columns.Where(c => !c.Key).ToArray();
                            cmd.CommandText = "UPDATE [" + table + "] SET " + string.Join(", ", values.Select((c, i) => "[" + c.Name + "] = @v" + i)) + " WHERE " + where;
                            for (int i = 0; i < values.Length; i++)
                                cmd.Parameters.AddWithValue("@v" + i, row[values[i].Name]);
                        }
                    }
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new DBConcurrencyException("Concurrency violation: the command affected 0 of the expected 1 records.");
                }
                if (own)
                    tr.Commit();
            }
            finally
            {
                if (own)
                    tr.Dispose();
            }
            foreach (DataRow row in changed)
                row.AcceptChanges();
            return changed.Length;
        }
    }

    public sealed class SqlCommandBuilder
    {
        public SqlCommandBuilder(SqlDataAdapter adapter) { adapter.HasCommandBuilder = true; }
    }

    public sealed class SqlBulkCopy : IDisposable
    {
        private readonly SqlConnection _connection;

        public SqlBulkCopy(SqlConnection connection) { _connection = connection; }

        public string DestinationTableName { get; set; }

        public void Dispose() { }

        /// <summary>Without column mappings source column i goes to destination column i; an identity destination column ignores its value.</summary>
        public void WriteToServer(DataTable table)
        {
            string target = TSql.TableOf("FROM " + DestinationTableName);
            TSql.Column[] columns = TSql.Columns(_connection, target);
            if (table.Columns.Count > columns.Length)
                throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source or destination.");
            int[] used = Enumerable.Range(0, table.Columns.Count).Where(i => !columns[i].Identity).ToArray();
            string sql = "INSERT INTO [" + target + "] (" + string.Join(", ", used.Select(i => "[" + columns[i].Name + "]")) + ") VALUES ("
                         + string.Join(", ", used.Select(i => "@v" + i)) + ")";
            using (SqlTransaction tr = _connection.BeginTransaction())
            {
                foreach (DataRow row in table.Rows)
                {
                    var cmd = new SqlCommand(sql, _connection, tr);
                    foreach (int i in used)
                        cmd.Parameters.AddWithValue("@v" + i, row[i]);
                    cmd.ExecuteNonQuery();
                }
                tr.Commit();
            }
        }
    }
}
