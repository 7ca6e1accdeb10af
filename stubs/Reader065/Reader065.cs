// Stands in for the 065 reader that Comm065 talks to over a serial line. Run on the far end of a pseudo-
// terminal:  socat PTY,link=/tmp/ttyR065,raw,echo=0 EXEC:"mono Reader065.exe state.txt"
// It reads Comm065's 7F frames on stdin and answers them on stdout from the state file: "id N", "time
// yyyy-MM-dd HH:mm:ss", "record SPOT INSPECTOR yyyy-MM-dd HH:mm:ss" (cards in hex); "silent" never
// answers, "corrupt" answers with a wrong sum. Setting the time writes it back to the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Reader065
{
    static class Program
    {
        static void Main(string[] args)
        {
            Stream input = Console.OpenStandardInput(), output = Console.OpenStandardOutput();
            List<byte> frame = null;
            int b;
            while ((b = input.ReadByte()) >= 0)
            {
                if (b != 0x7f)
                {
                    if (frame != null)
                        frame.Add((byte)b);
                    continue;
                }
                if (frame == null || frame.Count == 0)
                {
                    frame = new List<byte>();
                    continue;
                }
                byte[] reply = Answer(args[0], Unescape(frame));
                frame = null;
                if (reply != null)
                {
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
        }

        // d: address(2) command length(2) payload sum(2), unescaped.
        static byte[] Answer(string path, byte[] d)
        {
            string[] state = File.ReadAllLines(path);
            if (d.Length < 7 || Value(state, "silent") != null || (Sum(d.Take(d.Length - 2)) & 0xffff) != ((d[d.Length - 2] << 8) | d[d.Length - 1]))
                return null;
            string[] records = state.Where(l => l.StartsWith("record ")).ToArray();
            byte[] payload = new byte[0];
            switch (d[2])
            {
                case 0x20: // the ID goes back as the frame address
                    break;
                case 0x25:
                    payload = BE(records.Length, 4);
                    break;
                case 0x22:
                    DateTime t = new DateTime(d[5] * 1000 + d[6] * 100 + d[7] * 10 + d[8], d[9], d[10], d[11], d[12], d[13]);
                    File.WriteAllLines(path, state.Select(l => l.StartsWith("time ") ? "time " + t.ToString("yyyy-MM-dd HH:mm:ss") : l));
                    break;
                case 0x23:
                    payload = records.Skip((d[5] << 24) | (d[6] << 16) | (d[7] << 8) | d[8]).SelectMany(Record).ToArray();
                    break;
                default:
                    return null;
            }
            List<byte> r = new List<byte>(BE(int.Parse(Value(state, "id")), 2));
            r.Add(0);
            r.AddRange(BE(payload.Length, 2));
            r.AddRange(payload);
            r.AddRange(BE(Sum(r) + (Value(state, "corrupt") != null ? 1 : 0), 2));
            List<byte> o = new List<byte> { 0x7f };
            foreach (byte x in r)
                o.AddRange(x == 0x7f ? new byte[] { 0x7e, 0x5e } : x == 0x7e ? new byte[] { 0x7e, 0x5d } : new[] { x });
            o.Add(0x7f);
            return o.ToArray();
        }

        // The 174-byte record of the 6091 layout: inspector card at 6, spot card at 14, time at 18.
        static byte[] Record(string line)
        {
            string[] f = line.Split(' ');
            DateTime t = DateTime.ParseExact(f[3] + " " + f[4], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            byte[] r = new byte[174];
            BE(long.Parse(f[2], NumberStyles.HexNumber), 4).CopyTo(r, 6);
            BE(long.Parse(f[1], NumberStyles.HexNumber), 4).CopyTo(r, 14);
            new byte[] { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second }.CopyTo(r, 18);
            return r;
        }

        static byte[] Unescape(List<byte> f)
        {
            List<byte> d = new List<byte>();
            for (int i = 0; i < f.Count; i++)
                d.Add(f[i] == 0x7e && i + 1 < f.Count ? (f[++i] == 0x5e ? (byte)0x7f : (byte)0x7e) : f[i]);
            return d.ToArray();
        }

        static string Value(string[] state, string key)
        {
            return state.Where(l => l == key || l.StartsWith(key + " ")).Select(l => l.Substring(key.Length).Trim()).FirstOrDefault();
        }

        static int Sum(IEnumerable<byte> bytes)
        {
            return bytes.Sum(x => (int)x);
        }

        static byte[] BE(long v, int n)
        {
            return Enumerable.Range(0, n).Select(i => (byte)(v >> (8 * (n - 1 - i)))).ToArray();
        }
    }

    /// <summary>
    /// Lets Mono open the stand-in's pseudo-terminal as a serial port: maps Mono's set_signal to
    /// libptysignal.so (ptysignal.c). Call once, before the first port is opened.
    /// </summary>
    public static class Pty
    {
        [DllImport("__Internal")]
        static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        public static void MapSignals()
        {
            string lib = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Pty).Assembly.CodeBase).LocalPath), "libptysignal.so");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", lib, "set_signal");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }
    }
}
