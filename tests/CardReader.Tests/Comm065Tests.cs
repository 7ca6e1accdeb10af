using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Comm065;
using Reader065;
using Xunit;

namespace CardReader.Tests
{
    public class Comm065Tests
    {
        /// <summary>
        /// One fixed folder; every Ask overwrites its state.txt and replaces its tty link.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "reader065");
        /// <summary>
        /// Two records for reader 258; the second one's card values end in 7F and 7E.
        /// </summary>
        const string Records = "id 258\nrecord 0A0B0C0D 00012345 2026-05-04 07:30:00\nrecord 0A0B0C7F 0001237E 2026-05-04 08:15:20\n";

        /// <summary>
        /// Runs once, before the first test of the class.
        /// </summary>
        static Comm065Tests()
        {
            Pty.MapSignals();
        }

        // Puts the reader stand-in with this state on a fresh pseudo-terminal, starts a job of a
        // Comm065 on it and pumps messages until the job's event has come (or 10 s have passed).
        static T Ask<T>(string state, Action<Comm065.Comm065, Action<T>> job) where T : EventArgs
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "state.txt"), state);
            string tty = Path.Combine(Dir, "tty");
            File.Delete(tty); // the last socat was killed and left its link
            Process socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=" + tty + ",raw,echo=0 \"EXEC:mono " + new Uri(typeof(Pty).Assembly.CodeBase).LocalPath + " " + Path.Combine(Dir, "state.txt") + "\"") { UseShellExecute = false });
            try
            {
                // One 10-second deadline covers both the wait for the link and the wait for the
                // event.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!File.Exists(tty) && DateTime.Now < end)
                    Thread.Sleep(20);
                // The reader is disposed before the finally block kills socat.
                using (Comm065.Comm065 reader = new Comm065.Comm065())
                {
                    T got = null;
                    reader.PortName = tty;
                    // The job subscribes its handler and starts the request; the callback stores
                    // the event args, which ends the loop below.
                    job(reader, e => got = e);
                    while (got == null && DateTime.Now < end)
                    {
                        // Pumps the WinForms loop, polling got every 5 ms.
                        Application.DoEvents();
                        Thread.Sleep(5);
                    }
                    // Null when the deadline passed without an event.
                    return got;
                }
            }
            finally
            {
                // Killed even when the job fails; the link it leaves is removed by the next Ask.
                socat.Kill();
                socat.WaitForExit();
            }
        }

        [Fact]
        public void GetDeviceIDRaisesTheReadersID()
        {
            int kept = 0;
            // kept reads DeviceID inside the handler, so the property must already hold 258 when
            // the event is raised.
            GetDeviceID65EventArgs e = Ask<GetDeviceID65EventArgs>("id 258\n", (r, done) => { r.OnGetDeviceID65 += (s, a) => { kept = r.DeviceID; done(a); }; r.GetDeviceID(); });
            Assert.Equal(0, e.Result);
            Assert.Equal(258, e.DeviceID);
            Assert.Equal(258, kept);
        }

        [Fact]
        public void GetRecordCountRaisesTheCount()
        {
            GetRecordCount65EventArgs e = Ask<GetRecordCount65EventArgs>(Records, (r, done) => { r.OnGetRecordCount65 += (s, a) => done(a); r.GetRecordCount(); });
            Assert.Equal(0, e.Result);
            Assert.Equal(2, e.Count);
        }

        [Fact]
        public void GetDataRaisesTheRecords()
        {
            // The second record holds 7F and 7E, which travel escaped.
            GetData65EventArgs e = Ask<GetData65EventArgs>(Records, (r, done) => { r.OnGetData65 += (s, a) => done(a); r.GetData(0); });
            Assert.Equal(0, e.Result);
            Assert.Equal(2, e.Records.Count);
            Assert.Equal("0A0B0C0D", e.Records[0].SpotCard);
            Assert.Equal("00012345", e.Records[0].InspectorCard);
            Assert.Equal(new DateTime(2026, 5, 4, 7, 30, 0), e.Records[0].CheckTime);
            Assert.Equal("0A0B0C7F", e.Records[1].SpotCard);
            Assert.Equal("0001237E", e.Records[1].InspectorCard);
            // Index counts records from 0, so the second is 1.
            Assert.Equal(1, e.Records[1].Index);
        }

        [Fact]
        public void SetTimerSetsTheReadersClock()
        {
            SetTimer65EventArgs e = Ask<SetTimer65EventArgs>("id 1\ntime 2000-01-01 00:00:00\n", (r, done) => { r.OnSetTimer65 += (s, a) => done(a); r.SetTimer(new DateTime(2026, 12, 31, 23, 58, 7)); });
            Assert.Equal(0, e.Result);
            Assert.Contains("time 2026-12-31 23:58:07", File.ReadAllText(Path.Combine(Dir, "state.txt")));
        }

        [Fact]
        public void SilentLineGivesTimeout()
        {
            Assert.Equal(1, Ask<GetDeviceID65EventArgs>("silent\n", (r, done) => { r.OnGetDeviceID65 += (s, a) => done(a); r.GetDeviceID(); }).Result);
        }

        [Fact]
        public void CorruptReplyGivesDataError()
        {
            // A corrupt line after the records makes the data read end with Result 2.
            Assert.Equal(2, Ask<GetData65EventArgs>(Records + "corrupt\n", (r, done) => { r.OnGetData65 += (s, a) => done(a); r.GetData(0); }).Result);
        }
    }
}
