using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CardReader;

namespace WebPatrolServer
{
    /// <summary>
    /// The server window: listens for the readers (Listen) on the port of Settings.xml and shows what arrives.
    /// </summary>
    public partial class MainForm : Form
    {
        private Listen listen = new Listen();
        private Thread listenThread;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            string set = Application.StartupPath + "\\Settings.xml";
            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(cStr.GetSet(set, "Settings", "Address", "127.0.0.1")), int.Parse(cStr.GetSet(set, "Settings", "Port", "6091")));
            CDatabase.CnnStr = new CConnection(Application.StartupPath).GetSqlConnection();

            Socket server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            server.Bind(ep);
            server.Listen(100);
            listen.server = server;
            listen.clients = new List<ClientInfo>();
            listen.list = list;
            listen.checkBox1 = checkBox1;
            listen.pp = pp;
            listen.infoBox = infoBox;
            pp.Icon = Icon;
            Text += " - " + ep;

            listenThread = new Thread(listen.ListenClient);
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            listen.RequestStop();
            if (listen.server != null)
            {
                listen.server.Close();
            }
            pp.Visible = false;
        }
    }
}
