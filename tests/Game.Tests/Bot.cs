/*
 * Acts as a second client over a raw TCP connection to GameServer.Server. Send frames a request as
 * a 16-byte header plus a MessagePack payload. A background thread runs Read, which turns every
 * incoming answer or notification into a Frame and appends it to one shared list. Both threads
 * lock that list and nothing is removed from it, so Wait and Notifications search the whole
 * history; Request looks only past the frames held when it sent. A session comes only from
 * LoggedIn, since Send stamps every frame with it and it stays 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// A second player for tests that need one: speaks the client's frames to the server stand-in
    /// directly and keeps every answer and notification it gets.
    /// </summary>
    public sealed class Bot : IDisposable
    {
        /// <summary>
        /// One received frame. result is read only for answers (kind 1) and is 0 otherwise, and
        /// data is the payload converted from MessagePack to JSON.
        /// </summary>
        public sealed class Frame
        {
            public bool notify;
            public int code;
            public int result;
            public JsonNode data;
        }

        readonly TcpClient client = new TcpClient();
        readonly NetworkStream stream;
        readonly List<Frame> frames = new List<Frame>();
        /// <summary>
        /// Zero until LoggedIn sets it from the AUTH answer; Send writes it into every header.
        /// </summary>
        int session;
        public int userId;

        public Bot(GameServer.Server server)
        {
            client.Connect("127.0.0.1", server.tcpPort);
            stream = client.GetStream();
            new Thread(Read) { IsBackground = true }.Start();
        }

        public static Bot LoggedIn(GameServer.Server server, string userName, string password = "123456")
        {
            Bot bot = new Bot(server);
            Frame answer = bot.Request((int)WarpRequestTypeCode.AUTH, new { username = userName, password = password, loginType = (int)LoginType.USER_PASS });
            bot.session = (int)answer.data["sessionid"];
            bot.userId = (int)answer.data["desc"]["id"];
            return bot;
        }

        void Read()
        {
            // Any read or parse failure, including the socket closing on Dispose, silently ends
            // this thread, and later waits then time out.
            try
            {
                while (true)
                {
                    // The first byte gives the frame's kind. Kind 1 has an 8-byte header with a
                    // result byte and the length at offset 4; other kinds have 7 bytes with the
                    // length at offset 3.
                    int kind = stream.ReadByte();
                    if (kind < 0) return;
                    byte[] head = Fill(kind == 1 ? 8 : 7);
                    int at = kind == 1 ? 4 : 3;
                    // Big-endian length: bytes 0x00 0x00 0x01 0x02 give 258.
                    int size = (head[at] << 24) | (head[at + 1] << 16) | (head[at + 2] << 8) | head[at + 3];
                    byte[] payload = Fill(size);
                    Frame f = new Frame { notify = kind == 2, code = head[0], result = kind == 1 ? head[1] : 0, data = JsonNode.Parse(MessagePack.MessagePackSerializer.ConvertToJson(payload)) };
                    lock (frames) frames.Add(f);
                }
            }
            catch (Exception)
            {
            }
        }

        byte[] Fill(int n)
        {
            byte[] b = new byte[n];
            int read = 0;
            while (read < n)
            {
                int got = stream.Read(b, read, n - read);
                // A socket read may return fewer bytes than asked, so this loops; 0 means the
                // server closed the connection.
                if (got <= 0) throw new System.IO.EndOfStreamException();
                read += got;
            }
            return b;
        }

        public void Send(int code, object json)
        {
            // The JSON text itself is the payload, packed as a MessagePack string. A JsonNode is
            // written as is and any other object goes through JsonSerializer, so anonymous objects
            // work.
            byte[] payload = MessagePack.MessagePackSerializer.Serialize(json is JsonNode ? ((JsonNode)json).ToJsonString() : JsonSerializer.Serialize(json));
            // Header: byte 1 is the code, bytes 2 to 5 the session big-endian, byte 11 is set to
            // 3, and bytes 12 to 15 the payload length; the rest stay zero.
            byte[] frame = new byte[16 + payload.Length];
            frame[1] = (byte)code;
            frame[2] = (byte)(session >> 24); frame[3] = (byte)(session >> 16); frame[4] = (byte)(session >> 8); frame[5] = (byte)session;
            frame[11] = 3;
            frame[12] = (byte)(payload.Length >> 24); frame[13] = (byte)(payload.Length >> 16); frame[14] = (byte)(payload.Length >> 8); frame[15] = (byte)payload.Length;
            Array.Copy(payload, 0, frame, 16, payload.Length);
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Sends the request and waits (in real time) for its answer.
        /// </summary>
        public Frame Request(int code, object json)
        {
            int seen;
            // Counting before sending keeps an older answer with the same code from being taken
            // for this one.
            lock (frames) seen = frames.Count;
            Send(code, json);
            return Wait(f => !f.notify && f.code == code, seen);
        }

        /// <summary>
        /// An in-room action, as BuildWarpHelper sends it: UPDATE_PEERS with the action's code in "type".
        /// </summary>
        public void InRoom(int type, JsonObject json = null)
        {
            json = json ?? new JsonObject();
            json["type"] = type;
            Send((int)WarpRequestTypeCode.UPDATE_PEERS, json);
        }

        public List<Frame> Notifications(int code)
        {
            lock (frames) return frames.Where(f => f.notify && f.code == code).ToList();
        }

        public Frame Wait(Func<Frame, bool> match, int from = 0)
        {
            // Polls every 10 ms up to 300 times, about three seconds of real time, then throws;
            // from skips frames by their position in the list.
            for (int i = 0; i < 300; i++)
            {
                lock (frames)
                {
                    Frame f = frames.Skip(from).FirstOrDefault(match);
                    if (f != null) return f;
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException("the bot got no such frame");
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
