// Stands in for SQL Server: listens on 127.0.0.1 for SqlClient (TDS 7.x) and runs what it gets on PostgreSQL.
// `SqlServer -d <catalog> -i <file.sql>` runs a T-SQL script batch by batch (split at GO), as `sqlcmd -i` does.
// Each catalog is a schema of the PostgreSQL database that SQLSTANDIN_PG names; helpers live in schema tsql.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlStandIn;

static class Program
{
    static string Env(string n, string d) => Environment.GetEnvironmentVariable(n) is { Length: > 0 } v ? v : d;
    public static readonly string User = Env("SQLSTANDIN_USER", "sa"), Password = Env("SQLSTANDIN_PASSWORD", "Patrol#2026");
    static readonly string Cs = Env("SQLSTANDIN_PG", "Host=/var/run/postgresql;Database=patrol;Maximum Pool Size=1000;Username=" + Environment.UserName);
    static NpgsqlDataSource ds;

    public static NpgsqlConnection Open() => ds.OpenConnection();

    /// <summary>
    /// Some helpers differ from SQL Server: dateadd multiplies by a fractional count instead of
    /// truncating it, so dateadd('day', 1.5, d) adds 36 hours; an unknown date part counts as
    /// millisecond rather than raising an error; the weekday from datepart is always Sunday = 1,
    /// ignoring SET DATEFIRST; datalength on text counts two bytes per character even for varchar
    /// data; isnumeric accepts only plain decimal or exponent forms, so '$' gives 0; scope_identity
    /// returns the session's last sequence value from any scope, not just the current one.
    /// </summary>
    const string Setup = """
        SELECT pg_advisory_xact_lock(1433);
        CREATE SCHEMA IF NOT EXISTS tsql;
        CREATE EXTENSION IF NOT EXISTS citext SCHEMA tsql;
        CREATE SCHEMA IF NOT EXISTS master;
        CREATE TABLE IF NOT EXISTS tsql.procs(id serial, sch text, name text, params text, body text, PRIMARY KEY (sch, name));
        CREATE OR REPLACE FUNCTION tsql.objname(n text) RETURNS text LANGUAGE sql IMMUTABLE
            AS $$ SELECT lower(regexp_replace(regexp_replace(n, '^.*\.', ''), '[\[\]"]', '', 'g')) $$;
        CREATE OR REPLACE FUNCTION tsql.object_id(n text, t text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $$
            SELECT coalesce((SELECT c.oid::int FROM pg_class c WHERE c.relname = tsql.objname(n) AND c.relkind IN ('r', 'v', 'p')
                AND c.relnamespace = CASE WHEN tsql.objname(n) LIKE '#%' THEN pg_my_temp_schema()
                    ELSE (SELECT oid FROM pg_namespace WHERE nspname = current_schema()) END),
                (SELECT p.id FROM tsql.procs p WHERE p.sch = current_schema() AND p.name = tsql.objname(n))) $$;
        CREATE OR REPLACE FUNCTION tsql.db_id(n text) RETURNS int LANGUAGE sql STABLE
            AS $$ SELECT oid::int FROM pg_namespace WHERE nspname = lower(n) $$;
        CREATE OR REPLACE FUNCTION tsql.db_name() RETURNS text LANGUAGE sql STABLE AS $$ SELECT current_schema()::text $$;
        CREATE OR REPLACE FUNCTION tsql.getdate() RETURNS timestamp(3) LANGUAGE sql VOLATILE AS $$ SELECT clock_timestamp()::timestamp(3) $$;
        CREATE OR REPLACE FUNCTION tsql.scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE
            AS $$ BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $$;
        CREATE OR REPLACE FUNCTION tsql.len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim(s)) $$;
        CREATE OR REPLACE FUNCTION tsql.charindex(a text, b text, s int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE
            AS $$ SELECT CASE WHEN strpos(lower(substr(b, greatest(s, 1))), lower(a)) = 0 THEN 0
                ELSE strpos(lower(substr(b, greatest(s, 1))), lower(a)) + greatest(s, 1) - 1 END $$;
        CREATE OR REPLACE FUNCTION tsql.datalength(b bytea) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT octet_length(b) $$;
        CREATE OR REPLACE FUNCTION tsql.datalength(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT 2 * length(s) $$;
        CREATE OR REPLACE FUNCTION tsql.newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$ SELECT gen_random_uuid() $$;
        CREATE OR REPLACE FUNCTION tsql.isnumeric(s text) RETURNS int LANGUAGE sql IMMUTABLE
            AS $$ SELECT (s ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$')::int $$;
        CREATE OR REPLACE FUNCTION tsql.year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM d)::int $$;
        CREATE OR REPLACE FUNCTION tsql.month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM d)::int $$;
        CREATE OR REPLACE FUNCTION tsql.day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM d)::int $$;
        CREATE OR REPLACE FUNCTION tsql.unit(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT CASE
            WHEN p IN ('year', 'yy', 'yyyy') THEN 'year' WHEN p IN ('quarter', 'qq', 'q') THEN 'quarter'
            WHEN p IN ('month', 'mm', 'm') THEN 'month' WHEN p IN ('dayofyear', 'dy', 'y') THEN 'doy'
            WHEN p IN ('day', 'dd', 'd') THEN 'day' WHEN p IN ('week', 'wk', 'ww') THEN 'week' WHEN p IN ('weekday', 'dw') THEN 'dow'
            WHEN p IN ('hour', 'hh') THEN 'hour' WHEN p IN ('minute', 'mi', 'n') THEN 'minute'
            WHEN p IN ('second', 'ss', 's') THEN 'second' ELSE 'millisecond' END $$;
        CREATE OR REPLACE FUNCTION tsql.dateadd(p text, n float8, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
            SELECT d + n * CASE tsql.unit(p) WHEN 'year' THEN interval '1 year' WHEN 'quarter' THEN interval '3 months'
                WHEN 'month' THEN interval '1 month' WHEN 'week' THEN interval '7 days' WHEN 'hour' THEN interval '1 hour'
                WHEN 'minute' THEN interval '1 minute' WHEN 'second' THEN interval '1 second'
                WHEN 'millisecond' THEN interval '1 millisecond' ELSE interval '1 day' END $$;
        CREATE OR REPLACE FUNCTION tsql.datediff(p text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
            SELECT (CASE tsql.unit(p) WHEN 'year' THEN extract(year FROM b) - extract(year FROM a)
                WHEN 'quarter' THEN (extract(year FROM b) - extract(year FROM a)) * 4 + extract(quarter FROM b) - extract(quarter FROM a)
                WHEN 'month' THEN (extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a)
                WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
                WHEN 'hour' THEN extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600
                WHEN 'minute' THEN extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60
                WHEN 'second' THEN extract(epoch FROM date_trunc('second', b) - date_trunc('second', a))
                WHEN 'millisecond' THEN extract(epoch FROM b - a) * 1000 ELSE b::date - a::date END)::int $$;
        CREATE OR REPLACE FUNCTION tsql.datepart(p text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
            SELECT CASE tsql.unit(p) WHEN 'dow' THEN extract(dow FROM d)::int + 1
                WHEN 'millisecond' THEN extract(milliseconds FROM d)::int % 1000
                ELSE date_part(tsql.unit(p), d)::int END $$;
        CREATE OR REPLACE FUNCTION tsql.tcat(a text, b text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT a || b $$;
        CREATE OR REPLACE FUNCTION tsql.ccat(a tsql.citext, b tsql.citext) RETURNS tsql.citext LANGUAGE sql IMMUTABLE
            AS $$ SELECT (a::text || b::text)::tsql.citext $$;
        DO $$ BEGIN
            IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype) THEN
                CREATE OPERATOR tsql.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql.tcat);
                CREATE OPERATOR tsql.+ (LEFTARG = tsql.citext, RIGHTARG = tsql.citext, FUNCTION = tsql.ccat);
            END IF;
        END $$;
        CREATE OR REPLACE VIEW tsql.syscolumns AS
            SELECT a.attrelid::int AS id, coalesce(nullif(split_part(col_description(a.attrelid, a.attnum), '|', 1), ''), a.attname)::tsql.citext AS name,
                a.attnum::int AS colid, (NOT a.attnotnull)::int AS isnullable
            FROM pg_attribute a WHERE a.attnum > 0 AND NOT a.attisdropped;
        CREATE OR REPLACE VIEW tsql.sysobjects AS
            SELECT c.oid::int AS id, coalesce(obj_description(c.oid, 'pg_class'), c.relname)::tsql.citext AS name,
                (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::tsql.citext AS xtype, (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::tsql.citext AS type
            FROM pg_class c WHERE c.relkind IN ('r', 'v') AND c.relnamespace = (SELECT oid FROM pg_namespace WHERE nspname = current_schema())
            UNION ALL SELECT p.id, p.name::tsql.citext, 'P', 'P' FROM tsql.procs p WHERE p.sch = current_schema();
        """;

