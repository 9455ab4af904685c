// Stand-in for the QQ protocol server: starts it on 127.0.0.1 (see Server.cs).
using System;
using System.IO;

namespace QQServer
{
    internal static class Program
    {
        /// <summary>QQServer.exe [port, default 8000] [state file, default state.json beside the program]</summary>
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.json");
            using (Server server = new Server(State.Load(file), port).Start())
            {
                Console.WriteLine("QQ server stand-in on 127.0.0.1:{0} (udp); an empty line stops it", server.Port);
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine())) Console.WriteLine(server.Command(line));
            }
        }
    }
}
