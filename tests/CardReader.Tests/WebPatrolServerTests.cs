/*
 * Runs WebPatrolServer's main window on its own STA thread, listening on a free loopback port
 * written into Settings.xml, and talks to it over TCP through the GprsReader stub, which builds
 * frames and returns the reply bytes. Each test sends frames and checks both the reply and the
 * rows the server wrote to the test database. BindDevice must run first for the device to be
 * known; without it a record is answered with F1 F2. Dispose closes the window on its own thread,
 * waits for that thread and deletes the settings file.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WebPatrolServer;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>
    /// WebPatrolServer's window started on the port of Settings.xml, a loopback reader (stubs/GprsReader) sending it frames.
    /// </summary>
    public class WebPatrolServerTests : IDisposable
    {
        /// <summary>
        /// 0x0102 is 258 in decimal, the value the server writes as MeterID and DeviceID.
        /// </summary>
        const int Device = 0x0102;
        static readonly DateTime When = new DateTime(2024, 3, 5, 8, 9, 10);
        readonly string cnn = TestDb.Fresh();
        readonly string settings = Path.Combine(Application.StartupPath, "Settings.xml");
        readonly int port;
        readonly Thread ui;
        MainForm form;

        public WebPatrolServerTests()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // server can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            File.WriteAllText(settings, "<Settings><Port>" + port + "</Port></Settings>");
            ManualResetEvent shown = new ManualResetEvent(false);
            // The form is built and run on one STA thread with its own message loop; Shown signals
            // that the window is up.
            ui = new Thread(() => { form = new MainForm(); form.Shown += delegate { shown.Set(); }; Application.Run(form); });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Fails the setup if the window is not shown within 30 seconds.
            Assert.True(shown.WaitOne(30000));
        }

        public void Dispose()
        {
            // The form belongs to the ui thread, so Close is marshalled there; closing ends
            // Application.Run and lets the thread be joined.
            form.Invoke((MethodInvoker)form.Close);
            ui.Join(10000);
            File.Delete(settings);
        }

        /// <summary>
        /// Each call opens a fresh connection, sends one frame and waits up to waitMs for the
        /// reply.
        /// </summary>
        byte[] Send(byte[] frame, int waitMs = 5000)
        {
            using (GprsReader.Reader r = new GprsReader.Reader("127.0.0.1", port))
                return r.Send(frame, waitMs);
        }

        void Exec(string sql, params object[] values)
        {
            using (SqlConnection cn = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        DataTable Query(string sql)
        {
            DataTable dt = new DataTable();
            // Fill opens and closes the connection itself.
            new SqlDataAdapter(sql, cnn).Fill(dt);
            return dt;
        }

        void BindDevice()
        {
            Exec("INSERT INTO Route (RouteID, Name, ParentID) VALUES (@p0, @p1, @p2)", 7, "North", 0);
            // Links the device number to route 7, which then appears as RouteID on the stored
            // rows.
            Exec("INSERT INTO Meters (ID, MeterID, RouteID, SN) VALUES (@p0, @p1, @p2, @p3)", 1, Device, 7, "");
        }

        [Fact]
        public void TimeSyncIsAnsweredWithTheServersTime()
        {
            byte[] r = Send(GprsReader.Reader.Frame(Device, 0x22, new byte[0]));

            Assert.Equal(11, r.Length);
            Assert.Equal("In", Encoding.ASCII.GetString(r, 0, 2));
            // The year comes as four decimal digits, e.g. 2, 0, 2, 4 gives 2024, then month, day,
            // hour, minute and second.
            DateTime t = new DateTime(r[2] * 1000 + r[3] * 100 + r[4] * 10 + r[5], r[6], r[7], r[8], r[9], r[10]);
            // Allows ten seconds between the server's clock and this one.
            Assert.True(Math.Abs((DateTime.Now - t).TotalSeconds) < 10);
        }

        [Fact]
        public void RecordOfABoundDeviceIsStoredAndAcknowledgedWithItsTime()
        {
            BindDevice();
            byte[] frame = GprsReader.Reader.Frame(Device, 0x23, GprsReader.Reader.Record(0x0A0B0C0D, 0x12345678, When));

            // The acknowledgement is "In" (0x49 0x6e) followed by When with a two-digit year: 24,
            // 3, 5, 8, 9, 10.
            Assert.Equal(new byte[] { 0x49, 0x6e, 24, 3, 5, 8, 9, 10 }, Send(frame));
            DataTable dt = Query("SELECT DeviceID, rcData FROM rcData");
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal(Device.ToString(), dt.Rows[0]["DeviceID"].ToString());
            // The stored blob equals the frame byte for byte.
            Assert.Equal(frame, (byte[])dt.Rows[0]["rcData"]);
        }

        [Fact]
        public void RecordOfAnUnboundDeviceGetsF1F2()
        {
            byte[] frame = GprsReader.Reader.Frame(Device, 0x23, GprsReader.Reader.Record(0x0A0B0C0D, 0x12345678, When));

            Assert.Equal(new byte[] { 0xf1, 0xf2 }, Send(frame));
        }

        /// <summary>The second person card has a 7E byte, which the frame carries escaped.</summary>
        [Theory]
        [InlineData(0x12345678u)]
        [InlineData(0x127E5678u)]
        public void AlarmWritesOriginAndReceiveEventAndGetsInOK(uint person)
        {
            BindDevice();

            Assert.Equal("InOK", Encoding.ASCII.GetString(Send(GprsReader.Reader.Frame(Device, 0x45, GprsReader.Reader.Alarm(0x0A0B0C0D, person, When)))));
            DataTable o = Query("SELECT OriginID, CardID, PatrolMan, [Time], MeterID, RouteID FROM Origin");
            Assert.Equal(1, o.Rows.Count);
            // Skip(1) leaves out OriginID; the rest are card, person in eight hex digits, time,
            // meter 258 and route 7.
            Assert.Equal("0A0B0C0D|" + person.ToString("X8") + "|" + When + "|258|7", string.Join("|", o.Rows[0].ItemArray.Skip(1).Select(v => v is DateTime d ? d.ToString() : v.ToString())));
            DataTable ev = Query("SELECT OriginID, DeviceID, EventType FROM ReceiveEvent");
            Assert.Equal(1, ev.Rows.Count);
            // The event row points at the new Origin row, with DeviceID 258 and EventType 1.
            Assert.Equal(o.Rows[0]["OriginID"].ToString() + "|258|1", string.Join("|", ev.Rows[0].ItemArray));
        }

        /// <summary>In 3G mode and in test mode each frame is answered, and the connection reads on.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EveryModeAnswersEachFrameOfAConnection(bool for3G)
        {
            Listen listen = Reflect.Get<Listen>(form, "listen");
            // The flag is set on the listener held in the form's private listen field before
            // connecting.
            if (for3G) listen.For3G = true; else listen.NoCheck = true;

            using (GprsReader.Reader r = new GprsReader.Reader("127.0.0.1", port))
            {
                // Both frames go over one connection; an answer to the second shows the server
                // kept reading after the first.
                Assert.NotEmpty(r.Send(GprsReader.Reader.Frame(Device, 0x45, GprsReader.Reader.Alarm(0x0A0B0C0D, 0x12345678, When))));
                Assert.NotEmpty(r.Send(GprsReader.Reader.Frame(Device, 0x22, new byte[0])));
            }
        }

        [Fact]
        public void BrokenFrameIsRefusedAndTheServerGoesOn()
        {
            BindDevice();
            // The first 60 bytes of a record frame make an incomplete frame.
            byte[] cut = GprsReader.Reader.Frame(Device, 0x23, GprsReader.Reader.Record(0x0A0B0C0D, 0x12345678, When)).Take(60).ToArray();

            using (GprsReader.Reader r = new GprsReader.Reader("127.0.0.1", port))
            {
                // No reply comes within 1.5 seconds for the cut frame.
                Assert.Empty(r.Send(cut, 1500));
                // A time sync on the same connection is still answered with its 11 bytes.
                Assert.Equal(11, r.Send(GprsReader.Reader.Frame(Device, 0x22, new byte[0])).Length);
            }
            // Nothing was stored for the refused frame.
            Assert.Equal(0, Query("SELECT * FROM rcData").Rows.Count);
        }
    }
}
