// Replacement for the SmartFox client API (library): the client object, its events and its settings.
//
// Wire format, shared with stubs/GameServer: TCP, one JSON message per line (UTF-8, '\n').
// OBJ is an SFSObject in the typed form of Data.cs; USER = {"id":N,"name":S,"vars":{"k":"text",...}};
// ROOM = {"id":N,"name":S,"game":BOOL}.
//   client -> server                                   server -> client
//   {"op":"login","zone":S,"user":S,"pass":S,          {"op":"login","zone":S,"user":USER}
//    "params":OBJ}                                     {"op":"login_error","code":N}
//   {"op":"logout"}                                    {"op":"logout"}
//   {"op":"ext","cmd":S,"room":ROOM_ID|-1,"params":OBJ} {"op":"ext","cmd":S,"params":OBJ}
//   {"op":"ping","id":N}                               {"op":"pong","id":N}
//                                                      {"op":"join","room":ROOM,"users":[USER,...]}
//                                                      {"op":"exit","room":ROOM,"user":USER}
//                                                      {"op":"uvars","user":USER}
// The setting GAME_SERVER (host[:http port]) replaces the host the client names; GAME_SERVER_SFS_PORT the port.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    /// <summary>
    /// The client speaks line-delimited JSON over plain TCP only, with no UDP, BlueBox, config file
    /// loading or room list, so only the events raised in Run and Receive ever fire. Unlike the
    /// real client it keeps no Room user lists, and its only User data is what each message
    /// carries.
    /// </summary>
    public class SmartFox
    {
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        readonly List<Room> joinedRooms = new List<Room>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly ConcurrentDictionary<long, long> pings = new ConcurrentDictionary<long, long>();
        TcpClient client;
        StreamWriter writer;
        Timer lagTimer;
        long pingId;
        volatile bool connected, connecting;

        public bool ThreadSafeMode { get; set; }
        public bool IsConnected { get { return connected; } }
        public bool IsConnecting { get { return connecting; } }
        /// <summary>
        /// Always false, since there is no UDP channel here, while the real client reports true
        /// once InitUDP has succeeded.
        /// </summary>
        public bool UdpInited { get { return false; } }
        public string CurrentZone { get; private set; }
        User MySelf;
        public SFSUserManager UserManager { get; } = new SFSUserManager();
        public Room LastJoinedRoom { get { lock (joinedRooms) return joinedRooms.LastOrDefault(); } }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                if (!listeners.TryGetValue(eventType, out var list)) listeners[eventType] = list = new List<EventListenerDelegate>();
                list.Add(listener);
            }
        }

        public void RemoveAllEventListeners() { lock (listeners) listeners.Clear(); }

        public void Connect(ConfigData cfg)
        {
            if (connected || connecting) return;
            connecting = true;
            CurrentZone = cfg.Zone;
            string host = cfg.Host;
            int port = cfg.Port;
            string over = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (!string.IsNullOrEmpty(over)) host = over.Split(':')[0];
            if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_SFS_PORT"), out int p)) port = p;
            new Thread(() => Run(host, port)) { IsBackground = true }.Start();
        }

        void Run(string host, int port)
        {
            var tcp = new TcpClient();
            try
            {
                tcp.Connect(host, port);
                client = tcp;
                writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                connected = true;
                connecting = false;
                Enqueue(SFSEvent.CONNECTION, new Hashtable { ["success"] = true });
            }
            catch (Exception)
            {
                connecting = false;
                Enqueue(SFSEvent.CONNECTION, new Hashtable { ["success"] = false });
                return;
            }
            string reason = ClientDisconnectionReason.UNKNOWN;
            try
            {
                var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    Receive((JsonObject)JsonNode.Parse(line));
            }
            catch (Exception) { }
            if (manual) reason = ClientDisconnectionReason.MANUAL;
            bool was = connected;
            Close();
            if (was) Enqueue(SFSEvent.CONNECTION_LOST, new Hashtable { ["reason"] = reason });
        }

        volatile bool manual;

        void Close()
        {
            connected = false;
            lagTimer?.Dispose();
            lagTimer = null;
            try { client?.Close(); } catch (Exception) { }
        }

        void Receive(JsonObject m)
        {
            switch ((string)m["op"])
            {
                case "login":
                    queue.Enqueue(() =>
                    {
                        var me = ReadUser(m["user"]);
                        ((SFSUser)me).isItMe = true;
                        MySelf = me;
                        CurrentZone = (string)m["zone"];
                        // data is always an empty SFSObject here, whereas the real client passes
                        // whatever the server extension sent back with the login.
                        Dispatch(SFSEvent.LOGIN, new Hashtable { ["user"] = me, ["data"] = new SFSObject() });
                    });
                    break;
                case "login_error":
                    short code = (short)(int)m["code"];
                    Enqueue(SFSEvent.LOGIN_ERROR, new Hashtable { ["errorCode"] = code, ["errorMessage"] = SFSErrorCodes.GetErrorMessage(code) });
                    break;
                case "logout":
                    queue.Enqueue(() =>
                    {
                        lock (joinedRooms) joinedRooms.Clear();
                        UserManager.users.Clear();
                        MySelf = null;
                        Dispatch(SFSEvent.LOGOUT, new Hashtable());
                    });
                    break;
                case "join":
                    queue.Enqueue(() =>
                    {
                        Room room = ReadRoom(m["room"]);
                        foreach (var u in (JsonArray)m["users"]) ReadUser(u);
                        lock (joinedRooms) { joinedRooms.RemoveAll(r => r.Id == room.Id); joinedRooms.Add(room); }
                        Dispatch(SFSEvent.ROOM_JOIN, new Hashtable { ["room"] = room });
                    });
                    break;
                case "exit":
                    queue.Enqueue(() =>
                    {
                        Room room = ReadRoom(m["room"]);
                        User user = ReadUser(m["user"]);
                        if (user.IsItMe) lock (joinedRooms) joinedRooms.RemoveAll(r => r.Id == room.Id);
                        Dispatch(SFSEvent.USER_EXIT_ROOM, new Hashtable { ["room"] = room, ["user"] = user });
                    });
                    break;
                case "uvars":
                    queue.Enqueue(() =>
                    {
                        User user = ReadUser(m["user"]);
                        Dispatch(SFSEvent.USER_VARIABLES_UPDATE, new Hashtable { ["user"] = user, ["changedVars"] = user.GetVariables().Select(v => v.Name).ToList() });
                    });
                    break;
                case "ext":
                    Enqueue(SFSEvent.EXTENSION_RESPONSE, new Hashtable { ["cmd"] = (string)m["cmd"], ["params"] = SFSObject.FromJson((JsonObject)m["params"]), ["room"] = LastJoinedRoom });
                    break;
                case "pong":
                    // lagValue is this one round trip in milliseconds, not the average of recent
                    // measurements that the real client reports.
                    if (pings.TryRemove((long)m["id"], out long sent))
                        Enqueue(SFSEvent.PING_PONG, new Hashtable { ["lagValue"] = (int)(clock.ElapsedMilliseconds - sent) });
                    break;
            }
            if (!ThreadSafeMode) ProcessEvents();
        }

        User ReadUser(JsonNode n)
        {
            int id = (int)n["id"];
            var user = UserManager.GetUserById(id) as SFSUser;
            if (user == null) UserManager.users[id] = user = new SFSUser(id, (string)n["name"]);
            if (MySelf != null && MySelf.Id == id) user.isItMe = true;
            user.SetVariables(n["vars"] as JsonObject);
            return user;
        }

        static Room ReadRoom(JsonNode n) { return new SFSRoom((int)n["id"], (string)n["name"], (bool)n["game"]); }

        void Enqueue(string type, Hashtable args) { queue.Enqueue(() => Dispatch(type, args)); }

        void Dispatch(string type, Hashtable args)
        {
            List<EventListenerDelegate> list;
            lock (listeners) list = listeners.TryGetValue(type, out var l) ? l.ToList() : null;
            if (list == null) return;
            var evt = new BaseEvent(type, args);
            foreach (var listener in list) listener(evt);
        }

        /// <summary>Dispatches the queued events on the caller's thread (ThreadSafeMode).</summary>
        public void ProcessEvents()
        {
            while (queue.TryDequeue(out Action a)) a();
        }

        public void Send(IRequest request) { Write(request.ToMessage()); }

        void Write(JsonObject message)
        {
            if (!connected) return;
            try { lock (writer) writer.WriteLine(message.ToJsonString()); }
            catch (Exception) { }
        }

        /// <summary>Pings the server every interval seconds; each round trip comes back as PING_PONG in ms.</summary>
        public void EnableLagMonitor(bool enabled, int interval)
        {
            lagTimer?.Dispose();
            lagTimer = null;
            if (!enabled) return;
            lagTimer = new Timer(_ =>
            {
                long id = Interlocked.Increment(ref pingId);
                pings[id] = clock.ElapsedMilliseconds;
                Write(new JsonObject { ["op"] = "ping", ["id"] = id });
            }, null, interval * 1000, interval * 1000);
        }

        public void Disconnect()
        {
            manual = true;
            Close();
        }

        public void KillConnection() { Close(); }
    }

    public delegate void EventListenerDelegate(BaseEvent evt);
}

