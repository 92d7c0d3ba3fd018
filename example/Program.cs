// The start (program): runs the client as the Unity player would. It builds the main scene, runs the frame
// loop and turns typed lines into input: click NAME [right], hover NAME, type NAME TEXT, key KEYCODE, wait SECONDS,
// show [NAME], quit. Settings: GAME_SERVER, GAME_SERVER_SFS_PORT, UNITY_DATA (see README).
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Start
{
    public static class Program
    {
        public static void Main()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            var player = new Player();
            player.Build();
            while (!player.Quitting)
            {
                player.Frame();
                if (lines.TryTake(out string line, 15))
                {
                    string output = player.Do(line);
                    if (output.Length > 0) Console.WriteLine(output);
                }
            }
            player.Quit();
        }
    }
}
