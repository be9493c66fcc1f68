/*
 * Part of the System.Data.SqlClient stand-in (see SqlClient.cs): turns the T-SQL the code sends
 * into SQLite, only where SQLite rejects or misreads it, and supplies the T-SQL functions the
 * statements call. Rewriting works on tokens, so '…' literals, […]/"…" names and comments are
 * never changed inside. Rules:
 *  - schema qualifiers DATEV, TORDEREL, dbo (any case, bracketed or not) are dropped: SQLite has
 *    no schemas, every table and function of a database lives in its one file;
 *  - TRUNCATE TABLE x -> DELETE FROM x; SELECT TOP(n) ... -> SELECT ... LIMIT n;
 *  - an unquoted name holding '#' is bracketed; N'…' -> '…'; ISNULL( -> IFNULL(;
 *  - INT IDENTITY(1,1) -> INTEGER (with PRIMARY KEY the row id); a type length (MAX) is dropped;
 *  - DATEADD(MONTH, …) -> DATEADD('MONTH', …) (months only: what the code adds); CAST(x AS datetime|date|smalldatetime|datetime2)
 *    -> TSQL_DATETIME(x) (reads yyyyMMdd, as SQL Server does, instead of SQLite's integer);
 *  - '+' next to a string literal or an IFNULL/COALESCE(…, '<literal>') -> '||';
 *  - sys.tables -> the tables of the file with object_id = the lower-case name, OBJECT_ID(…) -> the same.
 * Functions: STR, SPACE, DATEADD, TSQL_DATETIME, OBJECT_ID (the LuG database's own ones are in
 * LugFunctions.cs).
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        internal struct Column
        {
            public string Name;
            public bool Key, Identity;
        }

        private static readonly HashSet<string> Schemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "DATEV", "TORDEREL", "dbo" };
        private static readonly HashSet<string> DateTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "datetime", "date", "smalldatetime", "datetime2" };
        private static readonly Regex Tokens = new Regex(@"\G(?:(?<t>--[^\n]*|/\*.*?\*/)|(?<t>[Nn]?'(?:[^']|'')*')|(?<t>\[[^\]]*\]|""[^""]*"")|(?<t>[A-Za-z_@#][\w#$@]*)|(?<t>\d+(?:\.\d*)?)|(?<t>\s+)|(?<t>.))", RegexOptions.Singleline);

        static TSql()
        {
            foreach (Type t in typeof(TSql).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SqliteFunction)) && t.Namespace == typeof(TSql).Namespace))
                SqliteFunction.RegisterFunction(t);
        }

        /// <summary>The script that creates a stand-in database of that file name, or null.</summary>
        internal static string Script(string databaseName)
        {
            using (Stream s = typeof(TSql).Assembly.GetManifestResourceStream("SqlServer." + databaseName.ToUpperInvariant() + ".sql"))
                return s == null ? null : new StreamReader(s).ReadToEnd();
        }

        internal static bool IsTruncate(string sql) => Regex.IsMatch(sql, @"^\s*TRUNCATE\s", RegexOptions.IgnoreCase);

        /// <summary>The (unqualified) table named after the first FROM.</summary>
        internal static string TableOf(string sql)
        {
            string from = Regex.Match(Rewrite(sql), @"\bFROM\s+(\[[^\]]+\]|[\w#$]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            return from.Trim('[', ']');
        }

        internal static Column[] Columns(SqlConnection connection, string table)
        {
            var cmd = new SqlCommand("PRAGMA table_info([" + table + "])", connection, connection.Transaction);
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                var columns = new List<Column>();
                while (r.Read())
                    columns.Add(new Column { Name = (string)r["name"], Key = System.Convert.ToInt64(r["pk"]) > 0, Identity = System.Convert.ToInt64(r["pk"]) > 0 && string.Equals((string)r["type"], "INTEGER", StringComparison.OrdinalIgnoreCase) });
                if (columns.Count == 0)
                    throw new SqlException("Invalid object name '" + table + "'.");
                return columns.ToArray();
            }
        }

        /// <summary>Type of a result column that has no declared type, from all its values.</summary>
        internal static Type TypeOf(IEnumerable<object> values)
        {
            object[] set = values.Where(v => !(v is DBNull)).ToArray();
            if (set.Length == 0)
                return typeof(string);
            if (set.All(v => v is long))
                return typeof(long);
            if (set.All(v => v is long || v is double))
                return typeof(decimal);
            if (set.All(v => v is byte[]))
                return typeof(byte[]);
            if (set.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$")))
                return typeof(DateTime);
            return typeof(string);
        }

        /// <summary>A value as a column of that type holds it; a decimal of a DECIMAL(p,s) column keeps s places, as
        /// SqlClient gives it (-44.00, not -44).</summary>
        internal static object Convert(object value, Type type, int scale = -1)
        {
            if (scale >= 0 && scale <= 28 && type == typeof(decimal) && !(value is DBNull))
                return Math.Round((decimal)Convert(value, type), scale) + new decimal(0, 0, 0, false, (byte)scale);
            if (value is DBNull || value.GetType() == type)
                return value;
            if (type == typeof(DateTime) && value is string s)
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            return type == typeof(string) ? System.Convert.ToString(value, CultureInfo.InvariantCulture) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static string Rewrite(string sql)
        {
            List<string> t = Tokens.Matches(sql).Cast<Match>().Select(m => m.Groups["t"].Value).ToList();
            int limit = -1;
            for (int i = 0; i < t.Count; i++)
            {
                string w = t[i];
                if ((Schemas.Contains(w) || w.StartsWith("[") && Schemas.Contains(w.Trim('[', ']'))) && Next(t, i) is int dot && t[dot] == ".")
                {
                    t.RemoveRange(i, dot - i + 1);
                    i--;
                }
                else if (Is(w, "TRUNCATE") && Next(t, i) is int tab && Is(t[tab], "TABLE"))
                {
                    t[i] = "DELETE";
                    t[tab] = "FROM";
                }
                else if (Is(w, "TOP") && Next(t, i) is int open && t[open] == "(" && Next(t, open) is int n && Next(t, n) is int close && t[close] == ")")
                {
                    limit = int.Parse(t[n]);
                    t.RemoveRange(i, close - i + 1);
                    t.Insert(i, " ");
                }
                else if (w.Length > 1 && (w[0] == 'N' || w[0] == 'n') && w[1] == '\'')
                    t[i] = w.Substring(1);
                else if ((char.IsLetter(w[0]) || w[0] == '_') && w.Contains('#'))
                    t[i] = "[" + w + "]";
                else if (Is(w, "ISNULL") && Next(t, i) is int p1 && t[p1] == "(")
                    t[i] = "IFNULL";
                else if (Is(w, "IDENTITY") && Prev(t, i) is int type && Is(t[type], "INT") && Next(t, i) is int p2 && t[p2] == "(")
                {
                    t.RemoveRange(type, Close(t, p2) - type + 1);
                    t.Insert(type, "INTEGER");
                    i = type;
                }
                else if (Is(w, "MAX") && Prev(t, i) is int p3 && t[p3] == "(" && Next(t, i) is int p4 && t[p4] == ")" && Prev(t, p3) is int tn && !Is(t[tn], "SELECT") && t[tn] != ",")
                {
                    t.RemoveRange(p3, p4 - p3 + 1);
                    i = p3 - 1;
                }
                else if (Is(w, "DATEADD") && Next(t, i) is int p5 && t[p5] == "(" && Next(t, p5) is int part && !t[part].StartsWith("'"))
                    t[part] = "'" + t[part] + "'";
                else if (Is(w, "CAST") && Next(t, i) is int p6 && t[p6] == "(")
                {
                    int end = Close(t, p6);
                    if (Prev(t, end) is int ty && DateTypes.Contains(t[ty]) && Prev(t, ty) is int a && Is(t[a], "AS"))
                    {
                        t.RemoveRange(a, end - a);
                        t[i] = "TSQL_DATETIME";
                    }
                }
                else if (Is(w, "sys") && Next(t, i) is int d2 && t[d2] == "." && Next(t, d2) is int tables && Is(t[tables], "tables"))
                {
                    t.RemoveRange(i, tables - i + 1);
                    t.Insert(i, "(SELECT name, lower(name) AS object_id FROM sqlite_master WHERE type IN ('table', 'view'))");
                }
                else if (w == "+" && (StringOperand(t, Prev(t, i), -1) || StringOperand(t, Next(t, i), 1)))
                    t[i] = "||";
            }
            string result = string.Concat(t);
            return limit < 0 ? result : result.TrimEnd(' ', '\t', '\r', '\n', ';') + " LIMIT " + limit;
        }

        private static bool Is(string token, string word) => string.Equals(token, word, StringComparison.OrdinalIgnoreCase);

        private static int? Next(List<string> t, int i)
        {
            for (i++; i < t.Count; i++)
                if (!string.IsNullOrWhiteSpace(t[i]) && !t[i].StartsWith("--") && !t[i].StartsWith("/*"))
                    return i;
            return null;
        }

        private static int? Prev(List<string> t, int i)
        {
            for (i--; i >= 0; i--)
                if (!string.IsNullOrWhiteSpace(t[i]) && !t[i].StartsWith("--") && !t[i].StartsWith("/*"))
                    return i;
            return null;
        }

        /// <summary>Index of the parenthesis that closes the one at open (from open, step -1 searches backwards).</summary>
        private static int Close(List<string> t, int open, int step = 1)
        {
            int depth = 0;
            for (int i = open; i >= 0 && i < t.Count; i += step)
            {
                depth += t[i] == "(" ? step : t[i] == ")" ? -step : 0;
                if (depth == 0)
                    return i;
            }
            return t.Count - 1;
        }

        /// <summary>A string literal, or IFNULL/ISNULL/COALESCE(…, '<literal>'), next to a '+' on the given side.</summary>
        private static bool StringOperand(List<string> t, int? at, int side)
        {
            if (at == null)
                return false;
            int i = at.Value;
            if (t[i].StartsWith("'"))
                return true;
            int open = side < 0 ? (t[i] == ")" ? Close(t, i, -1) : -1) : (Next(t, i) is int o && t[o] == "(" ? o : -1);
            if (open < 0 || !(Prev(t, open) is int fn) || !(Is(t[fn], "IFNULL") || Is(t[fn], "ISNULL") || Is(t[fn], "COALESCE")))
                return false;
            return Prev(t, Close(t, open)) is int last && t[last].StartsWith("'");
        }

        internal static DateTime? ToDate(object value)
        {
            string s = value as string;
            if (value is DBNull || value == null)
                return null;
            DateTime d;
            if (s != null && DateTime.TryParseExact(s.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return DateTime.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        internal static object FromDate(DateTime? d) => d == null ? (object)DBNull.Value : d.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    [SqliteFunction(Name = "TSQL_DATETIME", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlDateTime : SqliteFunction
    {
        public override object Invoke(object[] args) => TSql.FromDate(TSql.ToDate(args[0]));
    }

    [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlDateAdd : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (!"MONTH".Equals(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("DATEADD " + args[0]);
            return TSql.FromDate(TSql.ToDate(args[2])?.AddMonths(Convert.ToInt32(args[1])));
        }
    }

    [SqliteFunction(Name = "STR", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlStr : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            int length = Convert.ToInt32(args[1]);
            string s = Math.Round(Convert.ToDouble(args[0], CultureInfo.InvariantCulture), MidpointRounding.AwayFromZero).ToString("0", CultureInfo.InvariantCulture);
            return s.Length > length ? new string('*', length) : s.PadLeft(length);
        }
    }

    [SqliteFunction(Name = "SPACE", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlSpace : SqliteFunction
    {
        public override object Invoke(object[] args) => new string(' ', Convert.ToInt32(args[0]));
    }

    [SqliteFunction(Name = "OBJECT_ID", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlObjectId : SqliteFunction
    {
        public override object Invoke(object[] args) => Convert.ToString(args[0]).Split('.').Last().Trim('[', ']').ToLowerInvariant();
    }
}
