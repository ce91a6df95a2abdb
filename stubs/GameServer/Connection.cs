// Part of the game server stand-in: one client's TCP connection, reading request frames and writing
// responses and notifications exactly as TemplateWarpClient reads and writes them.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Start runs Read on a background thread, which reads a 16-byte header, takes the payload
    /// length from bytes 12 to 15 and hands header byte 1 and the integer at bytes 2 to 5 to
    /// Server.Dispatch (with null data if the payload does not parse); Respond and Notify share one
    /// lock for writes, and once Close sets closed, later frames are dropped.
    /// </summary>
    public sealed class Connection
    {
        readonly Server server;
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly object sending = new object();
        volatile bool closed;

        public Connection(Server server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public void Start()
        {
            new Thread(Read) { IsBackground = true, Name = "client" }.Start();
        }

        static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        static void Put(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        bool Fill(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// A request: call type, request type, session id (4), request id (4), reserved, payload type,
        /// size (4), then a MessagePack string holding JSON.
        /// </summary>
        void Read()
        {
            try
            {
                byte[] header = new byte[16];
                while (!closed && Fill(header))
                {
                    byte[] payload = new byte[BigEndian(header, 12)];
                    if (!Fill(payload)) break;
                    JsonNode data = null;
                    try
                    {
                        string text = MessagePack.MessagePackSerializer.Deserialize<string>(payload);
                        data = JsonNode.Parse(text);
                    }
                    catch (Exception)
                    {
                    }
                    server.Dispatch(this, header[1], BigEndian(header, 2), data);
                }
            }
            catch (Exception)
            {
            }
            Close();
            server.Closed(this);
        }

        public void Respond(int requestType, int result, object payload)
        {
            byte[] body = Server.Pack(payload);
            byte[] frame = new byte[9 + body.Length];
            frame[0] = 1;
            frame[1] = (byte)requestType;
            frame[2] = (byte)result;
            frame[4] = 3;
            Put(frame, 5, body.Length);
            Array.Copy(body, 0, frame, 9, body.Length);
            Write(frame);
        }

        public void Notify(int notifyType, object payload)
        {
            byte[] body = Server.Pack(payload);
            byte[] frame = new byte[8 + body.Length];
            frame[0] = 2;
            frame[1] = (byte)notifyType;
            frame[3] = 3;
            Put(frame, 4, body.Length);
            Array.Copy(body, 0, frame, 8, body.Length);
            Write(frame);
        }

        void Write(byte[] frame)
        {
            if (closed) return;
            lock (sending)
            {
                try { stream.Write(frame, 0, frame.Length); }
                catch (IOException) { Close(); }
                catch (ObjectDisposedException) { Close(); }
            }
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            try { client.Close(); } catch (Exception) { }
        }
    }
}
