// Stand-in for the Photon client peer (ExitGames.Client.Photon.PhotonPeer): plain working replacement over a loopback TCP socket, not Photon's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        IPhotonPeerListener m_listener;
        List<KeyValuePair<Link, Action>> m_queue = new List<KeyValuePair<Link, Action>>();
        object m_lock = new object();
        Link m_link;
        bool m_bConnected;

        public int DisconnectTimeout { get; set; }
        public byte ChannelCount { get; set; }

        /// <summary>
        /// protocolType is ignored and the stub always uses TCP, unlike Photon's PhotonPeer, which
        /// chooses UDP, TCP or another transport from it.
        /// </summary>
        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            m_listener = listener;
            DisconnectTimeout = 10000;
            ChannelCount = 2;
        }

        // Reads STANDIN_PORTS ("from:to,from:to") at each call; unlisted ports stay.
        internal static int MapPort(int port)
        {
            string env = Environment.GetEnvironmentVariable("STANDIN_PORTS");
            foreach (string pair in (env ?? "").Split(','))
            {
                string[] parts = pair.Split(':');
                int from, to;
                if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out from) && int.TryParse(parts[1].Trim(), out to) && from == port)
                {
                    return to;
                }
            }
            return port;
        }

        // The host is never contacted: every address is reached at 127.0.0.1 on the mapped port.
        public bool Connect(string serverAddress, string applicationName)
        {
            int iSep = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
            int port;
            if (iSep < 1 || !int.TryParse(serverAddress.Substring(iSep + 1), out port) || port < 1 || port > 65535)
            {
                return false;
            }
            port = MapPort(port);

            Link link = new Link(new TcpClient(AddressFamily.InterNetwork));
            lock (m_lock)
            {
                if (m_link != null)
                {
                    return false;
                }
                m_link = link;
                m_bConnected = false;
            }
            link.Timer = new Timer(_ => OnTimer(link), null, 1000, 1000);
            Thread thread = new Thread(() => Run(link, port, applicationName));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        void Run(Link link, int port, string applicationName)
        {
            try
            {
                link.Client.Connect(IPAddress.Loopback, port);
                link.Open();
            }
            catch (Exception e)
            {
                lock (m_lock)
                {
                    if (link != m_link)
                    {
                        return;
                    }
                    m_link = null;
                    link.Close();
                    Enqueue(null, () => m_listener.DebugReturn(DebugLevel.ERROR, "Connect to 127.0.0.1:" + port + " failed: " + e.Message));
                    Enqueue(null, () => m_listener.OnStatusChanged(StatusCode.ExceptionOnConnect));
                    Enqueue(null, () => m_listener.OnStatusChanged(StatusCode.Disconnect));
                }
                return;
            }
            link.Send(Wire.Frame(Wire.HELLO, w => Wire.WriteString(w, applicationName)));
            link.ReadLoop((type, r) => OnFrame(link, type, r), () => Drop(link, StatusCode.DisconnectByServer));
        }

        void OnFrame(Link link, byte type, BinaryReader r)
        {
            lock (m_lock)
            {
                if (link != m_link)
                {
                    return;
                }
                switch (type)
                {
                    case Wire.HELLO:
                        m_bConnected = true;
                        Enqueue(link, () => m_listener.OnStatusChanged(StatusCode.Connect));
                        break;
                    case Wire.RESPONSE:
                        OperationResponse response = new OperationResponse();
                        response.OperationCode = r.ReadByte();
                        response.ReturnCode = r.ReadInt16();
                        response.DebugMessage = Wire.ReadString(r);
                        response.Parameters = Wire.ReadTable(r);
                        Enqueue(link, () => m_listener.OnOperationResponse(response));
                        break;
                    case Wire.EVENT:
                        EventData data = new EventData();
                        data.Code = r.ReadByte();
                        data.Parameters = Wire.ReadTable(r);
                        Enqueue(link, () => m_listener.OnEvent(data));
                        break;
                    case Wire.BYE:
                        Drop(link, StatusCode.DisconnectByServer);
                        break;
                }
            }
        }

        void OnTimer(Link link)
        {
            if (Environment.TickCount64 - link.LastReceive > DisconnectTimeout)
            {
                Drop(link, StatusCode.TimeoutDisconnect);
            }
            else if (m_bConnected)
            {
                link.Send(Wire.Frame(Wire.PING, null));
            }
        }

        void Drop(Link link, StatusCode status)
        {
            lock (m_lock)
            {
                if (link != m_link)
                {
                    return;
                }
                m_link = null;
                m_bConnected = false;
                link.Close();
                Enqueue(null, () => m_listener.OnStatusChanged(status));
            }
        }

        void Enqueue(Link link, Action action)
        {
            lock (m_queue)
            {
                m_queue.Add(new KeyValuePair<Link, Action>(link, action));
            }
        }

        // The only place the listener is called back, in arrival order.
        public void Service()
        {
            while (true)
            {
                Action action;
                lock (m_queue)
                {
                    if (m_queue.Count == 0)
                    {
                        return;
                    }
                    action = m_queue[0].Value;
                    m_queue.RemoveAt(0);
                }
                action();
            }
        }

        // Pending responses and events of the dropped connection are discarded; Disconnect follows in Service().
        public void Disconnect()
        {
            lock (m_lock)
            {
                Link link = m_link;
                if (link == null)
                {
                    return;
                }
                link.Send(Wire.Frame(Wire.BYE, null));
                lock (m_queue)
                {
                    m_queue.RemoveAll(item => item.Key == link);
                }
                Drop(link, StatusCode.Disconnect);
            }
        }

        /// <summary>
        /// sendReliable and channelId are ignored and every request goes over the one TCP stream,
        /// while Photon sends unreliable operations on UDP without resending them and uses
        /// ChannelCount channels.
        /// </summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId = 0)
        {
            Link link;
            lock (m_lock)
            {
                if (!m_bConnected)
                {
                    return false;
                }
                link = m_link;
            }
            byte[] frame = Wire.Frame(Wire.REQUEST, w =>
            {
                w.Write(customOpCode);
                Wire.WriteTable(w, customOpParameters);
            });
            return link.Send(frame);
        }
    }
}
