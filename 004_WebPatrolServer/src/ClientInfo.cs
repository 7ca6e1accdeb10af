using System;
using System.Net;
using System.Net.Sockets;

namespace WebPatrolServer
{
    /// <summary>
    /// A connected reader: its socket, where it came from, when it connected and when it last sent data.
    /// </summary>
    public class ClientInfo
    {
        public Socket ClientSocket;
        public EndPoint fromIP;
        public DateTime LoginTime;
        public DateTime LastUpdate;
    }
}