    static int Main(string[] args)
    {
        string Arg(string n) { int i = Array.IndexOf(args, n); return i >= 0 && i + 1 < args.Length ? args[i + 1] : null; }
        ds = NpgsqlDataSource.Create(Cs);
        using (var c = Open())
        {
            using (var cmd = new NpgsqlCommand(Setup, c)) cmd.ExecuteNonQuery();
            c.ReloadTypes();
        }
        string file = Arg("-i");
        if (file != null)
        {
            var s = new Session(null);
            s.Open(Arg("-d") ?? "master", true);
            // Only a bare GO separates batches: a GO with a repeat count, which sqlcmd accepts,
            // stays inside the batch text.
            foreach (var b in Regex.Split(File.ReadAllText(file), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (b.Trim() == "") continue;
                s.Batch(b);
                // Stops at the first failing batch with exit code 1, whereas sqlcmd without -b
                // goes on to the next batch.
                if (s.LastError != null) { Console.Error.WriteLine(s.LastError); return 1; }
            }
            return 0;
        }
        var l = new TcpListener(IPAddress.Loopback, int.Parse(Env("SQLSTANDIN_PORT", "1433")));
        l.Start();
        Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}, PostgreSQL: {Cs}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            c.NoDelay = true;
            new Thread(() =>
            {
                try { using (c) new Session(new TdsPipe(c.GetStream())).Run(); }
                catch (Exception e) { Console.Error.WriteLine(e.Message); }
            }) { IsBackground = true }.Start();
        }
    }
}
