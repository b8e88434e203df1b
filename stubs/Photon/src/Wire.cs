// Stand-in for the Photon wire protocol (ExitGames.Client.Photon): length-prefixed frames over a loopback TCP socket, not Photon's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    // Frame: int32 length, then the type byte and the body.
    internal static class Wire
    {
        public const byte HELLO = 1, REQUEST = 2, RESPONSE = 3, EVENT = 4, PING = 5, BYE = 6;

        public static byte[] Frame(byte type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(type);
            if (body != null)
            {
                body(w);
            }
            w.Flush();
            byte[] data = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(data, 0, 4), data.Length - 4);
            return data;
        }

        public static void WriteString(BinaryWriter w, string s)
        {
            w.Write(s != null);
            if (s != null)
            {
                w.Write(s);
            }
        }

        public static string ReadString(BinaryReader r)
        {
            return r.ReadBoolean() ? r.ReadString() : null;
        }

        public static void WriteTable(BinaryWriter w, Dictionary<byte, object> table)
        {
            w.Write(table == null ? 0 : table.Count);
            if (table != null)
            {
                foreach (KeyValuePair<byte, object> kv in table)
                {
                    w.Write(kv.Key);
                    WriteValue(w, kv.Value);
                }
            }
        }

        public static Dictionary<byte, object> ReadTable(BinaryReader r)
        {
            int n = r.ReadInt32();
            Dictionary<byte, object> table = new Dictionary<byte, object>(n);
            for (int i = 0; i < n; i++)
            {
                byte key = r.ReadByte();
                table[key] = ReadValue(r);
            }
            return table;
        }

        static void WriteArray<T>(BinaryWriter w, byte tag, T[] a, Action<T> write)
        {
            w.Write(tag);
            w.Write(a.Length);
            foreach (T x in a)
            {
                write(x);
            }
        }

        static T[] ReadArray<T>(BinaryReader r, Func<T> read)
        {
            T[] a = new T[r.ReadInt32()];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = read();
            }
            return a;
        }

        public static void WriteValue(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case bool x: w.Write((byte)1); w.Write(x); break;
                case byte x: w.Write((byte)2); w.Write(x); break;
                case short x: w.Write((byte)3); w.Write(x); break;
                case int x: w.Write((byte)4); w.Write(x); break;
                case long x: w.Write((byte)5); w.Write(x); break;
                case float x: w.Write((byte)6); w.Write(x); break;
                case double x: w.Write((byte)7); w.Write(x); break;
                case string x: w.Write((byte)8); w.Write(x); break;
                case bool[] x: WriteArray(w, 9, x, w.Write); break;
                case byte[] x: WriteArray(w, 10, x, w.Write); break;
                case short[] x: WriteArray(w, 11, x, w.Write); break;
                case int[] x: WriteArray(w, 12, x, w.Write); break;
                case long[] x: WriteArray(w, 13, x, w.Write); break;
                case float[] x: WriteArray(w, 14, x, w.Write); break;
                case string[] x: WriteArray(w, 15, x, e => WriteString(w, e)); break;
                case object[] x: WriteArray(w, 16, x, e => WriteValue(w, e)); break;
                case Hashtable x:
                    w.Write((byte)17);
                    w.Write(x.Count);
                    foreach (DictionaryEntry e in x)
                    {
                        WriteValue(w, e.Key);
                        WriteValue(w, e.Value);
                    }
                    break;
                // Photon lets extra types be sent after PhotonPeer.RegisterType; this stub has no
                // such hook and throws for any type not listed above, including the generic
                // dictionaries Photon accepts.
                default: throw new NotSupportedException("Photon stand-in cannot send a value of type " + v.GetType());
            }
        }

        public static object ReadValue(BinaryReader r)
        {
            byte tag = r.ReadByte();
            switch (tag)
            {
                case 0: return null;
                case 1: return r.ReadBoolean();
                case 2: return r.ReadByte();
                case 3: return r.ReadInt16();
                case 4: return r.ReadInt32();
                case 5: return r.ReadInt64();
                case 6: return r.ReadSingle();
                case 7: return r.ReadDouble();
                case 8: return r.ReadString();
                case 9: return ReadArray(r, r.ReadBoolean);
                case 10: return r.ReadBytes(r.ReadInt32());
                case 11: return ReadArray(r, r.ReadInt16);
                case 12: return ReadArray(r, r.ReadInt32);
                case 13: return ReadArray(r, r.ReadInt64);
                case 14: return ReadArray(r, r.ReadSingle);
                case 15: return ReadArray(r, () => ReadString(r));
                case 16: return ReadArray(r, () => ReadValue(r));
                case 17:
                    int n = r.ReadInt32();
                    Hashtable h = new Hashtable(n);
                    for (int i = 0; i < n; i++)
                    {
                        object key = ReadValue(r);
                        h[key] = ReadValue(r);
                    }
                    return h;
                default: throw new InvalidDataException("Photon stand-in: unknown value tag " + tag);
            }
        }
    }

    // One TCP connection: whole-frame sends under a lock, a blocking read loop.
    internal class Link
    {
        TcpClient m_client;
        NetworkStream m_stream;
        object m_sendLock = new object();
        volatile bool m_bClosed;

        public long LastReceive = Environment.TickCount64;
        public Timer Timer;

        public Link(TcpClient client)
        {
            m_client = client;
        }

        public TcpClient Client
        {
            get { return m_client; }
        }

        public bool Send(byte[] frame)
        {
            try
            {
                lock (m_sendLock)
                {
                    if (m_bClosed || m_stream == null)
                    {
                        return false;
                    }
                    m_stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Open()
        {
            m_stream = m_client.GetStream();
            m_client.NoDelay = true;
        }

        // Runs on the calling thread until the socket closes; onClosed is called once at the end.
        public void ReadLoop(Action<byte, BinaryReader> onFrame, Action onClosed)
        {
            try
            {
                if (m_stream == null)
                {
                    Open();
                }
                BinaryReader r = new BinaryReader(m_stream);
                while (!m_bClosed)
                {
                    int len = r.ReadInt32();
                    byte[] data = r.ReadBytes(len);
                    if (data.Length < len || len < 1)
                    {
                        break;
                    }
                    LastReceive = Environment.TickCount64;
                    BinaryReader body = new BinaryReader(new MemoryStream(data, 1, len - 1));
                    onFrame(data[0], body);
                }
            }
            catch (Exception)
            {
            }
            Close();
            onClosed();
        }

        public void Close()
        {
            m_bClosed = true;
            if (Timer != null)
            {
                Timer.Dispose();
            }
            try
            {
                m_client.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
