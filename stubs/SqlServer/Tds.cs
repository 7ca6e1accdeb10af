// Stands in for SQL Server: the TDS 7.x wire format (packets, tokens, data types) that SqlClient speaks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlStandIn;

// How a column travels: the TDS type chosen for it, with its size, precision and scale.
enum Kind { I1, I2, I4, I8, Bit, Dec, F4, F8, DT, NVar, NMax, Image, Guid }

sealed class Col
{
    public string Name = "", Table = "";
    public Kind K;
    public int Len = 4000;
    public byte Prec = 18, Scale;
    public bool Identity;
}

// Packets: an 8-byte header, messages split at the negotiated packet size.
sealed class TdsPipe(Stream s)
{
    public int PacketSize = 4096;

    public (byte type, byte status, byte[] data)? Read()
    {
        var ms = new MemoryStream();
        byte type = 0, first = 0;
        bool start = true;
        var h = new byte[8];
        while (true)
        {
            if (!Fill(h)) return null;
            if (start) { type = h[0]; first = h[1]; start = false; }
            var body = new byte[((h[2] << 8) | h[3]) - 8];
            if (!Fill(body)) return null;
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, first, ms.ToArray());
        }
    }

    bool Fill(byte[] b)
    {
        for (int n = 0; n < b.Length;)
        {
            int r = s.Read(b, n, b.Length - n);
            if (r <= 0) return false;
            n += r;
        }
        return true;
    }

    public void Send(byte type, byte[] data)
    {
        int max = PacketSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            // The SPID and window bytes stay zero in this stub, while SQL Server puts the
            // session's SPID in bytes 4 and 5 of each packet it sends.
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
            Array.Copy(data, off, p, 8, n);
            s.Write(p);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

// Token stream written by the server.
sealed class TdsOut
{
    readonly MemoryStream m = new();
    readonly BinaryWriter w;
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    public TdsOut() { w = new BinaryWriter(m, Encoding.Unicode); }
    public int Length => (int)m.Length;

    public byte[] Take() { var b = m.ToArray(); m.SetLength(0); return b; }
    void B(int v) => w.Write((byte)v);
    void U16(int v) => w.Write((ushort)v);
    void BStr(string s) { B(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    void UStr(string s) { U16(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    public void Done(int status, int cmd, long rows, byte token = 0xFD) { B(token); U16(status); U16(cmd); w.Write(rows); }
    public void ReturnStatus(int v) { B(0x79); w.Write(v); }

    public void Message(int number, int cls, string msg, string proc = "", bool info = false)
    {
        var n = Encoding.Unicode;
        B(info ? 0xAB : 0xAA);
        U16(4 + 1 + 1 + 2 + n.GetByteCount(msg) + 1 + n.GetByteCount("standin") + 1 + n.GetByteCount(proc) + 4);
        w.Write(number); B(1); B(cls); UStr(msg); BStr("standin"); BStr(proc); w.Write(1);
    }

    public void Env(int type, string nv, string ov)
    {
        B(0xE3); U16(1 + 1 + nv.Length * 2 + 1 + ov.Length * 2); B(type); BStr(nv); BStr(ov);
    }

    public void EnvBytes(int type, byte[] nv, byte[] ov)
    {
        B(0xE3); U16(1 + 1 + nv.Length + 1 + ov.Length); B(type); B(nv.Length); w.Write(nv); B(ov.Length); w.Write(ov);
    }

    /// <summary>
    /// The program name and version bytes are fixed here, while SQL Server reports its own build;
    /// only the TDS version comes from the caller.
    /// </summary>
    public void LoginAck(uint version)
    {
        const string prog = "Microsoft SQL Server";
        B(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4); B(1);
        B((int)(version >> 24)); B((int)(version >> 16)); B((int)(version >> 8)); B((int)version);
        BStr(prog); B(15); B(0); B(0x07); B(0xD0);
    }

    public void ColMetadata(IList<Col> cols)
    {
        B(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            // Every column is flagged nullable here, NOT NULL ones included, unlike SQL Server,
            // which clears that flag for columns that reject NULL.
            w.Write(0); U16(0x01 | 0x08 | (c.Identity ? 0x10 : 0));
            switch (c.K)
            {
                case Kind.I1: B(0x26); B(1); break;
                case Kind.I2: B(0x26); B(2); break;
                case Kind.I4: B(0x26); B(4); break;
                case Kind.I8: B(0x26); B(8); break;
                case Kind.Bit: B(0x68); B(1); break;
                case Kind.Dec: B(0x6C); B(17); B(c.Prec); B(c.Scale); break;
                case Kind.F4: B(0x6D); B(4); break;
                case Kind.F8: B(0x6D); B(8); break;
                // All date and time kinds go out as 8-byte datetime here, whereas SQL Server sends
                // date, time, datetime2 and datetimeoffset columns as their own types.
                case Kind.DT: B(0x6F); B(8); break;
                case Kind.Guid: B(0x24); B(16); break;
                // Every character column is sent as nvarchar with one fixed collation, while SQL
                // Server sends char and varchar as single-byte types with the column's own
                // collation.
                case Kind.NVar: B(0xE7); U16(Math.Min(c.Len, 4000) * 2); w.Write(Collation); break;
                case Kind.NMax: B(0xE7); U16(0xFFFF); w.Write(Collation); break;
                case Kind.Image: B(0x22); w.Write(0x7FFFFFFF); B(1); UStr(c.Table); break;
            }
            BStr(c.Name);
        }
    }

    public void Row(IList<Col> cols, object[] vals)
    {
        B(0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            object v = vals[i];
            var c = cols[i];
            if (v == null || v is DBNull)
            {
                switch (c.K)
                {
                    case Kind.NVar: U16(0xFFFF); break;
                    case Kind.NMax: w.Write(ulong.MaxValue); break;
                    default: B(0); break;
                }
                continue;
            }
            switch (c.K)
            {
                case Kind.I1: B(1); B(Convert.ToByte(v)); break;
                case Kind.I2: B(2); w.Write(Convert.ToInt16(v)); break;
                case Kind.I4: B(4); w.Write(Convert.ToInt32(v)); break;
                case Kind.I8: B(8); w.Write(Convert.ToInt64(v)); break;
                case Kind.Bit: B(1); B(v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v) != 0 ? 1 : 0); break;
                case Kind.F4: B(4); w.Write(Convert.ToSingle(v)); break;
                case Kind.F8: B(8); w.Write(Convert.ToDouble(v)); break;
                case Kind.Guid: B(16); w.Write(((Guid)v).ToByteArray()); break;
                case Kind.Dec:
                    {
                        var d = Convert.ToDecimal(v);
                        var mag = BigInteger.Abs(new BigInteger(Math.Round(d * Pow10(c.Scale))));
                        var bytes = new byte[16];
                        mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                        B(17); B(d < 0 ? 0 : 1); w.Write(bytes);
                        break;
                    }
                case Kind.DT:
                    {
                        var t = v is TimeSpan ts ? new DateTime(1900, 1, 1) + ts : v is DateOnly dd ? dd.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v);
                        B(8); w.Write((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays);
                        w.Write((uint)Math.Min(Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond), 25919999));
                        break;
                    }
                case Kind.NVar:
                    { var s = Encoding.Unicode.GetBytes(Text(v)); U16(s.Length); w.Write(s); break; }
                case Kind.NMax:
                    {
                        var s = Encoding.Unicode.GetBytes(Text(v));
                        w.Write((ulong)s.Length);
                        if (s.Length > 0) { w.Write(s.Length); w.Write(s); }
                        w.Write(0);
                        break;
                    }
                // Binary values always travel as image with a zeroed text pointer and timestamp,
                // while SQL Server sends binary and varbinary columns as their own types.
                case Kind.Image:
                    { var s = (byte[])v; B(16); w.Write(new byte[24]); w.Write(s.Length); w.Write(s); break; }
            }
        }
    }

    static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }

    public static string Text(object v) => v switch
    {
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
        bool b => b ? "1" : "0",
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString()
    };
}

// TYPE_INFO and values read from the client (RPC parameters, bulk-load rows), and LOGIN7.
sealed class TdsIn(byte[] b, int p = 0)
{
    public int P = p;
    public bool More => P < b.Length;
    public byte B() => b[P++];
    public byte Peek() => b[P];
    public ushort U16() { var v = BitConverter.ToUInt16(b, P); P += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(b, P); P += 4; return v; }
    public long I64() { var v = BitConverter.ToInt64(b, P); P += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, P, r, 0, n); P += n; return r; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BStr() => Str(B());
    public string UStr() => Str(U16());

    public sealed class TI { public byte T; public int Len; public byte Prec, Scale; }

    public TI TypeInfo(bool bulk)
    {
        var t = new TI { T = B() };
        switch (t.T)
        {
            case 0x30: t.Len = 1; break;
            case 0x32: t.Len = 1; break;
            case 0x34: t.Len = 2; break;
            case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Len = 4; break;
            case 0x7F: case 0x3C: case 0x3D: case 0x3E: t.Len = 8; break;
            case 0x28: t.Len = -1; break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = B(); t.Len = -1; break;
            case 0x6A: case 0x6C: t.Len = B(); t.Prec = B(); t.Scale = B(); t.Len = -1; break;
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: B(); t.Len = -1; break;
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: t.Len = U16(); P += 5; break;
            case 0xA5: case 0xAD: t.Len = U16(); break;
            case 0x23: case 0x63: case 0x22:
                I32();
                if (t.T != 0x22) P += 5;
                if (bulk) { int parts = B(); for (int i = 0; i < parts; i++) UStr(); }
                t.Len = -2; break;
            default: throw new TsqlError(8016, $"The incoming TDS protocol stream is incorrect: type 0x{t.T:X2} is not supported.");
        }
        return t;
    }

    public object Value(TI t, bool bulk)
    {
        byte T = t.T;
        int len = t.Len;
        if (len == -1) { len = B(); if (len == 0) return null; }
        else if (len == -2)
        {
            if (bulk) { int tp = B(); if (tp == 0) return null; P += tp + 8; }
            len = I32();
            if (len == -1) return null;
            var raw = Bytes(len);
            // Single-byte text is decoded as Latin-1 here whatever collation the client sent,
            // whereas SQL Server uses that collation's code page.
            return T == 0x22 ? raw : T == 0x63 ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
        }
        else if (T is 0xE7 or 0xA7 or 0xEF or 0xAF or 0xA5 or 0xAD)
        {
            byte[] raw;
            if (len == 0xFFFF) raw = Plp();
            else { int n = U16(); raw = n == 0xFFFF ? null : Bytes(n); }
            if (raw == null) return null;
            return T is 0xA5 or 0xAD ? raw : T is 0xE7 or 0xEF ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
        }
        int s = P;
        P += len;
        switch (T)
        {
            case 0x30: return b[s];
            case 0x34: return BitConverter.ToInt16(b, s);
            case 0x38: return BitConverter.ToInt32(b, s);
            case 0x7F: return BitConverter.ToInt64(b, s);
            case 0x26: return len switch { 1 => b[s], 2 => BitConverter.ToInt16(b, s), 4 => BitConverter.ToInt32(b, s), _ => (object)BitConverter.ToInt64(b, s) };
            case 0x32: case 0x68: return b[s] != 0;
            case 0x3B: return BitConverter.ToSingle(b, s);
            case 0x3E: return BitConverter.ToDouble(b, s);
            case 0x6D: return len == 4 ? BitConverter.ToSingle(b, s) : BitConverter.ToDouble(b, s);
            case 0x24: return new Guid(b.AsSpan(s, 16));
            case 0x7A: return BitConverter.ToInt32(b, s) / 10000m;
            case 0x3C: case 0x6E:
                return len == 4 ? BitConverter.ToInt32(b, s) / 10000m
                    : (((long)BitConverter.ToInt32(b, s) << 32) | BitConverter.ToUInt32(b, s + 4)) / 10000m;
            case 0x6A: case 0x6C:
                {
                    var mag = new BigInteger(b.AsSpan(s + 1, len - 1), isUnsigned: true);
                    var d = (decimal)mag;
                    for (int i = 0; i < t.Scale; i++) d /= 10;
                    return b[s] == 0 ? -d : d;
                }
            case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, s)).AddMinutes(BitConverter.ToUInt16(b, s + 2));
            case 0x3D: case 0x6F:
                if (len == 4) goto case 0x3A;
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, s)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, s + 4) * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x28: return Date(s);
            case 0x29: return Time(s, len, t.Scale);
            case 0x2A: return Date(s + len - 3) + Time(s, len - 3, t.Scale);
            case 0x2B: return (Date(s + len - 5) + Time(s, len - 5, t.Scale)).AddMinutes(BitConverter.ToInt16(b, s + len - 2));
        }
        throw new TsqlError(8016, "Unsupported parameter type.");
    }

    DateTime Date(int s) => new DateTime(1, 1, 1).AddDays(b[s] | b[s + 1] << 8 | b[s + 2] << 16);

    TimeSpan Time(int s, int len, int scale)
    {
        long v = 0;
        for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[s + i];
        for (int i = scale; i < 7; i++) v *= 10;
        return new TimeSpan(v);
    }

    byte[] Plp()
    {
        if ((ulong)I64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    // LOGIN7: (TDS version, packet size, user, password, database).
    public static (uint ver, int packet, string user, string pwd, string db) Login(byte[] d)
    {
        string S(int at, bool pwd = false)
        {
            int off = BitConverter.ToUInt16(d, at), n = BitConverter.ToUInt16(d, at + 2) * 2;
            var r = new byte[n];
            for (int i = 0; i < n; i++)
            {
                int x = d[off + i];
                r[i] = pwd ? (byte)((((x ^ 0xA5) & 0x0F) << 4) | ((x ^ 0xA5) >> 4)) : (byte)x;
            }
            return Encoding.Unicode.GetString(r);
        }
        return (BitConverter.ToUInt32(d, 4), BitConverter.ToInt32(d, 8), S(40), S(44, true), S(68));
    }
}

sealed class TsqlError(int number, string msg, int cls = 16) : Exception(msg)
{
    public int Number = number, Class = cls;
}
