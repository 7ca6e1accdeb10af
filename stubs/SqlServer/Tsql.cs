// Stands in for SQL Server: reads T-SQL (tokens, statements, control flow) and writes the PostgreSQL it means.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlStandIn;

enum K { Word, Quoted, Str, Num, Hex, Var, GVar, Op, LP, RP, Comma, Semi, Dot }

sealed record Tok(K K, string T, string V, int Pos)
{
    public string U => K == K.Word ? T.ToUpperInvariant() : "";
    public bool Ident => K == K.Quoted || (K == K.Word && !Tsql.Keywords.Contains(T));
}

// A statement: plain SQL, or IF / WHILE / BEGIN...END / TRY...CATCH holding others.
sealed class St
{
    public string Kind = "";           // "", IF, WHILE, BLOCK, TRY, PROC
    public List<Tok> Toks = [];        // the SQL, or the condition
    public List<St> Body = [];         // THEN (and ELSE as Body[1]), loop body, block, TRY (and CATCH as Else)
    public St Else;
    public string Text = "";           // PROC: source after CREATE
}

static class Tsql
{
    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","FROM","WHERE","AND","OR","NOT","NULL","IS","IN","EXISTS","BETWEEN","LIKE","ESCAPE","JOIN","INNER","LEFT",
        "RIGHT","FULL","OUTER","CROSS","ON","AS","ORDER","BY","GROUP","HAVING","UNION","ALL","EXCEPT","INTERSECT","DISTINCT",
        "TOP","PERCENT","INSERT","INTO","VALUES","UPDATE","SET","DELETE","CREATE","TABLE","DROP","ALTER","ADD","COLUMN","PRIMARY",
        "KEY","FOREIGN","REFERENCES","CONSTRAINT","DEFAULT","UNIQUE","CHECK","CLUSTERED","NONCLUSTERED","INDEX","ASC","DESC",
        "IDENTITY","CASE","WHEN","THEN","ELSE","END","WITH","IF","BEGIN","DECLARE","EXEC","EXECUTE","RETURN","TRUNCATE","VIEW",
        "PROCEDURE","PROC","ANY","SOME","CASCADE","NO","ACTION","COLLATE","OVER","PARTITION","WHILE","PRINT","USE","COMMIT",
        "ROLLBACK","TRAN","TRANSACTION","CURRENT_TIMESTAMP","DATABASE","OUTPUT","OUT","RAISERROR","BREAK","CONTINUE","TRY","CATCH"
    };

    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","INSERT","UPDATE","DELETE","CREATE","DROP","ALTER","IF","BEGIN","END","ELSE","DECLARE","SET","EXEC","EXECUTE",
        "RETURN","PRINT","TRUNCATE","WHILE","USE","COMMIT","ROLLBACK","RAISERROR","BREAK","CONTINUE"
    };

    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            int st = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if (c == '[' || c == '"')
            {
                char q = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                for (i++; i < n; i++)
                {
                    if (s[i] == q) { if (i + 1 < n && s[i + 1] == q) { sb.Append(q); i++; } else break; }
                    else sb.Append(s[i]);
                }
                // An unclosed [ or " runs to the end of the batch with no error here, unlike SQL
                // Server, which raises error 105 for it as it does for an unclosed string.
                i++;
                r.Add(new Tok(K.Quoted, s[st..Math.Min(i, n)], sb.ToString(), st));
                continue;
            }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder();
                for (i++; i < n; i++)
                {
                    if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i++; } else break; }
                    else sb.Append(s[i]);
                }
                if (i >= n) throw new TsqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                i++;
                r.Add(new Tok(K.Str, s[st..i], sb.ToString(), st));
                continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                i += 2;
                while (i < n && Uri.IsHexDigit(s[i])) i++;
                r.Add(new Tok(K.Hex, s[st..i], s[(st + 2)..i], st));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                {
                    i += 2;
                    while (i < n && char.IsDigit(s[i])) i++;
                }
                r.Add(new Tok(K.Num, s[st..i], s[st..i], st));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
            {
                i++;
                if (c == '@' && i < n && s[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '#' or '$' or '@')) i++;
                string w = s[st..i];
                var k = w.StartsWith("@@") ? K.GVar : w[0] == '@' ? K.Var : K.Word;
                r.Add(new Tok(k, w, k == K.Word ? w : w.ToLowerInvariant(), st));
                continue;
            }
            i++;
            var kind = c switch { '(' => K.LP, ')' => K.RP, ',' => K.Comma, ';' => K.Semi, '.' => K.Dot, _ => K.Op };
            if (kind == K.Op && i < n && ((c is '<' or '>' or '!' && s[i] is '=' or '>' or '<') || (c is '+' or '-' or '*' or '/' && s[i] == '=')))
                i++;
            r.Add(new Tok(kind, s[st..i], s[st..i], st));
        }
        return r;
    }

    public static int Match(List<Tok> t, int i)
    {
        for (int d = 0; i < t.Count; i++)
        {
            if (t[i].K == K.LP) d++;
            else if (t[i].K == K.RP && --d == 0) return i;
        }
        throw new TsqlError(102, "Incorrect syntax: missing ')'.");
    }

    // The first token from t[i] up to b, outside parentheses, that stop picks; b when none.
    public static int Find(List<Tok> t, int i, int b, Func<Tok, bool> stop)
    {
        for (int d = 0; i < b; i++)
        {
            if (t[i].K == K.LP) d++;
            else if (t[i].K == K.RP) d--;
            else if (d == 0 && stop(t[i])) break;
        }
        return i;
    }

    // ---- statements ----

    public static List<St> Parse(string sql)
    {
        var t = Lex(sql);
        int p = 0;
        var list = new List<St>();
        while (p < t.Count)
        {
            if (t[p].K == K.Semi) { p++; continue; }
            list.Add(Stmt(t, ref p, sql));
        }
        return list;
    }

    static string Up(List<Tok> t, int p) => p < t.Count ? t[p].U : "";

    static St Stmt(List<Tok> t, ref int p, string src)
    {
        while (p < t.Count && t[p].K == K.Semi) p++;
        if (p >= t.Count) throw new TsqlError(102, "Incorrect syntax near the end of the batch.");
        string w = Up(t, p);
        if (w is "IF" or "WHILE")
        {
            var s = new St { Kind = w };
            p++;
            s.Toks = Until(t, ref p, x => Starts.Contains(x.U));
            s.Body.Add(Stmt(t, ref p, src));
            int q = p;
            while (q < t.Count && t[q].K == K.Semi) q++;
            if (w == "IF" && Up(t, q) == "ELSE") { p = q + 1; s.Else = Stmt(t, ref p, src); }
            return s;
        }
        if (w == "BEGIN" && Up(t, p + 1) is not ("TRAN" or "TRANSACTION"))
        {
            bool tr = Up(t, p + 1) == "TRY";
            p += tr ? 2 : 1;
            var s = new St { Kind = tr ? "TRY" : "BLOCK" };
            s.Body = Block(t, ref p, src, tr ? "TRY" : "");
            if (tr && Up(t, p) == "BEGIN" && Up(t, p + 1) == "CATCH")
            {
                p += 2;
                s.Else = new St { Kind = "BLOCK", Body = Block(t, ref p, src, "CATCH") };
            }
            return s;
        }
        if (w is "CREATE" or "ALTER" && Up(t, p + 1) is "PROC" or "PROCEDURE" or "VIEW" or "FUNCTION" or "TRIGGER")
        {
            var s = new St { Kind = "PROC", Toks = t.GetRange(p, t.Count - p), Text = src[t[p].Pos..] };
            p = t.Count;
            return s;
        }
        return new St { Toks = Plain(t, ref p) };
    }

    static List<St> Block(List<Tok> t, ref int p, string src, string endWord)
    {
        var body = new List<St>();
        while (true)
        {
            while (p < t.Count && t[p].K == K.Semi) p++;
            if (p >= t.Count) throw new TsqlError(102, "Incorrect syntax: missing END.");
            if (Up(t, p) == "END") { p++; if (endWord != "" && Up(t, p) == endWord) p++; return body; }
            body.Add(Stmt(t, ref p, src));
        }
    }

    static List<Tok> Until(List<Tok> t, ref int p, Func<Tok, bool> stop)
    {
        int s = p, d = 0;
        for (; p < t.Count; p++)
        {
            if (t[p].K == K.LP) d++;
            else if (t[p].K == K.RP) d--;
            else if (d == 0 && p > s && stop(t[p])) break;
        }
        return t.GetRange(s, p - s);
    }

    // One plain statement: up to ';' or the first word that starts another statement.
    static List<Tok> Plain(List<Tok> t, ref int p)
    {
        int s = p, d = 0, cases = 0;
        string first = t[p].U;
        bool values = false, sel = first == "SELECT", set = false;
        for (; p < t.Count; p++)
        {
            var x = t[p];
            if (x.K == K.LP) { d++; continue; }
            if (x.K == K.RP) { d--; continue; }
            if (d != 0) continue;
            if (x.K == K.Semi) { var r = t.GetRange(s, p - s); p++; return r; }
            string u = x.U;
            if (u == "CASE") { cases++; continue; }
            if (u == "END" && cases > 0) { cases--; continue; }
            if (u == "VALUES") values = true;
            if (p == s || !Starts.Contains(u)) continue;
            string prev = t[p - 1].U, next = Up(t, p + 1);
            if (prev is "ON" or "FOR" && u is "DELETE" or "UPDATE") continue;
            if (u == "SELECT" && (prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" || (first is "INSERT" or "CREATE" && !values && !sel))) { sel = true; continue; }
            if (u == "SET" && first == "UPDATE" && !set) { set = true; continue; }
            if (u is "ALTER" or "DROP" && first == "ALTER" && next is "COLUMN" or "CONSTRAINT") continue;
            if (u is "EXEC" or "EXECUTE" && first == "INSERT") continue;
            break;
        }
        return t.GetRange(s, p - s);
    }

    public static List<List<Tok>> Split(List<Tok> t, int a, int b)
    {
        var r = new List<List<Tok>>();
        int s = a, d = 0;
        for (int i = a; i < b; i++)
        {
            if (t[i].K == K.LP) d++;
            else if (t[i].K == K.RP) d--;
            else if (t[i].K == K.Comma && d == 0) { r.Add(t.GetRange(s, i - s)); s = i + 1; }
        }
        if (b > s) r.Add(t.GetRange(s, b - s));
        return r;
    }

    // ---- types ----

    // Reads a T-SQL type at t[i]; gives the PostgreSQL type and the T-SQL type as kept in column comments.
    public static (string pg, string ts) Type(List<Tok> t, ref int i)
    {
        if (i + 2 < t.Count && t[i + 1].K == K.Dot) i += 2;
        string n = t[i].V.ToLowerInvariant();
        i++;
        string a = "";
        if (i < t.Count && t[i].K == K.LP)
        {
            int j = Match(t, i);
            a = string.Concat(t.GetRange(i + 1, j - i - 1).Select(x => x.T)).ToLowerInvariant();
            i = j + 1;
        }
        if (n == "double" && i < t.Count && t[i].U == "PRECISION") { i++; n = "float"; }
        switch (n)
        {
            case "int": case "integer": return ("int", "int");
            case "bigint": return ("bigint", "bigint");
            case "smallint": return ("smallint", "smallint");
            // tinyint and bit both become smallint, so tinyint accepts values outside 0 to 255 and
            // bit stores any number, where SQL Server raises an overflow for tinyint and turns any
            // nonzero bit into 1.
            case "tinyint": return ("smallint", "tinyint");
            case "bit": return ("smallint", "bit");
            case "decimal": case "numeric":
                {
                    var ps = a == "" ? ["18", "0"] : a.Split(',');
                    string p = ps[0], sc = ps.Length > 1 ? ps[1] : "0";
                    return ($"numeric({p},{sc})", $"numeric({p},{sc})");
                }
            case "money": return ("numeric(19,4)", "numeric(19,4)");
            case "smallmoney": return ("numeric(10,4)", "numeric(10,4)");
            // float(n) with n up to 24 still becomes double precision here, while SQL Server
            // stores it as real.
            case "float": return ("double precision", "float");
            case "real": return ("real", "real");
            // datetime2 and datetimeoffset are cut to millisecond timestamps here, dropping the
            // extra precision and the offset that SQL Server keeps.
            case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset": return ("timestamp(3)", "datetime");
            case "date": return ("date", "date");
            case "time": return ("time", "time");
            // Character types become citext with no length check, so overlong values are stored
            // whole instead of raising SQL Server's truncation error, and char(n) values are not
            // padded with spaces; sysname is recorded as nvarchar(max) rather than SQL Server's
            // nvarchar(128).
            case "char": case "nchar": case "varchar": case "nvarchar": case "sysname":
                return ("citext", a is "" or "max" ? (a == "" && n != "sysname" ? $"{n}(1)" : $"nvarchar(max)") : $"nvarchar({a})");
            case "text": case "ntext": case "xml": case "sql_variant": return ("citext", "nvarchar(max)");
            // timestamp and rowversion become plain bytea here, so rows get no automatic version
            // value as they do in SQL Server.
            case "binary": case "varbinary": case "image": case "timestamp": case "rowversion": return ("bytea", "image");
            case "uniqueidentifier": return ("uuid", "uniqueidentifier");
        }
        throw new TsqlError(2715, $"Column, parameter, or variable: cannot find data type {n}.");
    }

    public static string Q(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    public static string Lit(object v) => v switch
    {
        null or DBNull => "NULL",
        string s => Lit(s),
        bool b => b ? "1" : "0",
        DateTime d => "TIMESTAMP '" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
        TimeSpan ts => Lit(ts.ToString()),
        byte[] bytes => "'\\x" + Convert.ToHexString(bytes) + "'::bytea",
        Guid g => Lit(g.ToString()),
        double x when !double.IsFinite(x) => Lit(x.ToString(CultureInfo.InvariantCulture)) + "::float8",
        float x when !float.IsFinite(x) => Lit(x.ToString(CultureInfo.InvariantCulture)) + "::float4",
        double x => "(" + x.ToString("R", CultureInfo.InvariantCulture) + ")::float8",
        float x => "(" + x.ToString("R", CultureInfo.InvariantCulture) + ")::float4",
        IFormattable f => "(" + f.ToString(null, CultureInfo.InvariantCulture) + ")",
        _ => Lit(v.ToString())
    };

    // A value assigned to a column, as SQL Server converts text: '' is 0 or 1900-01-01, a time alone is on 1900-01-01.
    static readonly Regex TimeOnly = new(@"^\s*\d{1,2}:\d{1,2}(:\d{1,2}(\.\d+)?)?\s*([AaPp][Mm])?\s*$");

    public static object Assign(object v, string ts)
    {
        if (v is not string s || ts == null) return v;
        string b = ts.Split('(')[0];
        if (b is "datetime" or "date")
            return s.Trim() == "" ? "1900-01-01" : TimeOnly.IsMatch(s) ? "1900-01-01 " + s.Trim() : s;
        if (b is "int" or "bigint" or "smallint" or "tinyint" or "bit" or "float" or "real" && s.Trim() == "") return "0";
        if (b == "bit" && bool.TryParse(s.Trim(), out bool f)) return f ? "1" : "0";
        return s;
    }
}

// Writes one T-SQL statement (a token range) as PostgreSQL.
sealed class Tr(List<Tok> t, Func<string, object> vars, Func<string, string> globals, Func<string, List<(string col, string ts, bool ident)>> table)
{
    public readonly Dictionary<string, string> Aliases = [];
    public HashSet<string> IdentityInsert = [];
    readonly Dictionary<int, string> assign = [], before = [];

    static readonly HashSet<string> Funcs =
    [
        "count","count_big","sum","max","min","avg","coalesce","isnull","nullif","getdate","convert","cast","len","upper","lower",
        "ltrim","rtrim","substring","replace","charindex","left","right","abs","round","floor","ceiling","object_id","db_id",
        "db_name","datalength","newid","dateadd","datediff","datepart","year","month","day","scope_identity","replicate","power",
        "sqrt","sign","char","ascii","reverse","space","isnumeric"
    ];

    static readonly Dictionary<string, string> Styles = new()
    {
        ["120"] = "YYYY-MM-DD HH24:MI:SS", ["20"] = "YYYY-MM-DD HH24:MI:SS", ["121"] = "YYYY-MM-DD HH24:MI:SS.MS",
        ["23"] = "YYYY-MM-DD", ["102"] = "YYYY.MM.DD", ["111"] = "YYYY/MM/DD", ["112"] = "YYYYMMDD", ["108"] = "HH24:MI:SS",
        ["8"] = "HH24:MI:SS", ["101"] = "MM/DD/YYYY", ["103"] = "DD/MM/YYYY"
    };

    string X(List<Tok> toks) => new Tr(toks, vars, globals, table).Expr(0, toks.Count);

    // Table name at t[i] ([db].[dbo].[T], tempdb..#T): the last part, with i moved past it.
    public static string Name(List<Tok> t, ref int i)
    {
        // Database and schema parts are dropped, so dbo.T and other.T name one table here, while
        // SQL Server keeps them apart.
        string n = t[i].V;
        i++;
        while (i < t.Count && t[i].K == K.Dot)
        {
            i++;
            if (i < t.Count && t[i].K == K.Dot) continue;
            if (i < t.Count && t[i].Ident) { n = t[i].V; i++; }
        }
        return n;
    }

    public string Statement()
    {
        string w = t.Count > 0 ? t[0].U : "";
        if (t.Count > 1 && t[1].Ident && w is "INSERT" or "DELETE") before[1] = w == "INSERT" ? "INTO" : "FROM";
        if (w is "INSERT" or "UPDATE") Targets(w);
        return Expr(0, t.Count);
    }

    // Marks the values assigned to columns, so text goes in as SQL Server would convert it.
    void Targets(string w)
    {
        int i = 1;
        if (w == "INSERT" && i < t.Count && t[i].U == "INTO") i++;
        if (i >= t.Count) return;
        string n = Name(t, ref i);
        var cols = table(n);
        if (cols == null) return;
        var ts = cols.ToDictionary(c => c.col.ToLowerInvariant(), c => c.ts);
        if (w == "INSERT")
        {
            List<string> names;
            if (i < t.Count && t[i].K == K.LP)
            {
                int j = Tsql.Match(t, i);
                names = Tsql.Split(t, i + 1, j).Select(x => x[^1].V.ToLowerInvariant()).ToList();
                i = j + 1;
            }
            else
            {
                names = cols.Where(c => !c.ident).Select(c => c.col.ToLowerInvariant()).ToList();
                if (names.Count < cols.Count) before[i] = "(" + string.Join(", ", names.Select(Tsql.Q)) + ")";
            }
            if (IdentityInsert.Contains(n.ToLowerInvariant())) before[i] = before.GetValueOrDefault(i, "") + " OVERRIDING SYSTEM VALUE";
            if (i >= t.Count || t[i].U != "VALUES") return;
            for (i++; i < t.Count && t[i].K == K.LP; i++)
            {
                int j = Tsql.Match(t, i), k = 0, s = i + 1, d = 0;
                for (int q = i + 1; q <= j; q++)
                {
                    if (t[q].K == K.LP) d++;
                    else if (t[q].K == K.RP && q < j) d--;
                    else if ((t[q].K == K.Comma && d == 0) || q == j)
                    {
                        if (q - s == 1 && k < names.Count && ts.TryGetValue(names[k], out var ty)) assign[s] = ty;
                        k++; s = q + 1;
                    }
                }
                i = j + 1;
                if (i >= t.Count || t[i].K != K.Comma) break;
            }
            return;
        }
        while (i < t.Count && t[i].U != "SET") i++;
        int e = Tsql.Find(t, i + 1, t.Count, x => x.U is "FROM" or "WHERE");
        for (int s = i + 1, q = s, d = 0; q <= e; q++)
        {
            if (q < e && t[q].K == K.LP) d++;
            else if (q < e && t[q].K == K.RP) d--;
            else if (q == e || (t[q].K == K.Comma && d == 0))
            {
                if (q - s >= 3 && t[q - 2].T == "=" && ts.TryGetValue(t[q - 3].V.ToLowerInvariant(), out var ty)) assign[q - 1] = ty;
                s = q + 1;
            }
        }
    }

    public string Expr(int a, int b)
    {
        var sb = new StringBuilder();
        string limit = null;
        int sel = -1;
        bool order = false, desc = false;
        void E(string s)
        {
            if (sb.Length > 0 && sb[^1] is not ('(' or '.') && s[0] is not ('.' or ',' or ')')) sb.Append(' ');
            sb.Append(s);
        }
        void EndItem(int e)
        {
            if (sel < 0) return;
            var it = t.GetRange(sel, e - sel);
            sel = -1;
            if (it.Count == 0) return;
            bool alias = it.Count >= 2 && (it[^2].U == "AS" || (it[^1].Ident && (it[^2].Ident || it[^2].K is K.RP or K.Str or K.Num || it[^2].U == "END")));
            bool col = it.All(x => x.Ident || x.K == K.Dot || x.T == "*");
            if (!alias && !col) E("AS \"?column?\"");
        }
        void EndOrder() { if (order) { E(desc ? "NULLS LAST" : "NULLS FIRST"); desc = false; } }

        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if (before.TryGetValue(i, out var pre)) E(pre.Trim());
            switch (k.K)
            {
                case K.LP:
                    {
                        int j = Tsql.Match(t, i);
                        // Lock hints are dropped here and change nothing, unlike in SQL Server.
                        if (j == i + 2 && t[i + 1].V.ToUpperInvariant() is "NOLOCK" or "ROWLOCK" or "UPDLOCK" or "HOLDLOCK" or "READPAST" or "TABLOCK")
                        { i = j; break; }
                        E("(" + Expr(i + 1, j) + ")");
                        i = j;
                        break;
                    }
                case K.Comma:
                    if (sel >= 0) { EndItem(i); sel = i + 1; }
                    EndOrder();
                    E(",");
                    break;
                case K.Str:
                    E(Tsql.Lit(assign.TryGetValue(i, out var ty) ? (string)Tsql.Assign(k.V, ty) : k.V));
                    break;
                case K.Var:
                    {
                        var v = vars(k.V);
                        E(Tsql.Lit(assign.TryGetValue(i, out var ty2) ? Tsql.Assign(v, ty2) : v));
                        break;
                    }
                case K.GVar: E(globals(k.V[2..].ToLowerInvariant())); break;
                case K.Num: E(k.T); break;
                case K.Hex: E("'\\x" + (k.V.Length % 2 == 1 ? "0" : "") + k.V + "'::bytea"); break;
                case K.Dot: sb.Append('.'); break;
                case K.Semi: break;
                case K.RP: throw new TsqlError(102, "Incorrect syntax near ')'.");
                case K.Op:
                    E(k.T switch { "^" => "#", "!<" => ">=", "!>" => "<=", _ => k.T });
                    break;
                default:
                    if (k.Ident)
                    {
                        // drop dbo. and db.. qualifiers
                        if (i == a || t[i - 1].K != K.Dot)
                        {
                            var parts = new List<int> { i };
                            for (int j = i; j + 1 < b && t[j + 1].K == K.Dot;)
                            {
                                j++;
                                if (j + 1 < b && t[j + 1].K == K.Dot) parts.Add(-1);
                                else if (j + 1 < b && (t[j + 1].Ident || t[j + 1].T == "*")) parts.Add(++j);
                                else break;
                            }
                            for (int q = parts.Count - 2; q >= 0; q--)
                                if (parts[q] < 0 || t[parts[q]].V.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                                { i = parts.Skip(q + 1).First(x => x >= 0); break; }
                        }
                        k = t[i];
                        if (k.K == K.Word && i + 1 < b && t[i + 1].K == K.LP && Funcs.Contains(k.V.ToLowerInvariant()))
                        { i = Func(i, E); break; }
                        if (i > a && (t[i - 1].Ident || t[i - 1].K is K.RP or K.Str or K.Num || t[i - 1].U == "END") && !(i + 1 < b && t[i + 1].K == K.Dot))
                            Aliases[k.V.ToLowerInvariant()] = k.V;
                        E(Tsql.Q(k.V));
                        break;
                    }
                    string u = k.U;
                    if (sel >= 0 && u is "FROM" or "INTO" or "WHERE" or "GROUP" or "HAVING" or "ORDER" or "UNION" or "EXCEPT" or "INTERSECT")
                        EndItem(i);
                    if (u is "UNION" or "EXCEPT" or "INTERSECT") { EndOrder(); order = false; }
                    switch (u)
                    {
                        case "SELECT":
                            E(u);
                            if (i + 1 < b && t[i + 1].U is "DISTINCT" or "ALL") E(t[++i].U);
                            if (i + 1 < b && t[i + 1].U == "TOP")
                            {
                                i += 2;
                                if (t[i].K == K.LP) { int j = Tsql.Match(t, i); limit = "(" + Expr(i + 1, j) + ")"; i = j; }
                                else limit = t[i].K == K.Var ? Tsql.Lit(vars(t[i].V)) : t[i].T;
                                // PERCENT and WITH TIES are skipped, so TOP 10 PERCENT returns at
                                // most 10 rows and tied rows past the limit are left out, unlike
                                // SQL Server.
                                if (i + 1 < b && t[i + 1].U == "PERCENT") i++;
                                if (i + 2 < b && t[i + 1].U == "WITH" && t[i + 2].V.Equals("TIES", StringComparison.OrdinalIgnoreCase)) i += 2;
                            }
                            sel = i + 1;
                            break;
                        case "ORDER":
                            E("ORDER BY"); i++; order = true; desc = false;
                            break;
                        case "ASC": case "DESC":
                            E(u); if (order) desc = u == "DESC";
                            break;
                        case "AS":
                            E(u);
                            if (i + 1 < b && (t[i + 1].Ident || t[i + 1].K == K.Str))
                            {
                                i++;
                                Aliases[t[i].V.ToLowerInvariant()] = t[i].V;
                                E(Tsql.Q(t[i].V));
                            }
                            break;
                        case "INTO":
                            E(i + 1 < b && t[i + 1].V.StartsWith('#') && sel == -1 && t[a].U == "SELECT" ? "INTO TEMP" : u);
                            break;
                        // COLLATE clauses are dropped, so an explicit collation in a query has no
                        // effect here, unlike SQL Server.
                        case "COLLATE": i++; break;
                        case "WITH" when i + 1 < b && t[i + 1].K == K.LP: i = Tsql.Match(t, i + 1); break;
                        case "CURRENT_TIMESTAMP": E("getdate()"); break;
                        default: E(u); break;
                    }
                    break;
            }
        }
        EndItem(b);
        EndOrder();
        if (limit != null) E("LIMIT " + limit);
        return sb.ToString();
    }

    List<(int s, int e)> Args(int a, int b)
    {
        var r = new List<(int, int)>();
        int s = a, d = 0;
        for (int i = a; i < b; i++)
        {
            if (t[i].K == K.LP) d++;
            else if (t[i].K == K.RP) d--;
            else if (t[i].K == K.Comma && d == 0) { r.Add((s, i)); s = i + 1; }
        }
        r.Add((s, b));
        return r;
    }

    int Func(int i, Action<string> E)
    {
        string n = t[i].V.ToLowerInvariant();
        int j = Tsql.Match(t, i + 1), a = i + 2;
        var args = Args(a, j);
        string All() => Expr(a, j);
        switch (n)
        {
            case "isnull": E("coalesce(" + All() + ")"); break;
            case "count": E("count(" + All() + ")::int"); break;
            case "count_big": E("count(" + All() + ")"); break;
            case "replicate": E("repeat(" + All() + ")"); break;
            case "char": E("chr(" + All() + ")"); break;
            case "space": E("repeat(' ', " + All() + ")"); break;
            case "cast":
                {
                    int q = Tsql.Find(t, a, j, x => x.U == "AS"), p = q + 1;
                    E("CAST(" + Expr(a, q) + " AS " + Tsql.Type(t, ref p).pg + ")");
                    break;
                }
            case "convert":
                {
                    int p = args[0].s;
                    var (pg, ts) = Tsql.Type(t, ref p);
                    string v = Expr(args[1].s, args[1].e);
                    // Only the style numbers in Styles are honoured; any other style falls back to
                    // a plain cast here, while SQL Server formats by that style or rejects it.
                    if (args.Count > 2 && pg == "citext" && Styles.TryGetValue(t[args[2].s].T, out var f))
                        E("CAST(to_char(" + v + ", '" + f + "') AS citext)");
                    else E("CAST(" + v + " AS " + pg + ")");
                    break;
                }
            case "dateadd": case "datediff": case "datepart":
                E(n + "(" + Tsql.Lit(t[a].V.ToLowerInvariant()) + ", " + Expr(args[1].s, j) + ")");
                break;
            default: E(n + "(" + All() + ")"); break;
        }
        return j;
    }

    // ---- DDL ----

    static List<Tok> Clean(List<Tok> t)
    {
        var r = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            string u = t[i].U, n = i + 1 < t.Count ? t[i + 1].U : "";
            if (u is "CLUSTERED" or "NONCLUSTERED" or "ASC" or "DESC" || t[i].V.Equals("ROWGUIDCOL", StringComparison.OrdinalIgnoreCase)) continue;
            if (u == "COLLATE" || t[i].V.Equals("TEXTIMAGE_ON", StringComparison.OrdinalIgnoreCase) || (u == "ON" && n is not ("DELETE" or "UPDATE"))) { i++; continue; }
            if (u == "WITH" && i + 1 < t.Count && t[i + 1].K == K.LP) { i = Tsql.Match(t, i + 1); continue; }
            if (u == "NOT" && n == "FOR") { i += 2; continue; }
            r.Add(t[i]);
        }
        return r;
    }

    static bool IsConstraint(List<Tok> d) => d[0].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "CHECK" or "INDEX";

    string ColDef(List<Tok> d, string tab, List<string> post)
    {
        int q = 1;
        string col = d[0].V;
        var (pg, ts) = Tsql.Type(d, ref q);
        var rest = d.GetRange(q, d.Count - q);
        string ident = "";
        int id = rest.FindIndex(x => x.U == "IDENTITY");
        if (id >= 0)
        {
            string seed = "1", inc = "1";
            int n = 1;
            if (id + 1 < rest.Count && rest[id + 1].K == K.LP)
            {
                var sp = Tsql.Split(rest, id + 2, Tsql.Match(rest, id + 1));
                seed = string.Concat(sp[0].Select(x => x.T)); inc = string.Concat(sp[1].Select(x => x.T));
                n = Tsql.Match(rest, id + 1) - id + 1;
            }
            rest.RemoveRange(id, n);
            // A numeric identity column becomes bigint here, while SQL Server keeps the declared
            // decimal type.
            if (pg.StartsWith("numeric")) pg = "bigint";
            ident = $" GENERATED ALWAYS AS IDENTITY (START WITH {seed} INCREMENT BY {inc})";
        }
        post.Add($"COMMENT ON COLUMN {Tsql.Q(tab)}.{Tsql.Q(col)} IS {Tsql.Lit(col + "|" + ts)}");
        return Tsql.Q(col) + " " + pg + ident + " " + X(Clean(rest));
    }

    public string CreateTable()
    {
        int i = 2;
        string n = Name(t, ref i);
        int j = Tsql.Match(t, i);
        var post = new List<string>();
        var defs = Tsql.Split(t, i + 1, j).Select(d => IsConstraint(d) ? X(Clean(d)) : ColDef(d, n, post));
        string sql = $"CREATE {(n.StartsWith('#') ? "TEMP " : "")}TABLE {Tsql.Q(n)} ({string.Join(", ", defs)})";
        post.Add($"COMMENT ON TABLE {Tsql.Q(n)} IS {Tsql.Lit(n)}");
        return sql + ";\n" + string.Join(";\n", post);
    }

    public string AlterTable()
    {
        int i = 2;
        string n = Name(t, ref i), head = "ALTER TABLE " + Tsql.Q(n) + " ";
        if (i + 1 < t.Count && t[i].U == "WITH") i += 2;
        var post = new List<string>();
        string u = i < t.Count ? t[i].U : "";
        if (u == "ADD")
        {
            var items = Tsql.Split(t, i + 1, t.Count).Select(d =>
            {
                int f = d.FindIndex(x => x.U == "FOR");
                if (d.Count > 3 && d[2].U == "DEFAULT" && f > 0)
                    return $"ALTER COLUMN {Tsql.Q(d[f + 1].V)} SET DEFAULT {X(d.GetRange(3, f - 3))}";
                return IsConstraint(d) ? "ADD " + X(Clean(d)) : "ADD COLUMN " + ColDef(d, n, post);
            });
            return head + string.Join(", ", items) + ";\n" + string.Join(";\n", post);
        }
        if (u == "ALTER" && i + 2 < t.Count && t[i + 1].U == "COLUMN")
        {
            var d = t.GetRange(i + 2, t.Count - i - 2);
            int q = 1;
            string c = Tsql.Q(d[0].V);
            var (pg, ts) = Tsql.Type(d, ref q);
            string nul = q < d.Count ? (d[q].U == "NOT" ? $", ALTER COLUMN {c} SET NOT NULL" : $", ALTER COLUMN {c} DROP NOT NULL") : "";
            return $"{head}ALTER COLUMN {c} TYPE {pg} USING {c}::{pg}{nul};\nCOMMENT ON COLUMN {Tsql.Q(n)}.{c} IS {Tsql.Lit(d[0].V + "|" + ts)}";
        }
        // CHECK and NOCHECK CONSTRAINT become a statement that does nothing, so no constraint is
        // enabled or disabled here, unlike SQL Server.
        if (u is "CHECK" or "NOCHECK") return "SELECT 1 WHERE false";
        return head + X(t.GetRange(i, t.Count - i));
    }

    public string CreateIndex()
    {
        int i = 1;
        bool uniq = t[i].U == "UNIQUE";
        while (t[i].U != "INDEX") i++;
        string ix = t[++i].V;
        i += 2;
        string n = Name(t, ref i);
        int j = Tsql.Match(t, i);
        // Only the key list is kept; INCLUDE columns and a WHERE filter after it are ignored, so a
        // filtered unique index here is unique over the whole table, unlike SQL Server.
        return $"CREATE {(uniq ? "UNIQUE " : "")}INDEX {Tsql.Q(n + "_" + ix)} ON {Tsql.Q(n)} ({X(Clean(t.GetRange(i + 1, j - i - 1)))})";
    }

    public string DropIndex()
    {
        int i = 2;
        string a = Name(t, ref i), b = null;
        if (t.Count > i + 1 && t[i].U == "ON") { int k = i + 1; b = Name(t, ref k); }
        string tab = b ?? t[2].V, ix = b != null ? a : t[^1].V;
        // IF EXISTS makes dropping a missing index succeed here, while SQL Server raises an error.
        return "DROP INDEX IF EXISTS " + Tsql.Q(tab + "_" + ix);
    }
}
