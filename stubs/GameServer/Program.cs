// Stand-in game server (program): `dotnet run --project stubs/GameServer [-- options]`. Serves the SmartFox
// zone on 127.0.0.1:9938 and the report service on 127.0.0.1:8080. Options: --sfs-port N, --http-port N,
// --round SECONDS, --result SECONDS, --min-version V, --power-spin-every N, --data FILE, --pong-delay MS.
// Lines typed on standard input are an operator's: transfer USER N, adjust USER N, stop ROOM, claimall USER.
using System;
using System.Globalization;

namespace GameServer
{
    public static class Program
    {
        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--sfs-port": o.SfsPort = int.Parse(v); break;
                    case "--http-port": o.HttpPort = int.Parse(v); break;
                    case "--round": o.RoundSeconds = double.Parse(v, CultureInfo.InvariantCulture); break;
                    case "--result": o.ResultSeconds = double.Parse(v, CultureInfo.InvariantCulture); break;
                    case "--min-version": o.MinVersion = v; break;
                    case "--power-spin-every": o.PowerSpinEvery = int.Parse(v); break;
                    case "--data": o.Data = v; break;
                    case "--pong-delay": o.PongDelayMs = int.Parse(v); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }

        public static void Main(string[] args)
        {
            var server = new Server(Parse(args));
            server.Start();
            Console.WriteLine("GamingSSPHP on 127.0.0.1:" + server.Options.SfsPort + ", reports on http://127.0.0.1:" + server.Options.HttpPort + "/");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string answer = server.Operator(line);
                if (answer != "") Console.WriteLine(answer);
            }
            // Without a console (started in the background) the server runs until it is stopped.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
