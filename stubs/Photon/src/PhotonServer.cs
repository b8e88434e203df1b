// Stand-in for the Photon server side (not a Photon API): the loopback listener stubs/Server uses, speaking this stand-in's wire format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public class ServerPeer
    {
        PhotonServer m_server;
        Link m_link;
        bool m_bAnnounced;

        public int Id { get; private set; }
        public string ApplicationName { get; private set; }
        public object UserData { get; set; }
        public bool Connected { get; private set; }

        internal ServerPeer(PhotonServer server, Link link, int id)
        {
            m_server = server;
            m_link = link;
            Id = id;
        }

        internal void Run()
        {
            m_link.ReadLoop(OnFrame, OnClosed);
        }

        void OnFrame(byte type, BinaryReader r)
        {
            switch (type)
            {
                case Wire.HELLO:
                    ApplicationName = Wire.ReadString(r);
                    Connected = true;
                    m_link.Send(Wire.Frame(Wire.HELLO, null));
                    // Photon Server runs peer callbacks on its own fibers; here the connect,
                    // request and disconnect callbacks wait in a queue until the host calls
                    // Service().
                    m_server.Enqueue(() =>
                    {
                        m_bAnnounced = true;
                        Fire(m_server.OnPeerConnected);
                    });
                    break;
                case Wire.REQUEST:
                    byte code = r.ReadByte();
                    Dictionary<byte, object> parameters = Wire.ReadTable(r);
                    m_server.Enqueue(() =>
                    {
                        if (m_server.OnOperationRequest != null)
                        {
                            m_server.OnOperationRequest(this, code, parameters);
                        }
                    });
                    break;
                case Wire.PING:
                    m_link.Send(Wire.Frame(Wire.PING, null));
                    break;
                case Wire.BYE:
                    m_link.Close();
                    break;
            }
        }

        void OnClosed()
        {
            Connected = false;
            m_server.Remove(this);
            m_server.Enqueue(() =>
            {
                if (m_bAnnounced)
                {
                    Fire(m_server.OnPeerDisconnected);
                }
            });
        }

        void Fire(Action<ServerPeer> callback)
        {
            if (callback != null)
            {
                callback(this);
            }
        }

        public void SendOperationResponse(byte code, short returnCode, Dictionary<byte, object> parameters)
        {
            m_link.Send(Wire.Frame(Wire.RESPONSE, w =>
            {
                w.Write(code);
                w.Write(returnCode);
                // The debug message always goes out as null here, while Photon Server sends
                // whatever DebugMessage the handler set on its OperationResponse.
                Wire.WriteString(w, null);
                Wire.WriteTable(w, parameters);
            }));
        }

        public void SendEvent(byte code, Dictionary<byte, object> parameters)
        {
            m_link.Send(Wire.Frame(Wire.EVENT, w =>
            {
                w.Write(code);
                Wire.WriteTable(w, parameters);
            }));
        }

        // OnPeerDisconnected follows through Service().
        public void Disconnect()
        {
            Connected = false;
            m_link.Send(Wire.Frame(Wire.BYE, null));
            m_link.Close();
        }
    }

    public class PhotonServer
    {
        TcpListener m_listener;
        Queue<Action> m_queue = new Queue<Action>();
        List<ServerPeer> m_peers = new List<ServerPeer>();
        int m_iNextId;

        public Action<ServerPeer> OnPeerConnected;
        public Action<ServerPeer, byte, Dictionary<byte, object>> OnOperationRequest;
        public Action<ServerPeer> OnPeerDisconnected;

        public int Port { get; private set; }

        // Port 0 picks a free port; Port holds the bound one after Start().
        public PhotonServer(int port)
        {
            Port = port;
        }

        public void Start()
        {
            // Only loopback TCP is served, whereas Photon Server listens on the UDP and TCP
            // endpoints set in its configuration.
            m_listener = new TcpListener(IPAddress.Loopback, Port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            Thread thread = new Thread(Accept);
            thread.IsBackground = true;
            thread.Start();
        }

        void Accept()
        {
            TcpListener listener = m_listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ServerPeer peer;
                lock (m_peers)
                {
                    peer = new ServerPeer(this, new Link(client), ++m_iNextId);
                    m_peers.Add(peer);
                }
                Thread thread = new Thread(peer.Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        internal void Remove(ServerPeer peer)
        {
            lock (m_peers)
            {
                m_peers.Remove(peer);
            }
        }

        internal void Enqueue(Action action)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(action);
            }
        }

        public void Stop()
        {
            if (m_listener != null)
            {
                m_listener.Stop();
            }
            lock (m_peers)
            {
                foreach (ServerPeer peer in m_peers)
                {
                    peer.Disconnect();
                }
            }
        }

        // Runs queued connects, requests and disconnects on the caller's thread.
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
                    action = m_queue.Dequeue();
                }
                action();
            }
        }
    }
}
