// Stands in for SQL Server: one client session, running its batches, RPCs and bulk loads on PostgreSQL.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlStandIn;

sealed class Session(TdsPipe pipe)
{
    sealed record ColMeta(string Name, string Ts, string Pg, bool Ident);
    sealed class Return(object v) : Exception { public object V = v; }
    sealed class Break(bool cont) : Exception { public bool Cont = cont; }

    static int ddl;
    static readonly ConcurrentDictionary<uint, (int ver, Dictionary<int, ColMeta> cols)> meta = new();

    readonly TdsOut o = new();
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    uint tdsVersion = 0x74000004;
    public string Catalog = "master", LastError;
    Dictionary<string, object> vars = [];
    Dictionary<string, string> types = [];
    readonly HashSet<string> identityInsert = [];
    Dictionary<string, string> spelling;
    int spellVer = -1, depth, rowcount, txid;
    bool nocount, fmtonly, dateFormat;
    string loginDb;
    (string table, List<string> cols)? bulk;

    static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    // ---- connection and login ----

    public bool Open(string db, bool create)
    {
        pg ??= Program.Open();
        if (create) Pg($"CREATE SCHEMA IF NOT EXISTS {Tsql.Q(db)}");
        if (Scalar("SELECT 1 FROM pg_namespace WHERE nspname = " + Tsql.Lit(db.ToLowerInvariant())) == null) return false;
        Pg($"SET search_path = {Tsql.Q(db)}, tsql; SET DateStyle = 'ISO, MDY'");
        Catalog = db;
        return true;
    }

    public void Run()
    {
        try
        {
            var m = pipe.Read();
            if (m?.type != 0x12) return;
            byte[] pre = [0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2, 0, 0];
            pipe.Send(4, pre);
            m = pipe.Read();
            if (m?.type != 0x10) return;
            var (ver, size, user, pwd, db) = TdsIn.Login(m.Value.data);
            tdsVersion = Math.Min(ver, 0x74000004u);
            if (!Is(user.TrimEnd(), Program.User) || pwd != Program.Password)
            {
                o.Message(18456, 14, $"Login failed for user '{user}'.");
                o.Done(2, 0, 0);
                pipe.Send(4, o.Take());
                return;
            }
            if (db == "") db = "master";
            if (!Open(db, false))
            {
                o.Message(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
                o.Message(18456, 14, $"Login failed for user '{user}'.");
                o.Done(2, 0, 0);
                pipe.Send(4, o.Take());
                return;
            }
            loginDb = db;
            size = Math.Clamp(size, 512, 32767);
            o.Env(1, db, "master");
            o.EnvBytes(7, TdsOut.Collation, []);
            o.Env(2, "us_english", "");
            o.LoginAck(tdsVersion);
            o.Env(4, size.ToString(), "4096");
            o.Done(0, 0, 0);
            pipe.Send(4, o.Take());
            pipe.PacketSize = size;
            while ((m = pipe.Read()) != null)
            {
                var (type, status, data) = m.Value;
                if ((status & 0x18) != 0) Reset();
                int start = tdsVersion >= 0x72000000 && type is 1 or 3 or 14 ? BitConverter.ToInt32(data, 0) : 0;
                try
                {
                    switch (type)
                    {
                        case 1: Batch(Encoding.Unicode.GetString(data, start, data.Length - start)); break;
                        case 3: Rpc(new TdsIn(data, start)); break;
                        case 7: BulkLoad(new TdsIn(data)); break;
                        case 14: Tm(new TdsIn(data, start)); break;
                        case 6: o.Done(0x20, 0, 0); break;
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    Error(e);
                    o.Done(2, 0, 0);
                }
                pipe.Send(4, o.Take());
            }
        }
        catch (IOException) { }
        finally { pg?.Dispose(); }
    }

    void Reset()
    {
        if (tx != null) { tx.Rollback(); tx = null; }
        identityInsert.Clear();
        nocount = fmtonly = false;
        if (Catalog != loginDb || dateFormat) { Open(loginDb, false); dateFormat = false; }
    }

    // ---- errors ----

    void Error(Exception e)
    {
        var (n, cls, msg) = e switch
        {
            TsqlError t => (t.Number, t.Class, t.Message),
            PostgresException p => Map(p),
            _ => (50000, 16, e.Message)
        };
        LastError = $"Msg {n}, Level {cls}: {msg}";
        if (pipe != null) Console.Error.WriteLine($"{Catalog}: {LastError} [{lastSql}]");
        o.Message(n, cls, msg);
    }

    (int, int, string) Map(PostgresException p)
    {
        string Q1() { var m = Regex.Match(p.MessageText, "\"([^\"]+)\""); return m.Success ? m.Groups[1].Value : ""; }
        // Every unique violation is reported as error 2627 with PRIMARY KEY wording. SQL Server
        // uses UNIQUE KEY wording for unique constraints and error 2601 for unique indexes.
        // Out-of-range numbers get 241, where SQL Server raises 8115 for arithmetic overflow.
        return p.SqlState switch
        {
            "42703" => (207, 16, $"Invalid column name '{W(Regex.Match(p.MessageText, @"column ""?([^"" ]+)""?( of relation ""[^""]+"")? does not exist").Groups[1].Value.Split('.').Last())}'."),
            "42P01" => (208, 16, $"Invalid object name '{W(Q1())}'."),
            "428C9" => (544, 16, $"Cannot insert explicit value for identity column in table '{W(Regex.Match(lastSql, "INSERT INTO \"([^\"]+)\"").Groups[1].Value)}' when IDENTITY_INSERT is set to OFF."),
            "23505" => (2627, 14, $"Violation of PRIMARY KEY constraint '{p.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{p.TableName}'."),
            "23502" => (515, 16, $"Cannot insert the value NULL into column '{p.ColumnName}', table '{p.TableName}'; column does not allow nulls. INSERT fails."),
            "23503" => (547, 16, $"The statement conflicted with the FOREIGN KEY constraint \"{p.ConstraintName}\"."),
            "22P02" or "22007" or "22008" or "22003" => (241, 16, "Conversion failed: " + p.MessageText),
            "22012" => (8134, 16, "Divide by zero error encountered."),
            "42P07" => (2714, 16, $"There is already an object named '{W(Q1())}' in the database."),
            "42P06" => (1801, 16, $"Database '{Q1()}' already exists. Choose a different database name."),
            "42701" => (2705, 16, "Column names in each table must be unique. " + p.MessageText),
            "42601" => (102, 15, "Incorrect syntax: " + p.MessageText),
            _ => (50000, 16, p.MessageText)
        };
    }