namespace Sfs2X.Core
{
    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args) { Type = type; Params = args; }
        public string Type { get; private set; }
        public Hashtable Params { get; private set; }
    }

    public class SFSEvent : BaseEvent
    {
        public SFSEvent(string type, Hashtable args) : base(type, args) { }
        /// <summary>
        /// These two events are never raised, since this client has no LoadConfig.
        /// </summary>
        public const string CONFIG_LOAD_SUCCESS = "configLoadSuccess";
        public const string CONFIG_LOAD_FAILURE = "configLoadFailure";
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string PING_PONG = "pingPong";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string ROOM_JOIN = "roomJoin";
        /// <summary>
        /// Never raised here, since this client sends no join request.
        /// </summary>
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string EXTENSION_RESPONSE = "extensionResponse";
    }

    internal static class ClientDisconnectionReason
    {
        public const string MANUAL = "manual";
        public const string UNKNOWN = "unknown";
    }
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host = "127.0.0.1";
        public int Port = 9933;
        public string Zone;
        /// <summary>
        /// Debug and UseBlueBox are never read here, so there is no debug logging and no BlueBox
        /// fallback when the socket connection fails.
        /// </summary>
        public bool Debug;
        public bool UseBlueBox;
    }

    public static class SFSErrorCodes
    {
        static readonly ConcurrentDictionary<int, string> messages = new ConcurrentDictionary<int, string>();

        public static void SetErrorMessage(int code, string message) { messages[code] = message; }

        public static string GetErrorMessage(int code)
        {
            // Only messages stored through SetErrorMessage are known, and any other code gives
            // "Error code N", whereas the real class starts out with built-in messages for its
            // standard codes.
            return messages.TryGetValue(code, out var m) ? m : "Error code " + code;
        }
    }
}
