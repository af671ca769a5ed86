// The stand-in game server's start: `dotnet run --project stubs/GameServer [-- --port 18090] [--http 18080] [--files dir] [--data users.json] [--user accountId]`, loopback only.
using System;
using System.Linq;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// Reads flag and value pairs, ignoring a last flag that has no value, and lets GAMESERVER_PORT
    /// override the port. It then adds the --user account if it is missing, starts both servers,
    /// and saves the users after Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18090;
            int httpPort = 18080;
            string files = null;
            string dataFile = "GameServerUsers.json";
            string user = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") dataFile = args[++i];
                else if (args[i] == "--http") httpPort = int.Parse(args[++i]);
                else if (args[i] == "--files") files = args[++i];
                else if (args[i] == "--user") user = args[++i];
            }
            var env = Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            if (!string.IsNullOrEmpty(env)) port = int.Parse(env);

            using var server = new StandInGameServer(dataFile);
            // An account for a device's token (its PlayerPrefs "token"), as registration would have made it.
            if (user != null && server.Users.All(u => u.AccountId != user)) server.CreateUser(user, "Player" + (server.Users.Count() + 1));
            server.Start(port);
            using var http = new HttpSide(httpPort, "127.0.0.1:" + server.Port, files);
            http.Start();
            Console.WriteLine("GameServer: ready on 127.0.0.1:" + server.Port + " (Ctrl+C to stop)");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
            server.Save();
            return 0;
        }
    }
}
