// Stand-in for VDevice, the wrapper of the native USB driver ZVDevice32.dll / ZVDevice64.dll, and for the
// readers it reaches. A reader answers each XDevice frame (7F | ID | CMD | LEN | data | sum | 7F, 7E/7F escaped)
// from a state file that a try or a test writes; uploads, the clock and clearing are written back to it.
// File: $VDEVICE_STATE, else <program folder>/Data/VDevice.xml. One <Reader> per attached reader ("VD n"):
// <VDevice>
//   <Reader ID="258" Type="65797" Version="1.5" Clock="2024-03-05 08:09:10" PageSize="1">
//     <Record User="12345678" Spot="00A1B2C3" Time="2024-03-05 08:09:10" Exceptions="7 9"/>  oldest first
//     (a camera reader's record: Values="5:1 6:12.5", item ID and value of each check item of the spot)
//     <Crash Time="2024-03-01 10:00:00"/>
//     <Finger Slot="3">hex of the 2048-byte template</Finger>
//     <Photo Dir="00A1B2C3" Name="00A1B2C300000000">base64 BMP</Photo>  (Dir "linknull": tied to no record)
//     uploads add <Spot Slot Card Name Confirm Items/>, <User Slot Card Name Fingers/>,
//     <CheckItem|Option|Unit Slot Name/> and the attributes Title and CurrentUser
//   </Reader>
// </VDevice>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace CardReader
{
    public class VDevice
    {
        static readonly DateTime Base = new DateTime(2000, 1, 1);
        readonly string file;
        readonly List<byte> input = new List<byte>(), output = new List<byte>();
        readonly List<byte[]> opened = new List<byte[]>();
        XDocument doc;
        XElement reader;
        uint error;

        public VDevice(string dll)
        {
            string s = Environment.GetEnvironmentVariable("VDEVICE_STATE");
            file = !string.IsNullOrEmpty(s) ? s : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "VDevice.xml");
        }

        public int EnumDevice()
        {
            doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("VDevice"));
            reader = null;
            return doc.Root.Elements("Reader").Count();
        }

        public bool DeviceSelect(int index)
        {
            if (doc == null) EnumDevice();
            reader = index < 0 ? null : doc.Root.Elements("Reader").ElementAtOrDefault(index);
            input.Clear(); output.Clear(); opened.Clear();
            error = reader == null ? 1u : 0u;
            return reader != null;
        }

        public void SetLogLevel(int level) { }

        public uint GetErrorNum() { return error; }

        public int Read(byte[] buf)
        {
            int n = Math.Min(buf.Length, output.Count);
            output.CopyTo(0, buf, 0, n);
            output.RemoveRange(0, n);
            return n;
        }

        public void Write(byte[] data)
        {
            if (reader == null) return;
            input.AddRange(data);
            int a, b;
            while ((a = input.IndexOf(0x7F)) >= 0 && (b = input.IndexOf(0x7F, a + 1)) > 0)
            {
                List<byte> f = new List<byte>();
                for (int i = a + 1; i < b; i++)
                    f.Add(input[i] == 0x7E && i + 1 < b ? (byte)(input[++i] == 0x5D ? 0x7E : 0x7F) : input[i]);
                input.RemoveRange(0, b + 1);
                Answer(f.ToArray());
            }
        }

        // A request is ID(4) CMD LEN(2) data sum(4); one with a bad sum or another reader's ID gets no answer.
        void Answer(byte[] f)
        {
            if (f.Length < 11 || f.Length != 11 + (f[5] << 8 | f[6])) return;
            uint sum = 0;
            for (int i = 0; i < f.Length - 4; i++) sum += f[i];
            uint id = (uint)Att(reader, "ID"), to = Be(f, 0, 4);
            if (sum != Be(f, f.Length - 4, 4) || (to != id && to != 0xFFFFFFFF)) return;
            byte[] d = f.Skip(7).Take(f.Length - 11).ToArray();
            List<byte> p = new List<byte>();
            List<XElement> records = reader.Elements("Record").ToList(), crashes = reader.Elements("Crash").ToList();
            switch (f[4])
            {
                case 0x2A: p.AddRange(ToBe(Att(reader, "Type"), 4)); break;
                case 0x26: Version v = Version.Parse((string)reader.Attribute("Version") ?? "1.0"); p.Add((byte)v.Major); p.Add((byte)v.Minor); break;
                case 0x40: p.AddRange(ToBe(records.Count, 4)); break;
                case 0x41:
                    List<XElement> page = records.Skip((int)Be(d, 0, 4)).Take(Math.Max(1, Att(reader, "PageSize"))).ToList();
                    p.AddRange(ToBe(page.Count, 2));
                    foreach (XElement r in page) p.AddRange(Record(r));
                    break;
                case 0x42: records.ForEach(r => r.Remove()); break;
                case 0x24: reader.SetAttributeValue("Clock", new DateTime(d[0] * 1000 + d[1] * 100 + d[2] * 10 + d[3], d[4], d[5], d[6], d[7], d[8]).ToString("yyyy-MM-dd HH:mm:ss")); break;
                case 0x43: p.AddRange(ToBe(crashes.Count, 4)); break;
                case 0x38:
                    List<XElement> cs = crashes.Skip((int)Be(d, 0, 4)).Take(100).ToList();
                    p.AddRange(ToBe(cs.Count, 2));
                    foreach (XElement c in cs) p.AddRange(ToBe((long)(Time(c) - Base).TotalSeconds, 4));
                    break;
                case 0x34:
                    bool f5 = d.Length == 510;
                    int items = f5 ? (int)Le(d, 4, 2) : 15, at = f5 ? 30 : 28, step = f5 ? 24 : 2, idAt = f5 ? 4 : 0;
                    Put("Spot", d, new XAttribute("Card", Le(d, f5 ? 6 : 4, 4).ToString("X8")), new XAttribute("Name", Text(d, f5 ? 10 : 8, 20)),
                        new XAttribute("Confirm", Le(d, 2, 2)), new XAttribute("Items", Ids(d, at + idAt, step, items)));
                    break;
                case 0x30: Put("User", d, new XAttribute("Card", Le(d, 18, 4).ToString("X8")), new XAttribute("Name", Text(d, 2, 16)), new XAttribute("Fingers", Ids(d, 24, 2, 3))); break;
                case 0x50: Put("CheckItem", d, new XAttribute("Name", Text(d, 4, 32))); break;
                case 0x51: Put("Option", d, new XAttribute("Name", Text(d, 4, 32))); break;
                case 0x52: Put("Unit", d, new XAttribute("Name", Text(d, 4, 32))); break;
                case 0x36: reader.SetAttributeValue("Title", Text(d, 2, 62)); break;
                case 0x37: reader.SetAttributeValue("CurrentUser", Be(d, 0, 2)); break;
                case 0x61: reader.Elements("Finger").Remove(); break;
                case 0x62:
                    List<int> slots = reader.Elements("Finger").Select(x => Att(x, "Slot")).ToList();
                    byte[] map = new byte[slots.Count == 0 ? 0 : slots.Max() / 8 + 1];
                    foreach (int s in slots) map[s / 8] |= (byte)(1 << (s % 8));
                    p.AddRange(ToBe(map.Length, 2)); p.AddRange(map);
                    break;
                case 0x63:
                    XElement fp = reader.Elements("Finger").FirstOrDefault(x => Att(x, "Slot") == Be(d, 0, 2));
                    byte[] t = new byte[2048];
                    if (fp != null) Array.Copy(Hex(fp.Value), t, Math.Min(2048, fp.Value.Length / 2));
                    p.AddRange(t);
                    break;
                case 0x64: Put("Finger", d, BitConverter.ToString(d, 2).Replace("-", "")); break;
            }
            if (new byte[] { 0x42, 0x24, 0x34, 0x30, 0x50, 0x51, 0x52, 0x36, 0x37, 0x61, 0x64 }.Contains(f[4])) doc.Save(file);

            List<byte> r2 = new List<byte>(ToBe(id, 4)) { 0 };
            r2.AddRange(ToBe(p.Count, 2)); r2.AddRange(p);
            r2.AddRange(ToBe(r2.Aggregate(0u, (c, x) => c + x), 4));
            output.Add(0x7F);
            foreach (byte x in r2)
                if (x == 0x7E || x == 0x7F) { output.Add(0x7E); output.Add((byte)(x == 0x7E ? 0x5D : 0x5E)); }
                else output.Add(x);
            output.Add(0x7F);
        }

        // 24 bytes: number of item values LE, user card LE, spot card LE, seconds since 2000 LE, 5 exception IDs LE;
        // then 8 bytes a value of Values ("itemID:value ..."): item ID LE, whole part LE (top bit: negative), ten-thousandths LE.
        static byte[] Record(XElement r)
        {
            string[] values = ((string)r.Attribute("Values") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] b = new byte[24 + 8 * values.Length];
            BitConverter.GetBytes((ushort)values.Length).CopyTo(b, 0);
            for (int i = 0; i < values.Length; i++)
            {
                decimal v = decimal.Parse(values[i].Split(':')[1], CultureInfo.InvariantCulture), a = Math.Abs(v);
                BitConverter.GetBytes(ushort.Parse(values[i].Split(':')[0])).CopyTo(b, 24 + 8 * i);
                BitConverter.GetBytes((uint)Math.Truncate(a) | (v < 0 ? 0x80000000u : 0)).CopyTo(b, 26 + 8 * i);
                BitConverter.GetBytes((ushort)((a - Math.Truncate(a)) * 10000)).CopyTo(b, 30 + 8 * i);
            }
            BitConverter.GetBytes(Convert.ToUInt32((string)r.Attribute("User"), 16)).CopyTo(b, 2);
            BitConverter.GetBytes(Convert.ToUInt32((string)r.Attribute("Spot"), 16)).CopyTo(b, 6);
            BitConverter.GetBytes((uint)(Time(r) - Base).TotalSeconds).CopyTo(b, 10);
            string[] ex = ((string)r.Attribute("Exceptions") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ex.Length && i < 5; i++) BitConverter.GetBytes(ushort.Parse(ex[i])).CopyTo(b, 14 + 2 * i);
            return b;
        }

        void Put(string name, byte[] d, params object[] content)
        {
            int slot = (int)Be(d, 0, 2);
            reader.Elements(name).Where(x => Att(x, "Slot") == slot).Remove();
            reader.Add(new XElement(name, new XAttribute("Slot", slot), content));
        }

        static int Att(XElement e, string name) { return (int)uint.Parse((string)e.Attribute(name) ?? "0"); }
        static DateTime Time(XElement e) { return DateTime.Parse((string)e.Attribute("Time"), CultureInfo.InvariantCulture); }
        static uint Be(byte[] d, int at, int n) { uint v = 0; for (int i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }
        static uint Le(byte[] d, int at, int n) { uint v = 0; for (int i = n - 1; i >= 0; i--) v = v << 8 | d[at + i]; return v; }
        static byte[] ToBe(long v, int n) { byte[] b = new byte[n]; for (int i = n - 1; i >= 0; i--, v >>= 8) b[i] = (byte)v; return b; }
        static byte[] Hex(string s) { return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray(); }

        static string Text(byte[] d, int at, int n)
        {
            int len = 0;
            while (len < n && at + len < d.Length && d[at + len] != 0) len++;
            return Encoding.Default.GetString(d, at, len);
        }

        static string Ids(byte[] d, int at, int step, int count)
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < count && at + step * i + 1 < d.Length; i++)
                if (Le(d, at + step * i, 2) != 0xFFFF) ids.Add(Le(d, at + step * i, 2).ToString());
            return string.Join(" ", ids);
        }

        // The photo store: 0:/Index.lst lists the folders, 0:/<dir>/Index.lst their photos, 0:/<dir>/<name>.bmp one photo.
        byte[] FileData(string path)
        {
            string[] p = path.Trim('\0', '\n', ' ').ToUpperInvariant().Split('/');
            IEnumerable<XElement> photos = reader == null ? new XElement[0] : reader.Elements("Photo");
            if (p.Length == 2 && p[1] == "INDEX.LST")
                return Encoding.ASCII.GetBytes(string.Join("\n", photos.Select(x => (string)x.Attribute("Dir")).Where(x => x.ToUpperInvariant() != "LINKNULL").Distinct()));
            if (p.Length != 3) return null;
            photos = photos.Where(x => ((string)x.Attribute("Dir")).ToUpperInvariant() == p[1]);
            if (p[2] == "INDEX.LST") return Encoding.ASCII.GetBytes(string.Join("\n", photos.Select(x => (string)x.Attribute("Name"))));
            XElement ph = photos.FirstOrDefault(x => ((string)x.Attribute("Name")).ToUpperInvariant() + ".BMP" == p[2]);
            return ph == null ? null : Convert.FromBase64String(ph.Value);
        }

        public bool FileGetInfo(byte[] path, byte[] info, out int length)
        {
            byte[] data = FileData(Encoding.ASCII.GetString(path));
            length = data == null ? -1 : data.Length;
            error = data == null ? 2u : 0u;
            if (data == null) return false;
            opened.Add(data);
            BitConverter.GetBytes(opened.Count - 1).CopyTo(info, 0);
            return true;
        }

        public bool FileRead(byte[] info, byte[] data, int len, out int actual, int timeoutMs)
        {
            byte[] f = opened[BitConverter.ToInt32(info, 0)];
            actual = Math.Min(len, Math.Min(f.Length, data.Length));
            Array.Copy(f, data, actual);
            return true;
        }

        public bool FileDelete(byte[] name)
        {
            if (reader == null) return false;
            string n = Encoding.ASCII.GetString(name).Trim('\0', '\n', ' ').ToUpperInvariant();
            reader.Elements("Photo").Where(x => n == "DELETE ALL" || n.EndsWith("/" + ((string)x.Attribute("Name")).ToUpperInvariant() + ".BMP")).Remove();
            doc.Save(file);
            return true;
        }
    }
}
