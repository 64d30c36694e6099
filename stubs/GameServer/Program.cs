// Stand-in for the game's server: the console entry point.
// Usage: dotnet run --project stubs/GameServer -- USERS_FILE   (port: env GAME_SERVER_PORT, default 5080)
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: dotnet run --project stubs/GameServer -- USERS_FILE");
                return 1;
            }
            var portSetting = Environment.GetEnvironmentVariable(GameServer.PortSetting);
            var port = string.IsNullOrEmpty(portSetting) ? GameServer.DefaultPort : int.Parse(portSetting);
            var server = GameServer.Start(port, args[0]);
            Console.WriteLine("Game server on {0} with users from {1}; Ctrl+C stops it.", server.Url, args[0]);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