    Dictionary<string, string> written = [];
    string W(string n) => written.GetValueOrDefault(n, n);

    // ---- PostgreSQL ----

    string lastSql = "";

    void Pg(string sql, Action<NpgsqlCommand> act = null)
    {
        lastSql = sql;
        using var cmd = new NpgsqlCommand(sql, pg, tx);
        act ??= c => c.ExecuteNonQuery();
        if (tx == null) { act(cmd); return; }
        tx.Save("s");
        try { act(cmd); tx.Release("s"); }
        catch { tx.Rollback("s"); throw; }
    }

    List<object[]> Rows(string sql)
    {
        List<object[]> rows = null;
        Pg(sql, c =>
        {
            using var r = c.ExecuteReader();
            rows = Read(r);
        });
        return rows;
    }

    static List<object[]> Read(NpgsqlDataReader r)
    {
        var rows = new List<object[]>();
        while (r.Read()) { var v = new object[r.FieldCount]; r.GetValues(v); rows.Add(v); }
        return rows;
    }

    object Scalar(string sql)
    {
        var r = Rows(sql);
        return r.Count == 0 || r[0][0] is DBNull ? null : r[0][0];
    }

    Dictionary<int, ColMeta> Meta(uint oid)
    {
        if (meta.TryGetValue(oid, out var m) && m.ver == ddl) return m.cols;
        int v = ddl;
        var cols = new Dictionary<int, ColMeta>();
        foreach (var r in Rows($"SELECT a.attnum::int, a.attname::text, coalesce(col_description(a.attrelid, a.attnum), ''), format_type(a.atttypid, a.atttypmod), a.attidentity <> '' FROM pg_attribute a WHERE a.attrelid = {oid} AND a.attnum > 0 AND NOT a.attisdropped ORDER BY 1"))
        {
            var d = ((string)r[2]).Split('|');
            cols[(int)r[0]] = new ColMeta(d.Length > 1 ? d[0] : (string)r[1], d.Length > 1 ? d[1] : null, (string)r[1], (bool)r[4]);
        }
        meta[oid] = (v, cols);
        return cols;
    }

