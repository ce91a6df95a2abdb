// Stand-in for the game's server: listens on 127.0.0.1 for the client's TCP frames and HTTP API calls,
// keeps its state in memory (seeded from data.json) and answers with the codes and models of src/.
// Handlers are methods marked [Handles(code)] in the partial files of Server; time moves with Tick, in
// real time when run as a program and as a test likes when run in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class HandlesAttribute : Attribute
    {
        public readonly int code;
        public bool anonymous;

        public HandlesAttribute(WarpRequestTypeCode code) { this.code = (int)code; }
        public HandlesAttribute(int code) { this.code = code; }
    }

    public sealed class Request
    {
        public Connection connection;
        public Session session;
        public int code;
        public JsonNode data;

        public int Int(string key, int fallback = 0) { return Server.Int(data, key, fallback); }
        public string Str(string key) { return Server.Str(data, key); }
        public void Reply(int result, object payload = null) { connection.Respond(code, result, payload); }
    }

    public sealed class Session
    {
        public int id;
        public Account account;
        public Connection connection;
        public int lobbyId;
        public string lobbyName = string.Empty;
        public GameRoom room;

        public void Notify(WarpNotifyTypeCode code, object payload) { Notify((int)code, payload); }

        public void Notify(int code, object payload)
        {
            if (connection != null) connection.Notify(code, payload);
        }
    }

    public sealed partial class Server
    {
        public readonly object sync = new object();
        public readonly JsonObject data;
        public readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
        public readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        public System.Random random = new System.Random();
        public double now;
        public int tcpPort;
        public int httpPort;
        readonly Dictionary<int, MethodInfo> handlers = new Dictionary<int, MethodInfo>();
        readonly List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
        readonly List<Connection> connections = new List<Connection>();
        event Action<double> ticking;
        TcpListener listener;
        HttpListener http;
        Thread clock;
        volatile bool running;
        int nextAccountId = 100001;

        public Server(string dataFile = null)
        {
            dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            data = JsonNode.Parse(File.ReadAllText(dataFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                foreach (HandlesAttribute h in m.GetCustomAttributes<HandlesAttribute>())
                    handlers[h.code] = m;
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("Init") && m.GetParameters().Length == 0))
                m.Invoke(this, null);
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Opens the TCP and HTTP ports on 127.0.0.1; with realTime the clock runs by itself.
        /// </summary>
        public void Start(int tcpPort, int httpPort, bool realTime)
        {
            this.tcpPort = tcpPort;
            this.httpPort = httpPort;
            running = true;
            listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "accept" }.Start();
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            new Thread(ServeHttp) { IsBackground = true, Name = "http" }.Start();
            if (realTime)
            {
                clock = new Thread(() =>
                {
                    DateTime last = DateTime.UtcNow;
                    while (running)
                    {
                        Thread.Sleep(50);
                        DateTime t = DateTime.UtcNow;
                        Tick((t - last).TotalSeconds);
                        last = t;
                    }
                }) { IsBackground = true, Name = "clock" };
                clock.Start();
            }
        }

        public void Stop()
        {
            running = false;
            try { listener.Stop(); } catch (Exception) { }
            try { http.Close(); } catch (Exception) { }
            lock (sync)
            {
                foreach (Connection c in connections.ToList()) c.Close();
                connections.Clear();
            }
        }

        /// <summary>
        /// Moves the server's clock on: due timers fire and rounds advance.
        /// </summary>
        public void Tick(double seconds)
        {
            lock (sync)
            {
                now += seconds;
                foreach (KeyValuePair<double, Action> t in timers.Where(t => t.Key <= now).OrderBy(t => t.Key).ToList())
                {
                    timers.Remove(t);
                    Guard(t.Value);
                }
                if (ticking != null) ticking(now);
            }
        }

        /// <summary>
        /// Runs the action after the delay, on the server's clock.
        /// </summary>
        public void After(double delay, Action action)
        {
            timers.Add(new KeyValuePair<double, Action>(now + delay, action));
        }

        /// <summary>
        /// Calls the handler on every tick with the clock's time.
        /// </summary>
        public void OnTick(Action<double> handler) { ticking += handler; }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine("server: " + ex); }
        }

        void Accept()
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Connection c = new Connection(this, client);
                lock (sync) connections.Add(c);
                c.Start();
            }
        }

        internal void Closed(Connection c)
        {
            lock (sync)
            {
                connections.Remove(c);
                foreach (Session s in sessions.Values.Where(s => s.connection == c).ToList())
                {
                    s.connection = null;
                    if (SessionClosed != null) Guard(() => SessionClosed(s));
                }
            }
        }

        /// <summary>
        /// A session lost its connection or signed out; features that seat players let them go here.
        /// </summary>
        public event Action<Session> SessionClosed;

        /// <summary>
        /// A new account exists; features that keep per-account data seed it here.
        /// </summary>
        public event Action<Account> AccountMade;

        internal void Dispatch(Connection c, int code, int sessionId, JsonNode payload)
        {
            lock (sync)
            {
                Request r = new Request { connection = c, code = code, data = payload ?? new JsonObject() };
                MethodInfo handler;
                handlers.TryGetValue(code, out handler);
                bool anonymous = handler != null && handler.GetCustomAttributes<HandlesAttribute>().Any(h => h.anonymous);
                Session s;
                if (sessions.TryGetValue(sessionId, out s))
                {
                    r.session = s;
                    s.connection = c;
                }
                else if (!anonymous)
                {
                    r.Reply(2);
                    return;
                }
                if (handler == null)
                {
                    r.Reply((int)ResultCode.BAD_REQUEST);
                    return;
                }
                try
                {
                    handler.Invoke(this, new object[] { r });
                }
                catch (TargetInvocationException ex)
                {
                    Console.Error.WriteLine("server: request " + code + ": " + ex.InnerException);
                    r.Reply((int)ResultCode.BAD_REQUEST);
                }
            }
        }

        public Account NewAccount(string userName, string password)
        {
            JsonNode start = data["newAccount"];
            Account a = new Account();
            a.user.id = nextAccountId++;
            a.user.userName = userName;
            a.user.displayName = userName;
            a.password = password;
            a.user.gold = (long)start["gold"];
            a.user.koin = (long)start["koin"];
            a.user.avatar = (string)start["avatar"];
            accounts[a.user.id] = a;
            if (AccountMade != null) Guard(() => AccountMade(a));
            return a;
        }

        public Account FindAccount(Func<Account, bool> match) { return accounts.Values.FirstOrDefault(match); }

        public Session SessionOf(int userId) { return sessions.Values.FirstOrDefault(s => s.account.user.id == userId); }

        public static int Int(JsonNode node, string key, int fallback = 0)
        {
            JsonNode v = node == null ? null : node[key];
            if (v == null) return fallback;
            if (v.GetValueKind() == JsonValueKind.String) { int i; return int.TryParse((string)v, out i) ? i : fallback; }
            if (v.GetValueKind() == JsonValueKind.True) return 1;
            if (v.GetValueKind() == JsonValueKind.False) return 0;
            return (int)Math.Round((double)v);
        }

        public static string Str(JsonNode node, string key)
        {
            JsonNode v = node == null ? null : node[key];
            if (v == null) return string.Empty;
            return v.GetValueKind() == JsonValueKind.String ? (string)v : v.ToJsonString();
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// The MessagePack map of an object (a model of src/, a JsonNode or an anonymous object).
        /// </summary>
        public static byte[] Pack(object payload)
        {
            string text = payload == null ? "{}" : payload is JsonNode ? ((JsonNode)payload).ToJsonString() : JsonSerializer.Serialize(payload, payload.GetType(), json);
            return MessagePack.MessagePackSerializer.ConvertFromJson(text);
        }

        /// <summary>
        /// A model of src/ as a JSON object, to add or change fields before it is sent.
        /// </summary>
        public static JsonObject Json(object model)
        {
            return JsonSerializer.SerializeToNode(model, model.GetType(), json).AsObject();
        }

        public static T Read<T>(JsonNode node)
        {
            return node.Deserialize<T>(json);
        }
    }
}
