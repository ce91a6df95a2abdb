using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One run of the game against the server stand-in, both on this machine: the engine, the game's
    /// singletons and the saved preferences start afresh, the server draws from a seeded generator, and the
    /// two clocks move together.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public const float Frame = 1f / 30f;
        public readonly GameServer.Server server;

        public Harness(bool startServer = true, Action<GameServer.Server> seed = null)
        {
            Reset();
            if (!startServer) return;
            server = new GameServer.Server();
            server.random = new System.Random(7);
            if (seed != null) seed(server);
            server.Start(GameServer.Server.FreePort(), GameServer.Server.FreePort(), false);
            WarpConfig.port = server.tcpPort;
            HttpURL.host = "http://127.0.0.1:" + server.httpPort + "/";
            EngineSettings.hostMap["ipinfo.io"] = "127.0.0.1:" + server.httpPort;
        }

        /// <summary>
        /// Loads Main and waits for the version configuration to arrive, as a player waits for the login screen.
        /// </summary>
        public void Start()
        {
            PlayerLoop.LoadScene("Main");
            Until(() => Global._G.hotline != "N/A", 10f, "the version configuration");
            Step();
        }

        /// <summary>
        /// Quits and starts the game again, keeping the saved preferences, as a player reopening it.
        /// </summary>
        public void Restart()
        {
            string prefs = EngineSettings.prefsPath;
            PlayerLoop.Quit();
            Reset();
            EngineSettings.prefsPath = prefs;
            Start();
        }

        public void LogIn(string userName, string password)
        {
            Click("btnShowLogin");
            Type("textLoginUsername", userName);
            Type("textLoginPassword", password);
            Click("btn_login");
            Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "list_game" && Global._G.user.userName == userName, 10f, "the lobby");
            Until(() => PlayerLoop.Show().Any(l => l.StartsWith("Canvas/hudGroup/gold: ")), 5f, "the lobby's header");
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            typeof(Global).GetField("_global", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (Type t in typeof(Global).Assembly.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Queue<>))
                        f.FieldType.GetMethod("Clear").Invoke(f.GetValue(null), null);
            if (WarpChannel.Channel != null) WarpChannel.Channel.socket_close();
            WarpChannel.Channel = new WarpChannel();
            WarpConfig.session_id = 0;
            _PopupMessage.curDetail = null;
            EngineSettings.prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        }

        /// <summary>
        /// Runs frames (and the server's clock) for the given seconds of game time.
        /// </summary>
        public void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += Frame) Step();
        }

        public void Step()
        {
            Thread.Sleep(1);
            if (server != null) server.Tick(Frame);
            PlayerLoop.Step(Frame);
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given seconds of game time, and no sooner
        /// than five seconds of real time, since the server and HTTP answer in real time.
        /// </summary>
        public void Until(Func<bool> condition, float seconds = 15f, string what = null)
        {
            System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0; t < seconds || real.Elapsed.TotalSeconds < 5; t += Frame)
            {
                if (condition()) return;
                Step();
            }
            Assert.Fail("timed out waiting for " + (what ?? "the condition") + "\n" + string.Join("\n", PlayerLoop.Show()));
        }

        /// <summary>
        /// Runs until an active Text on screen contains the text, and returns its line.
        /// </summary>
        public string UntilShown(string text, float seconds = 15f)
        {
            Until(() => PlayerLoop.Show().Any(l => l.Contains(text)), seconds, "\"" + text + "\"");
            return PlayerLoop.Show().First(l => l.Contains(text));
        }

        public void Click(string name) { Assert.True(PlayerLoop.Click(name), "no " + name); Step(); }

        public void Type(string name, string text) { Assert.True(PlayerLoop.TypeText(name, text), "no " + name); Step(); }

        public void Dispose()
        {
            PlayerLoop.Reset();
            if (WarpChannel.Channel != null) WarpChannel.Channel.socket_close();
            if (server != null) server.Stop();
        }
    }
}
