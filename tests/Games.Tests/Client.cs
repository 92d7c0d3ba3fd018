using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Aptitude;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Games.Tests
{
    /// <summary>
    /// The client as the start runs it, against the server stand-in started in this process on free
    /// ports; each test drives it with the start's typed commands.
    /// </summary>
    public class Client : IDisposable
    {
        public Server Server;
        public readonly Start.Player Player = new Start.Player();
        readonly string data = Path.Combine(Path.GetTempPath(), "games-tests-" + Guid.NewGuid().ToString("N"));

        public Client(Action<Options> configure = null, bool start = true)
        {
            var options = new Options { SfsPort = FreePort(), HttpPort = FreePort(), RoundSeconds = 30, ResultSeconds = 6, PowerSpinEvery = 0 };
            configure?.Invoke(options);
            Server = new Server(options);
            // A free port may be taken again before the report service binds it; then another is picked.
            while (start)
                try { Server.Start(); break; }
                catch (HttpListenerException) { Server.Stop(); options.HttpPort = FreePort(); Server = new Server(options); }
            Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + options.HttpPort);
            Environment.SetEnvironmentVariable("GAME_SERVER_SFS_PORT", options.SfsPort.ToString());
            Environment.SetEnvironmentVariable("UNITY_DATA", data);
            Debug.enabled = false;
            Engine.Reset();
            Player.Build();
        }

        /// <summary>A client whose server runs short rounds, retailer1 holding the given balance.</summary>
        public static Client Short(int balance = 10000, double round = 12, double result = 6)
        {
            var c = new Client(o => { o.RoundSeconds = round; o.ResultSeconds = result; });
            c.Server.Account("retailer1").Balance = balance;
            return c;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public string Do(params string[] lines)
        {
            return string.Join("\n", lines.Select(l => Player.Do(l)).Where(o => o != ""));
        }

        public string Show(string name = null)
        {
            return Player.Do(name == null ? "show" : "show " + name);
        }

        /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
        public void Until(Func<bool> condition, double seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out; the screen:\n" + Show());
                Player.Wait(0.05);
            }
        }

        public void UntilShown(string text, double seconds = 10, string name = null)
        {
            Until(() => Show(name).Contains(text), seconds);
        }

        public static GameObject Find(string name) { return GameObject.Find(name); }

        /// <summary>Waits until the client is connected and its login fields are open.</summary>
        public void Connected()
        {
            Until(() => SFSConnect.IsConnected && UIManager.Instance.loginPanel.loginBtn.interactable);
        }

        public void Login(string user = "retailer1", string password = "1234")
        {
            Connected();
            Do("type userNameField " + user, "type passwordField " + password, "click loginBtn");
            Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
        }

        /// <summary>Logs in and opens the game of that room, waiting for its init.</summary>
        public T Open<T>(string room, string user = "retailer1") where T : MonoBehaviour
        {
            Login(user);
            return Enter<T>(room);
        }

        /// <summary>Opens the game of that room from the lobby, waiting for its init.</summary>
        public T Enter<T>(string room) where T : MonoBehaviour
        {
            if (Find("Tab0") && !Find(room)) Do("click Tab0");
            Do("click " + room);
            Until(() => UIManager.Instance.lobbyState == LobbyState.IN_GAME, 15);
            GameObject root = UIManager.Instance.gameContainer.transform.GetChild(0).gameObject;
            MonoBehaviour game = root.GetComponents<MonoBehaviour>().First(m => m.GetType().Name == root.name);
            Until(() => !string.IsNullOrEmpty((string)game.GetType().GetField("spinID").GetValue(game)));
            return (T)game;
        }

        /// <summary>Seconds left on the game's own clock.</summary>
        public static float Clock(MonoBehaviour game)
        {
            return (float)game.GetType().GetField("gameTime").GetValue(game);
        }

        /// <summary>The printed slips, oldest first.</summary>
        public string[] Printed()
        {
            string folder = Path.Combine(data, "print");
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            Player.Quit();
            Engine.Reset();
            Server.Stop();
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}
