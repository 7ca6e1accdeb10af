using System;
using System.Windows.Forms;
using Comm065;

// Comm065 hosted on a form: reads the reader's ID, record count and records, then sets its clock.
// Usage: Example065.exe <serial port>   (see README, "Examples")
static class Program
{
    static void Main(string[] args)
    {
        Reader065.Pty.MapSignals(); // only for the reader stand-in's pseudo-terminal under Mono
        Form form = new Form();
        ListBox list = new ListBox();
        list.Dock = DockStyle.Fill;
        Comm065.Comm065 reader = new Comm065.Comm065();
        reader.PortName = args[0];
        form.Controls.Add(list);
        form.Controls.Add(reader);
        Action<string> show = s => { Console.WriteLine(s); list.Items.Add(s); };
        reader.OnGetDeviceID65 += (s, e) => { show("Result " + e.Result + ", device ID " + e.DeviceID); reader.GetRecordCount(); };
        reader.OnGetRecordCount65 += (s, e) => { show("Result " + e.Result + ", " + e.Count + " records"); reader.GetData(0); };
        reader.OnGetData65 += (s, e) =>
        {
            foreach (Record65 r in e.Records)
                show("Record " + r.Index + ": spot " + r.SpotCard + ", inspector " + r.InspectorCard + ", " + r.CheckTime.ToString("yyyy-MM-dd HH:mm:ss"));
            reader.SetTimer(DateTime.Now);
        };
        reader.OnSetTimer65 += (s, e) => { show("Result " + e.Result + ", clock set"); form.Close(); };
        form.Load += (s, e) => reader.GetDeviceID();
        Application.Run(form);
    }
}