    List<(string col, string ts, bool ident)> Table(string name)
    {
        var oid = Scalar($"SELECT to_regclass({Tsql.Lit(Tsql.Q(name))})::oid");
        return oid == null ? null : Meta((uint)oid).Values.Select(c => (c.Name, c.Ts, c.Ident)).ToList();
    }

    string Global(string n) => n switch
    {
        "identity" => "scope_identity()",
        "rowcount" => rowcount.ToString(),
        "trancount" => tx == null ? "0" : "1",
        "error" => "0",
        "spid" => pg.ProcessID.ToString(),
        "version" => Tsql.Lit("Microsoft SQL Server 2019 (stand-in on PostgreSQL)"),
        "servername" => Tsql.Lit("standin"),
        _ => throw new TsqlError(137, $"Must declare the scalar variable \"@@{n}\".")
    };

    object Var(string n) => vars.TryGetValue(n, out var v) ? v : throw new TsqlError(137, $"Must declare the scalar variable \"{n}\".");

    Tr T(List<Tok> toks) => new(toks, Var, Global, Table) { IdentityInsert = identityInsert };
    string X(List<Tok> toks) => T(toks).Expr(0, toks.Count);

    // Runs translated SQL and sends what it gives, as SQL Server would: result sets, or the rows affected.
    void Run(string sql, Tr tr = null, bool isDdl = false)
    {
        var sets = new List<(IReadOnlyList<Npgsql.Schema.NpgsqlDbColumn> cols, List<object[]> rows)>();
        int affected = -1;
        Pg(sql, c =>
        {
            using var r = c.ExecuteReader();
            do
            {
                if (r.FieldCount == 0) continue;
                var cols = r.GetColumnSchema();
                sets.Add((cols, Read(r)));
            } while (r.NextResult());
            affected = r.RecordsAffected;
        });
        if (isDdl) Interlocked.Increment(ref ddl);
        byte tok = (byte)(depth > 0 ? 0xFF : 0xFD);
        foreach (var (cs, rows) in sets)
        {
            var cols = cs.Select((c, i) => Column(c, i, rows, tr)).ToList();
            o.ColMetadata(cols);
            if (!fmtonly) foreach (var row in rows) o.Row(cols, row);
            rowcount = fmtonly ? 0 : rows.Count;
            o.Done(nocount ? 1 : 0x11, 0xC1, rowcount, tok);
        }
        if (sets.Count == 0)
        {
            rowcount = Math.Max(affected, 0);
            o.Done(affected >= 0 && !nocount && !isDdl ? 0x11 : 1, 0xC3, rowcount, tok);
        }
    }

