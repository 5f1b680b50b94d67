// Stand-in for SQL Server: the database side. One SQLite database for all connections; the T-SQL that the
// program sends is split into statements, translated where SQLite differs, and run. Procedures are kept
// in the table __procs and run statement by statement with their arguments as parameters.
using System.Globalization;
using Microsoft.Data.Sqlite;

class Result
{
    public string[] Names;
    public char[] Types;
    public List<object[]> Rows = new List<object[]>();
    public long Count = -1;

    /// <summary>
    /// The scale reported for a decimal column is the largest scale among its values, or 0 when
    /// there are no rows; SQL Server reports the column's declared scale instead.
    /// </summary>
    public byte Scale(int c) =>
        (byte)Rows.Select(r => r[c] is decimal m ? (decimal.GetBits(m)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max();
}

class Token
{
    public char Kind; // w word, s string, n number, p @parameter, o operator
    public string Text;
    public string Up => Text.ToUpperInvariant();
    public override string ToString() => Text;
}

class Database
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "IF", "ELSE", "BEGIN", "END" };
    static readonly HashSet<string> Plain = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "WITH" };
    static long stamp;
    /// <summary>
    /// All data lives in one in-memory SQLite connection and is gone when the process ends, unlike
    /// SQL Server, which keeps it on disk.
    /// </summary>
    readonly SqliteConnection con = new SqliteConnection("Data Source=:memory:");

    public Database()
    {
        con.Open();
        con.CreateCollation("DT", (a, b) => TryDate(a, out var x) && TryDate(b, out var y) ? x.CompareTo(y) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
        con.CreateCollation("BIT", (a, b) => string.Compare(Bit(a), Bit(b), StringComparison.OrdinalIgnoreCase));
        // getdate here gives the local time as text in DateFormat, where SQL Server gives a
        // datetime value.
        con.CreateFunction("getdate", () => DateTime.Now.ToString(DateFormat));
        // object_id here gives the lower-cased name itself, or null, where SQL Server gives an
        // integer id; the sys_ views below use the same lower-cased names so the two match.
        con.CreateFunction("object_id", (string name) => name?.ToLowerInvariant());
        // Timestamp values come from one process-wide counter as plain integers, unlike SQL
        // Server's rowversion, which is an eight-byte binary value.
        con.CreateFunction("__ts", () => Interlocked.Increment(ref stamp));
        con.CreateFunction("datediff", (object[] a) => DateDiff((string)a[0], a[1], a[2]));
        con.CreateFunction("__convert", (object[] a) => ConvertTo((string)a[0], a[1], a.Length > 2 ? Convert.ToInt32(a[2]) : 0));
        Run(@"CREATE TABLE __procs(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT);
            CREATE VIEW sys_tables AS SELECT name COLLATE NOCASE AS name, lower(name) AS object_id FROM sqlite_master WHERE type = 'table' AND name NOT LIKE '\_\_%' ESCAPE '\' AND name NOT LIKE 'sqlite%';
            CREATE VIEW sys_columns AS SELECT c.name COLLATE NOCASE AS name, lower(t.name) AS object_id FROM sqlite_master t, pragma_table_info(t.name) c WHERE t.type = 'table';
            CREATE VIEW sys_indexes AS SELECT name COLLATE NOCASE AS name, lower(tbl_name) AS object_id FROM sqlite_master WHERE type = 'index';
            CREATE VIEW sys_procedures AS SELECT name FROM __procs;");
    }

    public void Execute(string sql, Dictionary<string, object> pars, List<Result> results)
    {
        var stmts = Split(Lex(sql));
        for (int i = 0; i < stmts.Count;) Run(stmts, ref i, pars, results, false);
    }

    public List<Result> Call(string name, List<object> args, List<Result> results)
    {
        // Only table renames and, with COLUMN as the third argument, column renames are handled;
        // SQL Server's sp_rename also renames indexes and other objects.
        if (name.Equals("SP_RENAME", StringComparison.OrdinalIgnoreCase))
        {
            string from = (string)args[0], to = (string)args[1];
            int dot = from.IndexOf('.');
            if (args.Count > 2 && "COLUMN".Equals(args[2] as string, StringComparison.OrdinalIgnoreCase))
                Run($"ALTER TABLE [{from[..dot]}] RENAME COLUMN [{from[(dot + 1)..]}] TO [{to}]");
            else
                Run($"ALTER TABLE [{from}] RENAME TO [{to}]");
            return results;
        }
        var proc = Query("SELECT params, body FROM __procs WHERE name = @n", new Dictionary<string, object> { ["@n"] = name });
        if (proc.Rows.Count == 0) throw new Exception($"Could not find stored procedure '{name}'.");
        var names = ((string)proc.Rows[0][0]).Split(',', StringSplitOptions.RemoveEmptyEntries);
        var pars = new Dictionary<string, object>();
        // Arguments bind by position only, and a missing one becomes NULL; SQL Server also binds
        // by name and rejects a missing parameter that has no default.
        for (int i = 0; i < names.Length; i++) pars[names[i]] = i < args.Count ? args[i] : DBNull.Value;
        Execute((string)proc.Rows[0][1], pars, results);
        return results;
    }

    // One statement, or an IF / BEGIN … END block with what it governs; skip runs nothing.
    void Run(List<List<Token>> stmts, ref int i, Dictionary<string, object> pars, List<Result> results, bool skip)
    {
        var st = stmts[i++];
        string kw = st[0].Up;
        if (kw == "BEGIN")
        {
            while (i < stmts.Count && stmts[i][0].Up != "END") Run(stmts, ref i, pars, results, skip);
            i++;
        }
        else if (kw == "IF")
        {
            bool cond = !skip && Convert.ToInt64(Query("SELECT CASE WHEN " + Translate(st.Skip(1).ToList()) + " THEN 1 ELSE 0 END", pars).Rows[0][0]) == 1;
            Run(stmts, ref i, pars, results, skip || !cond);
            if (i < stmts.Count && stmts[i][0].Up == "ELSE")
            {
                if (stmts[i].Count == 1) i++;
                else stmts[i].RemoveAt(0);
                Run(stmts, ref i, pars, results, skip || cond);
            }
        }
        else if (!skip) Statement(st, pars, results);
    }

    void Statement(List<Token> t, Dictionary<string, object> pars, List<Result> results)
    {
        string kw = t[0].Up, second = t.Count > 1 ? t[1].Up : "";
        if ((kw == "CREATE" || kw == "ALTER") && second.StartsWith("PROC"))
        {
            int asAt = t.FindIndex(x => x.Up == "AS");
            // Only the parameter names are kept; their types and defaults are dropped, unlike SQL
            // Server, which checks and applies them.
            var names = string.Join(",", t.Take(asAt).Where(x => x.Kind == 'p').Select(x => x.Text.ToLowerInvariant()));
            var body = string.Join(" ", t.Skip(asAt + 1));
            var p = new Dictionary<string, object> { ["@n"] = t[2].Text, ["@p"] = names, ["@b"] = body };
            if (kw == "CREATE") Query("INSERT INTO __procs VALUES(@n, @p, @b)", p);
            else if (Query("UPDATE __procs SET params = @p, body = @b WHERE name = @n", p).Count == 0)
                throw new Exception($"Cannot find the object '{t[2].Text}'.");
            results.Add(new Result());
        }
        else if (kw == "DROP" && second.StartsWith("PROC"))
        {
            if (Query("DELETE FROM __procs WHERE name = @n", new Dictionary<string, object> { ["@n"] = t[2].Text }).Count == 0)
                throw new Exception($"Cannot drop the procedure '{t[2].Text}'.");
            results.Add(new Result());
        }
        else if (kw == "EXEC" || kw == "EXECUTE" || !Plain.Contains(kw))
        {
            int from = kw.StartsWith("EXEC") ? 2 : 1;
            var args = new List<object>();
            for (int k = from; k < t.Count; k++)
            {
                if (t[k].Text == ",") continue;
                bool neg = t[k].Text == "-";
                var a = t[neg ? ++k : k];
                args.Add(a.Kind == 's' ? a.Text[1..^1].Replace("''", "'") : a.Kind == 'n' ? Number((neg ? "-" : "") + a.Text)
                    : a.Kind == 'p' ? pars[a.Text.ToLowerInvariant()] : DBNull.Value);
            }
            Call(t[from - 1].Text, args, results);
        }
        else if (kw == "CREATE" && second == "TABLE")
        {
            string table = t[2].Text;
            var defs = Parts(t, 4, t.Count - 1).Select(Column);
            Run($"CREATE TABLE {table} ({string.Join(", ", defs)})");
            Stamps(table);
            results.Add(new Result());
        }
        else if (kw == "ALTER" && second == "TABLE")
        {
            string table = t[2].Text, action = t[3].Up;
            var rest = t.Skip(action == "ADD" ? 4 : 5).ToList();
            if (action == "ADD")
                Run($"ALTER TABLE {table} ADD COLUMN {Column(rest)}");
            else if (action == "ALTER")
            {
                // SQLite can't change a column's type in place: the column is made anew (last) and its values copied.
                string col = rest[0].Text;
                Run($"ALTER TABLE {table} RENAME COLUMN {col} TO __old; ALTER TABLE {table} ADD COLUMN {Column(rest)}; " +
                    $"UPDATE {table} SET {col} = __old; ALTER TABLE {table} DROP COLUMN __old");
            }
            else
                Run($"ALTER TABLE {table} DROP COLUMN {rest[0].Text}");
            Stamps(table);
            results.Add(new Result());
        }
        else if (kw == "ALTER" && second == "INDEX")
        {
            Run("REINDEX " + (t[2].Up == "ALL" ? t[4].Text : t[2].Text));
            results.Add(new Result());
        }
        else if (kw == "DROP" && second == "INDEX")
            results.Add(Query("DROP INDEX " + t[^1].Text, pars));
        else
        {
            if (kw == "DELETE" && second != "FROM") t.Insert(1, new Token { Kind = 'w', Text = "FROM" });
            var r = Query(Translate(t), pars);
            if (kw == "CREATE" || kw == "DROP") r.Count = -1;
            results.Add(r);
        }
    }

    // A column definition in SQL Server types, as SQLite keeps it: IDENTITY becomes the rowid, bit and dates keep
    // their text and compare through the BIT and DT collations, strings compare without case.
    string Column(List<Token> d)
    {
        string name = d[0].Text, type = d[1].Text.ToLowerInvariant();
        if (d.Any(x => x.Up == "IDENTITY")) return name + " INTEGER PRIMARY KEY AUTOINCREMENT";
        int end = 2;
        if (d.Count > 2 && d[2].Text == "(") end = d.FindIndex(x => x.Text == ")") + 1;
        string size = string.Concat(d.Skip(2).Take(end - 2));
        if (size.Equals("(max)", StringComparison.OrdinalIgnoreCase)) size = "";
        string rest = Translate(d.Skip(end).ToList());
        if (type == "bit") return $"{name} bit text COLLATE BIT {rest}";
        if (type.Contains("date")) return $"{name} {type} text COLLATE DT {rest}";
        if (type.Contains("char") || type.EndsWith("text")) return $"{name} {type}{size} COLLATE NOCASE {rest}";
        return $"{name} {type}{size} {rest}";
    }

    // A timestamp column gets a new, larger number on every insert and update of its row.
    void Stamps(string table)
    {
        var cols = Query($"SELECT name FROM pragma_table_info('{table.Trim('[', ']')}') WHERE type LIKE 'timestamp%'", null);
        foreach (var c in cols.Rows.Select(r => (string)r[0]))
            foreach (var ev in new[] { "INSERT", "UPDATE" })
                Run($"CREATE TRIGGER IF NOT EXISTS [__ts_{table.Trim('[', ']')}_{c}_{ev}] AFTER {ev} ON {table} BEGIN UPDATE {table} SET [{c}] = __ts() WHERE rowid = NEW.rowid; END");
    }

    // T-SQL spellings that SQLite lacks: sys.X, ISNULL, SCOPE_IDENTITY, CONVERT(type, …), DATEDIFF(ss, …),
    // TOP n, and INSERT INTO T(cols)(SELECT …).
    static string Translate(List<Token> t)
    {
        var o = new List<string>();
        string limit = null;
        int depth = 0, skipClose = -1;
        for (int i = 0; i < t.Count; i++)
        {
            string u = t[i].Up, next = i + 1 < t.Count ? t[i + 1].Up : "";
            if (u == "(") depth++;
            if (u == ")" && --depth == skipClose) { skipClose = -1; continue; }
            if (u == "(" && next == "SELECT" && t[0].Up == "INSERT" && depth == 1) { skipClose = 0; continue; }
            if (t[i].Kind == 'p') o.Add(t[i].Text.ToLowerInvariant());
            else if (t[i].Kind != 'w') o.Add(t[i].Text);
            else if (u == "SYS" && next == ".") { o.Add("sys_" + t[i + 2].Text); i += 2; }
            else if (u == "ISNULL" && next == "(") o.Add("IFNULL");
            else if (u == "SCOPE_IDENTITY") o.Add("last_insert_rowid");
            else if ((u == "CONVERT" || u == "DATEDIFF") && next == "(")
            {
                o.Add((u == "CONVERT" ? "__convert" : "datediff") + "('" + t[i + 2].Text + "',");
                i += 3;
                if (t[i].Text == "(") i = t.FindIndex(i, x => x.Text == ")") + 1;
                depth++;
            }
            else if (u == "TOP" && depth == 0) limit = t[++i].Text;
            else o.Add(t[i].Text);
        }
        return string.Join(" ", o) + (limit != null ? " LIMIT " + limit : "");
    }

    static List<Token> Lex(string s)
    {
        var list = new List<Token>();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            int start = i;
            char kind = 'o';
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'') start = ++i;
            if (s[i] == '\'')
            {
                kind = 's';
                for (i++; i < s.Length; i++)
                    if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i++; else break; }
                i++;
            }
            else if (c == '[') { kind = 'w'; i = s.IndexOf(']', i) + 1; }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                kind = c == '@' ? 'p' : 'w';
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || "_@#$".Contains(s[i]))) i++;
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                kind = 'n';
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
            }
            else i += i + 1 < s.Length && (s.Substring(i, 2) is "!=" or "<>" or "<=" or ">=" or "||") ? 2 : 1;
            list.Add(new Token { Kind = kind, Text = s[start..i] });
        }
        return list;
    }

    // Statements end at ';' or where the next one starts; a procedure's definition takes the rest of the batch.
    static List<List<Token>> Split(List<Token> tokens)
    {
        var stmts = new List<List<Token>>();
        var cur = new List<Token>();
        int depth = 0, cases = 0;
        for (int i = 0; i < tokens.Count; i++)
        {
            var tk = tokens[i];
            string u = tk.Kind == 'w' || tk.Kind == 'o' ? tk.Up : "";
            if (cur.Count == 1 && (cur[0].Up == "CREATE" || cur[0].Up == "ALTER") && u.StartsWith("PROC"))
            {
                cur.AddRange(tokens.Skip(i));
                break;
            }
            if (u == "(") depth++;
            if (u == ")") depth--;
            if (u == "CASE") cases++;
            bool inCase = cases > 0 && (u == "END" ? cases-- > 0 : u == "ELSE");
            bool starts = depth == 0 && !inCase && Starts.Contains(u) && cur.Count > 0
                && !(u == "SELECT" && cur[0].Up == "INSERT" && !cur.Any(x => x.Up == "VALUES"))
                && !((u == "ALTER" || u == "DROP") && cur[0].Up == "ALTER");
            if (u == ";" || starts)
            {
                if (cur.Count > 0) stmts.Add(cur);
                cur = new List<Token>();
                if (u == ";") continue;
            }
            cur.Add(tk);
        }
        if (cur.Count > 0) stmts.Add(cur);
        return stmts;
    }

    // The comma-separated parts of tokens[from..to) at the outer level.
    static List<List<Token>> Parts(List<Token> t, int from, int to)
    {
        var parts = new List<List<Token>> { new List<Token>() };
        int depth = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].Text == "(") depth++;
            if (t[i].Text == ")") depth--;
            if (t[i].Text == "," && depth == 0) parts.Add(new List<Token>());
            else parts[^1].Add(t[i]);
        }
        return parts;
    }

    void Run(string sql)
    {
        using var cmd = con.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    Result Query(string sql, Dictionary<string, object> pars)
    {
        using var cmd = con.CreateCommand();
        cmd.CommandText = sql;
        if (pars != null)
            foreach (var p in pars.Where(p => sql.Contains(p.Key, StringComparison.OrdinalIgnoreCase)))
                cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
        using var r = cmd.ExecuteReader();
        var res = new Result();
        if (r.FieldCount == 0) { res.Count = r.RecordsAffected; return res; }
        int n = r.FieldCount;
        res.Names = Enumerable.Range(0, n).Select(r.GetName).ToArray();
        var decl = new string[n];
        for (int c = 0; c < n; c++)
            try { decl[c] = r.GetDataTypeName(c); } catch (InvalidOperationException) { }
        while (r.Read())
        {
            if (res.Rows.Count == 0)
                for (int c = 0; c < n; c++) decl[c] ??= r.GetDataTypeName(c);
            var row = new object[n];
            r.GetValues(row);
            res.Rows.Add(row);
        }
        res.Types = new char[n];
        for (int c = 0; c < n; c++)
        {
            res.Types[c] = TypeOf(decl[c], res.Rows.Select(x => x[c]).ToList());
            foreach (var row in res.Rows) row[c] = Value(row[c], res.Types[c]);
        }
        res.Count = res.Rows.Count;
        return res;
    }

    // The SQL Server type of a result column: from its declared type, else from its values.
    static char TypeOf(string decl, List<object> values)
    {
        string d = decl?.Split(' ')[0].ToLowerInvariant();
        if (decl is null or "INTEGER" or "REAL" or "TEXT" or "BLOB")
            return values.Any(v => v is string || v is byte[]) ? 's' : values.Any(v => v is double) ? 'f'
                : values.OfType<long>().Any(v => v > int.MaxValue || v < int.MinValue) ? 'l' : 'i';
        return d switch
        {
            "int" or "smallint" or "tinyint" => 'i',
            "bigint" or "timestamp" or "rowversion" => 'l',
            "bit" => 'b',
            "decimal" or "numeric" or "money" or "smallmoney" => 'm',
            "float" or "real" => 'f',
            _ => d.Contains("date") ? 'd' : 's',
        };
    }

    static object Value(object v, char type)
    {
        if (v is DBNull || v == null) return DBNull.Value;
        string s = Convert.ToString(v, Inv);
        switch (type)
        {
            case 'i': return v is string ? int.Parse(s, Inv) : Convert.ToInt32(v, Inv);
            case 'l': return v is string ? long.Parse(s, Inv) : Convert.ToInt64(v, Inv);
            case 'b': return Bit(s) == "1";
            case 'm': return Convert.ToDecimal(v, Inv);
            case 'f': return Convert.ToDouble(v, Inv);
            case 'd': return DateTime.Parse(s, Inv);
            default: return v is byte[] b ? Convert.ToBase64String(b) : s;
        }
    }

    static string Bit(string s) => s.Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : s.Equals("false", StringComparison.OrdinalIgnoreCase) ? "0" : s;

    static bool TryDate(object v, out DateTime d)
    {
        d = default;
        return v is string s && DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
    }

    static object Number(string s) => s.Contains('.') ? double.Parse(s, Inv) : long.Parse(s, Inv);

    static object DateDiff(string unit, object a, object b)
    {
        // Only the seconds unit ss is accepted; SQL Server's DATEDIFF also takes units such as
        // year, month, day, hour and minute.
        if (!unit.Equals("ss", StringComparison.OrdinalIgnoreCase)) throw new Exception($"'{unit}' is not a recognized datediff option.");
        if (!TryDate(a, out var x) || !TryDate(b, out var y)) return null;
        return y.Ticks / TimeSpan.TicksPerSecond - x.Ticks / TimeSpan.TicksPerSecond;
    }

    static object ConvertTo(string type, object v, int style)
    {
        if (v is DBNull || v == null) return null;
        string s = Convert.ToString(v, Inv);
        // Targets ending in int give a whole number and every other target gives the value's text,
        // with style 101 turning a date into MM/dd/yyyy and all other styles ignored; SQL Server
        // converts to the named type and honours many more styles.
        if (type.EndsWith("int", StringComparison.OrdinalIgnoreCase)) return v is long ? v : (long)Convert.ToDecimal(v, Inv);
        return style == 101 && TryDate(v, out var d) ? d.ToString("MM/dd/yyyy", Inv) : s;
    }
}
