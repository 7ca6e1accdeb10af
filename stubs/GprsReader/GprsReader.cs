// Stands in for a GPRS patrol reader (the TCP client of WebPatrolServer's Listen): it sends one "6091" frame
// (7F DEV FID LEN payload CK 7F, 7E/7F escaped) and reads the server's reply. Usage:
//   GprsReader <port> time <device>
//   GprsReader <port> record|alarm <device> <spot card hex> <person card hex> [yyyy-MM-dd HH:mm:ss]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;

namespace GprsReader
{
    public class Reader : IDisposable
    {
        private readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        public Reader(string host, int port)
        {
            socket.Connect(host, port);
        }

        public static byte[] Frame(int device, byte fid, byte[] payload)
        {
            List<byte> raw = new List<byte> { (byte)(device >> 8), (byte)device, fid, (byte)(payload.Length >> 8), (byte)payload.Length };
            raw.AddRange(payload);
            int ck = 0;
            foreach (byte b in raw) ck += b;
            raw.Add((byte)(ck >> 8));
            raw.Add((byte)ck);
            List<byte> frame = new List<byte> { 0x7f };
            foreach (byte b in raw)
            {
                if (b == 0x7e || b == 0x7f) frame.AddRange(new byte[] { 0x7e, (byte)(b == 0x7e ? 0x5d : 0x5e) });
                else frame.Add(b);
            }
            frame.Add(0x7f);
            return frame.ToArray();
        }

        /// <summary>The 174-byte record of a 0x23 frame: person card [6..9], spot card [14..17], time [18..23], no items.</summary>
        public static byte[] Record(uint spot, uint person, DateTime time)
        {
            byte[] p = new byte[174];
            Put(p, 6, person);
            Put(p, 14, spot);
            PutTime(p, 18, time);
            return p;
        }

        /// <summary>The payload of a 0x45 alarm: person card [4..7], spot card [12..15], time [16..21].</summary>
        public static byte[] Alarm(uint spot, uint person, DateTime time)
        {
            byte[] p = new byte[22];
            Put(p, 4, person);
            Put(p, 12, spot);
            PutTime(p, 16, time);
            return p;
        }

        static void Put(byte[] p, int at, uint v)
        {
            p[at] = (byte)(v >> 24); p[at + 1] = (byte)(v >> 16); p[at + 2] = (byte)(v >> 8); p[at + 3] = (byte)v;
        }

        static void PutTime(byte[] p, int at, DateTime t)
        {
            byte[] f = { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second };
            f.CopyTo(p, at);
        }

        /// <summary>Sends the bytes and returns the reply, or an empty array when none came within waitMs.</summary>
        public byte[] Send(byte[] frame, int waitMs = 5000)
        {
            socket.Send(frame);
            byte[] buf = new byte[1000];
            if (!socket.Poll(waitMs * 1000, SelectMode.SelectRead)) return new byte[0];
            int n = socket.Receive(buf);
            Array.Resize(ref buf, n);
            return buf;
        }

        public void Dispose()
        {
            socket.Close();
        }

        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("GprsReader <port> time <device> | <port> record|alarm <device> <spot hex> <person hex> [time]");
                return 2;
            }
            int device = int.Parse(args[2]);
            byte[] frame;
            if (args[1] == "time")
                frame = Frame(device, 0x22, new byte[0]);
            else
            {
                uint spot = uint.Parse(args[3], NumberStyles.HexNumber), person = uint.Parse(args[4], NumberStyles.HexNumber);
                DateTime time = args.Length > 5 ? DateTime.Parse(args[5], CultureInfo.InvariantCulture) : DateTime.Now;
                frame = args[1] == "alarm" ? Frame(device, 0x45, Alarm(spot, person, time)) : Frame(device, 0x23, Record(spot, person, time));
            }
            using (Reader r = new Reader("127.0.0.1", int.Parse(args[0])))
            {
                Console.WriteLine("sent  " + BitConverter.ToString(frame).Replace("-", " "));
                Console.WriteLine("reply " + BitConverter.ToString(r.Send(frame)).Replace("-", " "));
            }
            return 0;
        }
    }
}