    Col Column(Npgsql.Schema.NpgsqlDbColumn c, int i, List<object[]> rows, Tr tr)
    {
        var m = c.TableOID != 0 && c.ColumnAttributeNumber > 0 ? Meta(c.TableOID).GetValueOrDefault((int)c.ColumnAttributeNumber) : null;
        string n = c.ColumnName;
        var col = new Col { Identity = m?.Ident ?? false, Table = m != null ? "t" : "" };
        if (tr != null && tr.Aliases.TryGetValue(n, out var a)) col.Name = a;
        else if (m != null && m.Pg == n) col.Name = m.Name;
        else if (n == "?column?") col.Name = "";
        else col.Name = Spelling(n) ?? n;
        string ts = m?.Ts;
        if (ts != null)
        {
            string b = ts.Split('(')[0];
            var args = ts.Contains('(') ? ts[(b.Length + 1)..^1].Split(',') : [];
            col.K = b switch
            {
                "bit" => Kind.Bit, "tinyint" => Kind.I1, "smallint" => Kind.I2, "int" => Kind.I4, "bigint" => Kind.I8,
                "numeric" => Kind.Dec, "float" => Kind.F8, "real" => Kind.F4, "datetime" or "date" or "time" => Kind.DT,
                "image" => Kind.Image, "uniqueidentifier" => Kind.Guid, _ => args.Length > 0 && args[0] != "max" ? Kind.NVar : Kind.NMax
            };
            if (col.K == Kind.Dec) { col.Prec = byte.Parse(args[0]); col.Scale = byte.Parse(args[1]); }
            if (col.K == Kind.NVar) col.Len = int.Parse(args[0]);
            return col;
        }
        col.K = c.TypeOID switch
        {
            21 => Kind.I2, 23 or 26 => Kind.I4, 20 => Kind.I8, 1700 => Kind.Dec, 16 => Kind.Bit, 700 => Kind.F4, 701 => Kind.F8,
            1114 or 1184 or 1082 or 1083 => Kind.DT, 17 => Kind.Image, 2950 => Kind.Guid,
            _ => rows.Any(r => r[i] is string s && s.Length > 4000) ? Kind.NMax : Kind.NVar
        };
        if (col.K == Kind.Dec)
        {
            col.Prec = (byte)(c.NumericPrecision ?? 38);
            col.Scale = (byte)(c.NumericScale ?? rows.Select(r => r[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max());
        }
        return col;
    }

    // Declared spelling of a column name that comes back without its table (UNION, derived tables).
    string Spelling(string n)
    {
        if (spellVer != ddl || spelling == null)
        {
            spellVer = ddl;
            spelling = [];
            foreach (var r in Rows("SELECT split_part(d.description, '|', 1) FROM pg_description d JOIN pg_class c ON c.oid = d.objoid AND d.classoid = 'pg_class'::regclass JOIN pg_namespace s ON s.oid = c.relnamespace WHERE s.nspname = current_schema() AND d.objsubid > 0"))
                spelling.TryAdd(((string)r[0]).ToLowerInvariant(), (string)r[0]);
        }
        return spelling.GetValueOrDefault(n);
    }

    // ---- batches and statements ----

    static readonly Regex InsertBulk = new(@"^\s*insert\s+bulk\s+", RegexOptions.IgnoreCase);

    public void Batch(string sql)
    {
        LastError = null;
        vars = []; types = [];
        try
        {
            if (InsertBulk.IsMatch(sql))
            {
                var t = Tsql.Lex(InsertBulk.Replace(sql, ""));
                int i = 0;
                string n = Tr.Name(t, ref i);
                bulk = (n, Tsql.Split(t, i + 1, Tsql.Match(t, i)).Select(c => c[0].V).ToList());
            }
            else
            {
                var m = Regex.Match(sql, @"^\s*\{\s*call\s+([^\s(]+)\s*(?:\((.*)\))?\s*\}\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (m.Success) sql = "EXEC " + m.Groups[1].Value + " " + m.Groups[2].Value;
                foreach (var s in Tsql.Parse(sql)) Exec(s);
            }
            o.Done(0, 0, 0);
        }
        catch (Exception e) when (e is not IOException)
        {
            if (e is Return or Break) o.Done(0, 0, 0);
            else { Error(e); o.Done(2, 0, 0); }
        }
        if (pipe == null) o.Take();
    }

    void Exec(St s)
    {
        switch (s.Kind)
        {
            case "IF":
                if (Cond(s.Toks)) Exec(s.Body[0]); else if (s.Else != null) Exec(s.Else);
                break;
            case "WHILE":
                while (Cond(s.Toks))
                {
                    try { Exec(s.Body[0]); }
                    catch (Break b) { if (!b.Cont) break; }
                }
                break;
            case "BLOCK": foreach (var x in s.Body) Exec(x); break;
            case "TRY":
                try { foreach (var x in s.Body) Exec(x); }
                catch (Exception e) when (e is TsqlError or PostgresException) { if (s.Else != null) Exec(s.Else); }
                break;
            case "PROC": CreateProc(s); break;
            default: Plain(s.Toks); break;
        }
    }

    bool Cond(List<Tok> t) => Convert.ToInt32(Scalar("SELECT CASE WHEN " + X(t) + " THEN 1 ELSE 0 END")) == 1;

    void Plain(List<Tok> t)
    {
        string w0 = t[0].U, w1 = t.Count > 1 && t[1].K == K.Word ? t[1].V.ToUpperInvariant() : "";
        var rest = t.Skip(1).ToList();
        foreach (var x in t.Where(x => x.Ident)) written[x.V.ToLowerInvariant()] = x.V;
        switch (w0)
        {
            case "DECLARE":
                foreach (var d in Tsql.Split(t, 1, t.Count))
                {
                    int i = d[1].U == "AS" ? 2 : 1;
                    string pgType = Tsql.Type(d, ref i).pg;
                    types[d[0].V] = pgType;
                    vars[d[0].V] = i < d.Count && d[i].T == "=" ? Scalar($"SELECT CAST(({X(d.Skip(i + 1).ToList())}) AS {pgType})") : null;
                }
                return;
            case "SET": Set(t); return;
            case "EXEC": case "EXECUTE": ExecProc(t); return;
            case "PRINT":
                o.Message(0, 0, Convert.ToString(Scalar("SELECT " + X(rest))) ?? "", info: true);
                return;
            case "RETURN": throw new Return(rest.Count > 0 ? Scalar("SELECT " + X(rest)) : 0);
            case "BREAK": case "CONTINUE": throw new Break(w0 == "CONTINUE");
            case "USE":
                {
                    string old = Catalog, db = rest[0].V;
                    if (!Open(db, false)) throw new TsqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
                    o.Env(1, db, old);
                    return;
                }
            case "BEGIN": TxBegin(); return;
            case "COMMIT": TxEnd(true); return;
            case "ROLLBACK": TxEnd(false); return;
            case "RAISERROR":
                {
                    var a = Tsql.Split(t, 2, Tsql.Match(t, 1));
                    // RAISERROR always throws here and uses only the message and severity. SQL
                    // Server fills in printf-style arguments, takes the state, and at severity 10
                    // or below only sends an informational message and goes on with the batch.
                    throw new TsqlError(50000, Convert.ToString(Scalar("SELECT " + X(a[0]))), a.Count > 1 ? Convert.ToInt32(Scalar("SELECT " + X(a[1]))) : 16);
                }
        }
        if (w1 == "DATABASE" && w0 is "CREATE" or "DROP")
        {
            string db = t[2].V.ToLowerInvariant();
            Run(w0 == "CREATE" ? $"CREATE SCHEMA {Tsql.Q(db)}" : $"DROP SCHEMA {Tsql.Q(db)} CASCADE; DELETE FROM tsql.procs WHERE sch = {Tsql.Lit(db)}", null, true);
            return;
        }
        var tr = T(t);
        if (w0 == "CREATE" && w1 == "TABLE") { Run(tr.CreateTable(), tr, true); return; }
        if (w0 == "CREATE" && w1 is "INDEX" or "UNIQUE" or "CLUSTERED" or "NONCLUSTERED") { Run(tr.CreateIndex(), tr, true); return; }
        if (w0 == "ALTER" && w1 == "TABLE") { Run(tr.AlterTable(), tr, true); return; }
        if (w0 == "DROP" && w1 == "INDEX") { Run(tr.DropIndex(), tr, true); return; }
        if (w0 == "DROP" && w1 is "PROC" or "PROCEDURE")
        {
            int i = t.Count > 3 && t[2].U == "IF" ? 4 : 2;
            string n = Tr.Name(t, ref i).ToLowerInvariant();
            int gone = Convert.ToInt32(Scalar($"WITH d AS (DELETE FROM tsql.procs WHERE sch = current_schema() AND name = {Tsql.Lit(n)} RETURNING 1) SELECT count(*) FROM d"));
            if (gone == 0 && i == 2) throw new TsqlError(3701, $"Cannot drop the procedure '{n}', because it does not exist or you do not have permission.");
            o.Done(1, 0, 0, (byte)(depth > 0 ? 0xFF : 0xFD));
            return;
        }
        if (w0 == "SELECT" && t.Count > 2 && t[1].K == K.Var && t[2].T == "=") { SelectAssign(t); return; }
        if (fmtonly && w0 is not ("SELECT" or "WITH")) return;
        Run(tr.Statement(), tr, w0 is "CREATE" or "ALTER" or "DROP");
    }

    void Set(List<Tok> t)
    {
        if (t[1].K == K.Var)
        {
            string n = t[1].V, op = t[2].T;
            var e = X(t.Skip(3).ToList());
            if (op != "=") e = $"{Tsql.Lit(Var(n))} {op[0]} ({e})";
            vars[n] = Scalar($"SELECT CAST(({e}) AS {types.GetValueOrDefault(n, "text")})");
            return;
        }
        string opt = t[1].V.ToUpperInvariant(), val = t[^1].V.ToUpperInvariant();
        // Only NOCOUNT, FMTONLY, DATEFORMAT and IDENTITY_INSERT have any effect. Every other SET
        // option is accepted and ignored, while SQL Server applies it.
        switch (opt)
        {
            case "NOCOUNT": nocount = val == "ON"; break;
            case "FMTONLY": fmtonly = val == "ON"; break;
            // Only the first letter chooses the order, so ydm, dym and myd become YMD, DMY and
            // MDY. SQL Server keeps all six orders apart.
            case "DATEFORMAT": dateFormat = true; Pg($"SET DateStyle = 'ISO, {(val.StartsWith('D') ? "DMY" : val.StartsWith('Y') ? "YMD" : "MDY")}'"); break;
            case "IDENTITY_INSERT":
                {
                    int i = 2;
                    string n = Tr.Name(t, ref i).ToLowerInvariant();
                    if (val == "ON") { identityInsert.Add(n); break; }
                    identityInsert.Remove(n);
                    foreach (var c in Table(n)?.Where(c => c.ident) ?? [])
                        Pg($"SELECT setval(pg_get_serial_sequence({Tsql.Lit(Tsql.Q(n))}, {Tsql.Lit(c.col.ToLowerInvariant())}), coalesce(max({Tsql.Q(c.col)}), 0) + 1, false) FROM {Tsql.Q(n)}");
                    break;
                }
        }
    }

    void SelectAssign(List<Tok> t)
    {
        int e = Tsql.Find(t, 1, t.Count, x => x.U is "FROM" or "WHERE" or "GROUP" or "HAVING" or "ORDER" or "UNION");
        var items = Tsql.Split(t, 1, e);
        var q = new List<Tok> { t[0] };
        foreach (var it in items) { if (q.Count > 1) q.Add(new Tok(K.Comma, ",", ",", 0)); q.AddRange(it.Skip(2)); }
        q.AddRange(t.Skip(e));
        var rows = Rows(X(q));
        if (rows.Count > 0)
            for (int i = 0; i < items.Count; i++) vars[items[i][0].V] = rows[^1][i] is DBNull ? null : rows[^1][i];
    }

    // ---- procedures ----

    void CreateProc(St s)
    {
        var t = s.Toks;
        string kind = t[1].U;
        int i = 2;
        string n = Tr.Name(t, ref i);
        int at = Tsql.Find(t, i, t.Count, x => x.U == "AS");
        if (at + 1 >= t.Count) throw new TsqlError(102, "Incorrect syntax near 'AS'.");
        if (kind == "VIEW")
        {
            var sel = t.Skip(at + 1).ToList();
            Run($"CREATE {(t[0].U == "ALTER" ? "OR REPLACE " : "")}VIEW {Tsql.Q(n)} AS {T(sel).Statement()}", null, true);
            return;
        }
        // Functions and triggers, which SQL Server can create, are refused here with error 343.
        if (kind is not ("PROC" or "PROCEDURE")) throw new TsqlError(343, $"CREATE {kind} is not supported by this server.");
        int b = t[0].Pos;
        string ps = s.Text[(t[i].Pos - b)..(t[at].Pos - b)], body = s.Text[(t[at + 1].Pos - b)..];
        string sql = $"INSERT INTO tsql.procs(sch, name, params, body) VALUES (current_schema(), {Tsql.Lit(n.ToLowerInvariant())}, {Tsql.Lit(ps)}, {Tsql.Lit(body)})";
        if (t[0].U == "ALTER") sql += " ON CONFLICT (sch, name) DO UPDATE SET params = excluded.params, body = excluded.body";
        try { Run(sql, null, true); }
        catch (PostgresException e) when (e.SqlState == "23505") { throw new TsqlError(2714, $"There is already an object named '{n}' in the database."); }
    }

    void ExecProc(List<Tok> t)
    {
        int i = 1;
        string ret = null;
        if (t.Count > 2 && t[1].K == K.Var && t[2].T == "=") { ret = t[1].V; i = 3; }
        while (t[i].K == K.Dot) i++;
        string n = Tr.Name(t, ref i);
        var args = new List<(string, object)>();
        foreach (var a in i < t.Count ? Tsql.Split(t, i, t.Count) : [])
        {
            // OUTPUT markers are dropped, and the procedure's final parameter values are never
            // copied back to the caller's variables, unlike SQL Server.
            var x = a.Where(k => k.U is not ("OUTPUT" or "OUT")).ToList();
            string pn = null;
            if (x.Count > 2 && x[0].K == K.Var && x[1].T == "=") { pn = x[0].V; x = x.Skip(2).ToList(); }
            object v = x.Count == 1 && x[0].K == K.Str ? x[0].V
                : x.Count == 1 && x[0].K == K.Var ? Var(x[0].V)
                : x.Count == 1 && x[0].U == "DEFAULT" ? Default : Scalar("SELECT " + X(x));
            args.Add((pn, v));
        }
        int st = Call(n, args);
        if (ret != null) vars[ret] = st;
        o.ReturnStatus(st);
        o.Done(1, 0xE0, 0, 0xFE);
    }

    static readonly object Default = new();

    int Call(string name, List<(string name, object v)> args)
    {
        var call = Regex.Match(name, @"^\s*([^\s(]+)\s*\((.*)\)\s*$", RegexOptions.Singleline);
        if (call.Success && args.Count == 0)
        {
            var at = Tsql.Lex(call.Groups[2].Value);
            name = call.Groups[1].Value;
            args = at.Count == 0 ? [] : Tsql.Split(at, 0, at.Count).Select(a => ((string)null, Scalar("SELECT " + X(a)))).ToList();
        }
        string ln = name.ToLowerInvariant();
        if (ln is "sp_tablecollations_100" or "sp_tablecollations_90")
        {
            var tt = Tsql.Lex(Convert.ToString(args[0].v));
            int i = 0;
            while (tt[i].K == K.Dot) i++;
            string tab = Tsql.Q(Tr.Name(tt, ref i));
            Run($"SELECT a.attnum::int AS colid, a.attname::text AS name, NULL::text AS tds_collation, NULL::text AS collation_name FROM pg_attribute a WHERE a.attrelid = to_regclass({Tsql.Lit(tab)}) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY 1");
            return 0;
        }
        var saveVars = vars;
        var saveTypes = types;
        string body;
        if (ln == "sp_executesql")
        {
            body = Convert.ToString(args[0].v);
            vars = []; types = [];
            // The parameter-definition string, the second argument, is ignored, so the parameters
            // get no declared types. SQL Server declares them from that string.
            foreach (var (pn, v) in args.Skip(2)) vars[pn.ToLowerInvariant()] = v;
        }
        else
        {
            var r = Rows($"SELECT params, body FROM tsql.procs WHERE sch = current_schema() AND name = {Tsql.Lit(ln)}");
            if (r.Count == 0) throw new TsqlError(2812, $"Could not find stored procedure '{name}'.");
            body = (string)r[0][1];
            var pt = Tsql.Lex((string)r[0][0]);
            if (pt.Count > 0 && pt[0].K == K.LP) pt = pt.GetRange(1, Tsql.Match(pt, 0) - 1);
            vars = []; types = [];
            int pos = 0;
            var positional = args.Where(a => a.name == null).Select(a => a.v).ToList();
            foreach (var p in pt.Count > 0 ? Tsql.Split(pt, 0, pt.Count) : [])
            {
                string pn = p[0].V;
                int i = 1;
                string ty = Tsql.Type(p, ref i).pg;
                object v = Default;
                var named = args.FirstOrDefault(a => a.name != null && Is(a.name, pn));
                if (named.name != null) v = named.v;
                else if (pos < positional.Count) v = positional[pos++];
                if (v == Default)
                {
                    if (i < p.Count && p[i].T == "=") v = Scalar("SELECT " + X(p.Skip(i + 1).Where(k => k.U is not ("OUTPUT" or "OUT")).ToList()));
                    else throw new TsqlError(201, $"Procedure or function '{name}' expects parameter '{pn}', which was not supplied.");
                }
                vars[pn] = v; types[pn] = ty;
            }
        }
        depth++;
        bool count = nocount;
        try { foreach (var s in Tsql.Parse(body)) Exec(s); return 0; }
        catch (Return r) { return Convert.ToInt32(r.V ?? 0); }
        finally { depth--; vars = saveVars; types = saveTypes; nocount = count; }
    }

    void Rpc(TdsIn r)
    {
        while (r.More)
        {
            int nl = r.U16();
            string name = nl == 0xFFFF ? r.U16() switch { 10 => "sp_executesql", var id => "sp_procid" + id } : r.Str(nl);
            r.U16();
            var args = new List<(string, object)>();
            while (r.More && r.Peek() is not (0xFF or 0x80))
            {
                string pn = r.BStr();
                r.B();
                var ti = r.TypeInfo(false);
                args.Add((pn == "" ? null : pn, r.Value(ti, false)));
            }
            bool more = r.More;
            if (more) r.B();
            LastError = null;
            try
            {
                int st = Call(name, args);
                o.ReturnStatus(st);
                o.Done(more ? 1 : 0, 0xE0, 0, 0xFE);
            }
            catch (Exception e) when (e is not IOException)
            {
                Error(e);
                o.Done(2 | (more ? 1 : 0), 0xE0, 0, 0xFE);
            }
        }
    }

    // ---- bulk copy ----

    void BulkLoad(TdsIn r)
    {
        if (bulk == null) throw new TsqlError(4804, "Bulk load data was received without an INSERT BULK statement.");
        var (table, names) = bulk.Value;
        bulk = null;
        var tis = new List<TdsIn.TI>();
        long n = 0;
        var sb = new StringBuilder();
        while (r.More)
        {
            byte tok = r.B();
            if (tok == 0x81)
            {
                int c = r.U16();
                if (c == 0xFFFF) continue;
                for (int i = 0; i < c; i++) { r.I32(); r.U16(); tis.Add(r.TypeInfo(true)); r.BStr(); }
            }
            else if (tok == 0xD1)
            {
                sb.Append(string.Join('\t', tis.Select(ti => Copy(r.Value(ti, true))))).Append('\n');
                n++;
            }
            else break;
        }
        Pg("", _ =>
        {
            using var w = pg.BeginTextImport($"COPY {Tsql.Q(table)} ({string.Join(", ", names.Select(Tsql.Q))}) FROM STDIN");
            w.Write(sb.ToString());
        });
        o.Done(0x10, 0, n);
    }

    static string Copy(object v) => v switch
    {
        null => "\\N",
        byte[] b => "\\\\x" + Convert.ToHexString(b),
        _ => TdsOut.Text(v).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r")
    };

    // ---- transactions ----

    void Tm(TdsIn r)
    {
        int type = r.U16();
        // Only begin (5), commit (7) and rollback (8) requests are served. Other requests get the
        // distributed-transaction error, including the savepoint request that SQL Server accepts.
        // The isolation level and the name sent with a begin are not read.
        if (type == 5) TxBegin();
        else if (type is 7 or 8) TxEnd(type == 7);
        else throw new TsqlError(8509, "Distributed transactions are not supported.");
        o.Done(0, 0, 0);
    }

    void TxBegin()
    {
        // A nested begin does nothing, so a single COMMIT ends everything. SQL Server raises the
        // nesting count and needs one COMMIT for each BEGIN.
        if (tx != null) return;
        tx = pg.BeginTransaction();
        o.EnvBytes(8, BitConverter.GetBytes((long)++txid), []);
    }

    void TxEnd(bool commit)
    {
        // ROLLBACK with no open transaction also gets 3902 with COMMIT wording. SQL Server answers
        // that case with 3903 and ROLLBACK wording.
        if (tx == null) throw new TsqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (commit) tx.Commit(); else tx.Rollback();
        tx = null;
        o.EnvBytes(commit ? 9 : 10, [], BitConverter.GetBytes((long)txid));
    }
}
