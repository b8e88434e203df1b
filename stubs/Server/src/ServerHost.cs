// Stand-in for the game's servers (host, options, web part, command line): plain working replacement, not the product's server code.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    public class ServerOptions
    {
        public int ReceptionPort = 5040;
        public int WebPort = 80;
        public int GamePort = 5055;
        public int SaleVehicleId = 0;
        public string Message = "Welcome";
        public string ProtocolId = MMO.Common.Operations.Login.PROTOCOL_ID;
        public int StartGold = 1000;
        public int BaseHp = 1000;
        public int MatchSeconds = 300;
        public string Level = "Battle";
    }

    /// <summary>
    /// Reception, web and game in one process; reception and game run on one loop thread.
    /// </summary>
    public class ServerHost
    {
        ServerOptions m_options;
        Reception m_reception;
        Game m_game;
        TcpListener m_web;
        Thread m_thread;
        volatile bool m_bRunning;

        public int ReceptionPort { get; private set; }
        public int WebPort { get; private set; }
        public int GamePort { get; private set; }

        public ServerHost(ServerOptions options)
        {
            m_options = options;
        }

        public void Start()
        {
            m_reception = new Reception(m_options);
            m_game = new Game(m_options, m_reception);
            m_reception.Game = m_game;
            GamePort = m_game.Start();
            ReceptionPort = m_reception.Start();

            m_web = new TcpListener(IPAddress.Loopback, m_options.WebPort);
            m_web.Start();
            WebPort = ((IPEndPoint)m_web.LocalEndpoint).Port;
            TcpListener web = m_web;
            new Thread(() => AcceptWeb(web)) { IsBackground = true }.Start();

            m_bRunning = true;
            m_thread = new Thread(Loop) { IsBackground = true };
            m_thread.Start();
        }

        public void Stop()
        {
            m_bRunning = false;
            if (m_thread != null)
            {
                m_thread.Join();
            }
            m_web.Stop();
            m_reception.Stop();
            m_game.Stop();
        }

        void Loop()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double fNextTick = 0;
            while (m_bRunning)
            {
                m_reception.Service();
                m_game.Service();
                if (clock.Elapsed.TotalSeconds >= fNextTick)
                {
                    fNextTick = clock.Elapsed.TotalSeconds + Game.TICK;
                    m_game.Tick();
                }
                Thread.Sleep(2);
            }
        }

        void AcceptWeb(TcpListener listener)
        {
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
                ThreadPool.QueueUserWorkItem(_ => ServeWeb(client));
            }
        }

        // GET /rest/10/version -> the protocol id, GET /rest/10/message -> the message.
        void ServeWeb(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] line = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string path = line.Length > 1 ? line[1] : "";
                    string body = null;
                    if (line[0] == "GET" && path == "/rest/10/version")
                    {
                        body = m_options.ProtocolId;
                    }
                    else if (line[0] == "GET" && path == "/rest/10/message")
                    {
                        body = m_options.Message;
                    }
                    byte[] data = Encoding.UTF8.GetBytes(body ?? "not found");
                    string head = (body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                        + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headData = Encoding.ASCII.GetBytes(head);
                    stream.Write(headData, 0, headData.Length);
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--reception-port": options.ReceptionPort = int.Parse(value); break;
                    case "--web-port": options.WebPort = int.Parse(value); break;
                    case "--game-port": options.GamePort = int.Parse(value); break;
                    case "--sale": options.SaleVehicleId = int.Parse(value); break;
                    case "--message": options.Message = value; break;
                    case "--protocol": options.ProtocolId = value; break;
                    case "--gold": options.StartGold = int.Parse(value); break;
                    case "--base-hp": options.BaseHp = int.Parse(value); break;
                    case "--match": options.MatchSeconds = int.Parse(value); break;
                    case "--level": options.Level = value; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 1;
                }
            }
            ServerHost host = new ServerHost(options);
            host.Start();
            Console.WriteLine("reception 127.0.0.1:" + host.ReceptionPort + ", web 127.0.0.1:" + host.WebPort + ", game 127.0.0.1:" + host.GamePort);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            quit.WaitOne();
            host.Stop();
            return 0;
        }
    }
}
