// Stand-in for the game's server, as a program: dotnet run --project stubs/GameServer -- [tcpPort] [httpPort]
// (defaults 9933 and 8080, the client's WarpConfig and HttpURL). Runs until stdin closes or Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int tcp = args.Length > 0 ? int.Parse(args[0]) : 9933;
            int http = args.Length > 1 ? int.Parse(args[1]) : 8080;
            Server server = new Server(args.Length > 2 ? args[2] : null);
            server.Start(tcp, http, true);
            Console.WriteLine("game server stand-in: tcp 127.0.0.1:" + tcp + ", http 127.0.0.1:" + http);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
