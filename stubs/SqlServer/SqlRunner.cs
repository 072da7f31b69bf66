// Stand-in for Microsoft SQL Server: it speaks just the TDS 7.4 that Mono's System.Data.SqlClient
// uses and runs the statements in SQLite. This file is the SQLite half: it splits a T-SQL batch
// into statements, translates the little T-SQL the project uses, runs them and hands back results
// with the SQL Server type each column would have.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum ColKind { Int, BigInt, Float, DateTime, NVarChar }

    public class ResultSet
    {
        public string[] Names;
        public ColKind[] Kinds;
        public List<object[]> Rows = new List<object[]>();   // int/long/double/DateTime/string or null
    }

    // What one statement gave: a result set, or a count of records affected (-1 when none applies).
    public class StatementResult
    {
        public ResultSet Result;
        public int RecordsAffected = -1;
        public byte CurCmd;   // SQL Server's command code for DONE: 0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update
    }

    public class SqlRunner : IDisposable
    {
        static readonly CultureInfo EnUs = new CultureInfo("en-US");
        readonly SqliteConnection conn;
        public bool InTransaction { get; private set; }

        public SqlRunner(string databaseFile)
        {
            conn = new SqliteConnection("Data Source=" + databaseFile + ";Version=3;");
            conn.Open();
            Run("PRAGMA busy_timeout = 30000");
        }

        public void Dispose()
        {
            try { if (InTransaction) Run("ROLLBACK"); } catch { }
            conn.Dispose();
        }

        public static void CreateDatabase(string databaseFile, string schemaFile)
        {
            if (File.Exists(databaseFile)) File.Delete(databaseFile);   // empty: start afresh
            try
            {
                using (var r = new SqlRunner(databaseFile))
                {
                    r.Run("BEGIN");
                    foreach (string s in SplitStatements(File.ReadAllText(schemaFile)))
                        r.Run(Translate(s));
                    r.Run("COMMIT");
                }
            }
            catch { File.Delete(databaseFile); throw; }
        }

        void Run(string sql)
        {
            using (var cmd = conn.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
        }

        public void Begin() { if (!InTransaction) { Run("BEGIN"); InTransaction = true; } }
        public void Commit() { if (InTransaction) { InTransaction = false; Run("COMMIT"); } }
        public void Rollback() { if (InTransaction) { InTransaction = false; Run("ROLLBACK"); } }

        // Runs one T-SQL statement (already split off its batch) with named parameters (name with '@').
        public StatementResult Execute(string statement, IList<KeyValuePair<string, object>> parameters)
        {
            var res = new StatementResult();
            string sql = Translate(statement);
            string verb = Regex.Match(WithoutLeadingComments(sql), @"^(\w+)").Groups[1].Value.ToUpperInvariant();
            res.CurCmd = verb == "INSERT" ? (byte)0xC3 : verb == "DELETE" ? (byte)0xC4 : verb == "UPDATE" ? (byte)0xC5 : (byte)0xC1;
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                if (parameters != null)
                    foreach (var p in parameters)
                        cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
                using (var rd = cmd.ExecuteReader())
                {
                    if (rd.FieldCount > 0)
                        res.Result = ReadAll(rd);
                    else if (verb == "INSERT" || verb == "UPDATE" || verb == "DELETE")
                        res.RecordsAffected = rd.RecordsAffected;
                }
            }
            return res;
        }

        static ResultSet ReadAll(SqliteDataReader rd)
        {
            int n = rd.FieldCount;
            var rs = new ResultSet { Names = new string[n], Kinds = new ColKind[n] };
            var declared = new ColKind?[n];
            for (int i = 0; i < n; i++)
            {
                rs.Names[i] = rd.GetName(i);
                declared[i] = KindOfDeclared(rd.GetDataTypeName(i));
            }
            while (rd.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    object v;
                    // Mono.Data.Sqlite converts by the declared type and throws on a datetime it cannot
                    // parse (such as "12/14/2026 3:04:05 PM"); then the stored text is taken as it is.
                    try { v = rd.GetValue(i); }
                    catch { try { v = rd.GetString(i); } catch { v = null; } }
                    row[i] = v is DBNull ? null : v;
                }
                rs.Rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                ColKind k = declared[i] ?? KindOfValues(rs.Rows, i);
                if (k == ColKind.Int && rs.Rows.Exists(r => r[i] is long && ((long)r[i] > int.MaxValue || (long)r[i] < int.MinValue)))
                    k = ColKind.BigInt;
                rs.Kinds[i] = k;
                foreach (var row in rs.Rows) row[i] = Convert(row[i], k);
            }
            return rs;
        }

        // The SQL Server type of a column from its declared type (as written in the schema).
        static ColKind? KindOfDeclared(string t)
        {
            t = (t ?? "").ToUpperInvariant();
            if (t == "") return null;
            if (t.Contains("BIGINT")) return ColKind.BigInt;
            // BIT columns come back as Int values here, where SQL Server returns bit values.
            if (t.Contains("INT") || t == "BIT") return ColKind.Int;
            // Decimal, numeric and money columns come back as doubles here, where SQL Server
            // returns exact decimal or money values.
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") || t.Contains("DECIMAL") || t.Contains("NUMERIC") || t.Contains("MONEY")) return ColKind.Float;
            if (t.Contains("DATE") || t.Contains("TIME")) return ColKind.DateTime;
            return ColKind.NVarChar;
        }

        // An expression's type (COUNT(*), MAX(id), ...) from the values it gave.
        static ColKind KindOfValues(List<object[]> rows, int i)
        {
            bool any = false, allInt = true, allNum = true;
            foreach (var r in rows)
            {
                object v = r[i];
                if (v == null) continue;
                any = true;
                bool isInt = v is long || v is int || v is short || v is byte || v is bool;
                allInt &= isInt;
                allNum &= isInt || v is double || v is float || v is decimal;
            }
            return !any ? ColKind.NVarChar : allInt ? ColKind.Int : allNum ? ColKind.Float : ColKind.NVarChar;
        }

        static object Convert(object v, ColKind k)
        {
            if (v == null) return null;
            switch (k)
            {
                case ColKind.Int:
                case ColKind.BigInt:
                    // SQLite can keep text in an int column, so here blank text reads as 0 and
                    // other unparsable text reads as null, values that an SQL Server int column
                    // cannot hold.
                    if (v is string) { long l; if (((string)v).Trim() == "") return 0L; return long.TryParse((string)v, out l) ? (object)l : null; }
                    if (v is DateTime || v is byte[]) return null;
                    return System.Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case ColKind.Float:
                    if (v is string) { double d; if (((string)v).Trim() == "") return 0.0; return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : null; }
                    if (v is DateTime || v is byte[]) return null;
                    return System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case ColKind.DateTime:
                    if (v is DateTime) return v;
                    DateTime dt;
                    string s = v as string;
                    if (s != null && (DateTime.TryParse(s, EnUs, DateTimeStyles.AllowWhiteSpaces, out dt)
                                      || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt)))
                        return dt;
                    return null;
                default:
                    // Varbinary columns get no kind of their own, so their bytes come back as hex
                    // text here, where SQL Server returns binary data.
                    if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
                    if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    return System.Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        // Splits a batch on ';' (and on lines holding only GO) outside quotes, brackets and comments.
        public static List<string> SplitStatements(string sql)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                int end = SkipToken(sql, i);
                if (end == i + 1 && sql[i] == ';') { Flush(list, cur); i = end; continue; }
                if (end == i + 1 && (i == 0 || sql[i - 1] == '\n')
                    && Regex.IsMatch(sql.Substring(i), @"^[ \t]*GO[ \t]*(\r?\n|$)", RegexOptions.IgnoreCase))
                {
                    Flush(list, cur);
                    int nl = sql.IndexOf('\n', i);
                    i = nl < 0 ? sql.Length : nl + 1;
                    continue;
                }
                cur.Append(sql, i, end - i);
                i = end;
            }
            Flush(list, cur);
            return list;
        }

        static void Flush(List<string> list, StringBuilder cur)
        {
            string s = cur.ToString();
            cur.Clear();
            if (Regex.Replace(s, @"--[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline).Trim() != "") list.Add(s);
        }

        // The end of the token at i: a quoted string, [name], "name", a comment, or one character.
        static int SkipToken(string s, int i)
        {
            char c = s[i];
            if (c == '\'' || c == '"' || c == '[')
            {
                char close = c == '[' ? ']' : c;
                int j = i + 1;
                while (j < s.Length)
                {
                    if (s[j] == close)
                    {
                        if (j + 1 < s.Length && s[j + 1] == close) { j += 2; continue; }
                        return j + 1;
                    }
                    j++;
                }
                return s.Length;
            }
            if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { int nl = s.IndexOf('\n', i); return nl < 0 ? s.Length : nl; }
            if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); return e < 0 ? s.Length : e + 2; }
            return i + 1;
        }

        // T-SQL to SQLite, only what the project's SQL needs: N'...' literals, nvarchar(max), and in
        // CREATE TABLE an int IDENTITY primary key and case-insensitive text columns (SQL Server's default).
        public static string Translate(string sql)
        {
            var sb = new StringBuilder();
            var code = new StringBuilder();   // text outside literals and comments, pending rewrite
            bool create = Regex.IsMatch(WithoutLeadingComments(sql), @"^CREATE\s+TABLE\b", RegexOptions.IgnoreCase);
            int i = 0;
            while (i < sql.Length)
            {
                int end = SkipToken(sql, i);
                bool literal = end > i + 1 || sql[i] == '\'';
                if (literal)
                {
                    string tok = sql.Substring(i, end - i);
                    // N'...': drop the N when it stands alone before the quote.
                    if (tok[0] == '\'' && code.Length > 0 && (code[code.Length - 1] == 'N' || code[code.Length - 1] == 'n')
                        && (code.Length == 1 || !(char.IsLetterOrDigit(code[code.Length - 2]) || code[code.Length - 2] == '_' || code[code.Length - 2] == '@')))
                        code.Length--;
                    sb.Append(RewriteCode(code.ToString(), create));
                    code.Clear();
                    sb.Append(tok);
                }
                else code.Append(sql[i]);
                i = end;
            }
            sb.Append(RewriteCode(code.ToString(), create));
            return sb.ToString();
        }

        static string WithoutLeadingComments(string sql)
        {
            return Regex.Replace(sql, @"^(\s+|--[^\n]*|/\*.*?\*/)*", "", RegexOptions.Singleline);
        }

        static string RewriteCode(string code, bool create)
        {
            code = Regex.Replace(code, @"\b(n?varchar|varbinary)\s*\(\s*max\s*\)", "$1", RegexOptions.IgnoreCase);
            if (!create) return code;
            // The IDENTITY seed and increment are dropped, so numbering starts at 1 and steps by
            // 1, unlike SQL Server, which follows the values given, such as IDENTITY(100,5).
            code = Regex.Replace(code,
                @"\b(big)?int\s+(NOT\s+NULL\s+)?IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*(NOT\s+NULL\s+)?PRIMARY\s+KEY(\s+(NON)?CLUSTERED)?",
                "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            // SQLite's NOCASE folds only ASCII letters, so non-ASCII letters still compare by case
            // here, unlike SQL Server's case-insensitive collations.
            code = Regex.Replace(code, @"\b(n?varchar|n?char|n?text)\b(\s*\(\s*\d+\s*\))?",
                "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
            return code;
        }
    }
}
