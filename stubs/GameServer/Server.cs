// Stand-in game server: the zone GamingSSPHP over the SmartFox replacement's wire (stubs/Sfs2X/SmartFox.cs has
// the format), its accounts and tickets, the game rooms' rounds and the zone extension's requests and replies.
// Every answer is computed from the requests and this state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using LitJson;
using Sfs2X.Entities.Data;

namespace GameServer
{
    public class Options
    {
        public int SfsPort = 9938;
        public int HttpPort = 8080;
        public double RoundSeconds = 60;
        /// <summary>From the draw to the next round: the client's spin and its result.</summary>
        public double ResultSeconds = 10;
        public string MinVersion = "1.0.0";
        public int PowerSpinEvery = 5;
        public double Commission = 0.05;
        /// <summary>Holds each pong back, as a slow network would.</summary>
        public int PongDelayMs;
        public string Data = Path.Combine(AppContext.BaseDirectory, "accounts.json");
    }

    public class Account
    {
        public string Name, Password, Rooms;
        public int Balance;
        public bool AutoClaim;
    }

    public class Ticket
    {
        public int Id;
        public Account Owner;
        public Room Room;
        public int GameId;
        public string DrawTime;
        public DateTime Time;
        public List<(string seat, int chips, string group)> Seats = new List<(string, int, string)>();
        public int Played { get { return Seats.Sum(s => s.chips); } }
        public int Win;
        public string Lucky = "";
        public int Bonus = 1;
        public bool Claimed, Cancelled;
        public bool Settled { get { return Lucky != "" && !Cancelled; } }

        public int SeatWin(string seat, int chips)
        {
            return Settled && Room.Rules.WinningSeats(Lucky).Contains(seat) ? chips * Room.Prize(seat) * Bonus : 0;
        }
    }

    public class Session
    {
        public TcpClient Client;
        public StreamWriter Writer;
        public int UserId;
        public Account Account;
        public Room Room;

        public void Send(JsonObject message)
        {
            try { lock (Writer) Writer.WriteLine(message.ToJsonString()); }
            catch (Exception) { }
        }

        public void Ext(string cmd, SFSObject data)
        {
            Send(new JsonObject { ["op"] = "ext", ["cmd"] = cmd, ["params"] = data.ToJson() });
        }

        public JsonObject User()
        {
            var vars = new JsonObject();
            if (Account != null)
            {
                vars["name"] = Account.Name;
                vars["balance"] = Account.Balance.ToString();
                vars["rooms"] = Account.Rooms;
            }
            return new JsonObject { ["id"] = UserId, ["name"] = Account == null ? "" : Account.Name, ["vars"] = vars };
        }
    }

    public class Server
    {
        public readonly object Lock = new object();
        public readonly Options Options;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Ticket> Tickets = new List<Ticket>();
        public readonly List<Room> Rooms = new List<Room>();
        readonly List<Session> sessions = new List<Session>();
        readonly Random random = new Random();
        TcpListener listener;
        Reports reports;
        Timer clock;
        int nextUserId, nextTicketId = 100001, nextGameId = 5001;

        public Room Lobby { get { return Rooms[0]; } }

        public Server(Options options)
        {
            Options = options;
            Rooms.Add(new Room { Id = 1, Name = "Lobby" });
            foreach (var rules in GameRules.All.Values)
                Rooms.Add(new Room { Id = Rooms.Count + 1, Name = rules.Room, Rules = rules });
            LoadData();
        }

        void LoadData()
        {
            JsonData data = JsonMapper.ToObject(File.ReadAllText(Options.Data));
            foreach (JsonData a in data["accounts"])
                Accounts.Add(new Account { Name = (string)a["name"], Password = (string)a["password"], Balance = (int)a["balance"], Rooms = (string)a["rooms"] });
            foreach (Room room in Rooms.Where(r => r.IsGame))
            {
                for (int i = 0; i < 5; i++)
                    room.History.Add(new Result { Lucky = room.Rules.Draw(random), Bonus = 1, Time = DateTime.Now.AddMinutes(-i - 1) });
                StartRound(room);
            }
            foreach (JsonData t in data["tickets"])
            {
                Room room = RoomByName((string)t["game"]);
                var ticket = new Ticket { Id = nextTicketId++, Owner = Account((string)t["user"]), Room = room, Time = DateTime.Now, GameId = room.GameId, DrawTime = room.NextSpin };
                foreach (JsonData s in t["seats"])
                    ticket.Seats.Add(((string)s[0], (int)s[1], "GRP1"));
                if (t.Keys.Contains("result"))
                {
                    ticket.GameId = nextGameId++;
                    ticket.Lucky = (string)t["result"];
                    ticket.Win = ticket.Seats.Sum(s => ticket.SeatWin(s.seat, s.chips));
                }
                Tickets.Add(ticket);
            }
        }

        public Account Account(string name) { return Accounts.FirstOrDefault(a => a.Name == name); }
        public Room RoomByName(string name) { return Rooms.FirstOrDefault(r => r.Name == name); }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Options.SfsPort);
            listener.Start();
            Options.SfsPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
            reports = new Reports(this);
            reports.Start();
            clock = new Timer(_ => Tick(), null, 100, 100);
        }

        public void Stop()
        {
            clock?.Dispose();
            listener?.Stop();
            reports?.Stop();
            lock (Lock) foreach (var s in sessions.ToList()) s.Client.Close();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var session = new Session { Client = client, Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (Lock) sessions.Add(session);
                new Thread(() => Serve(session)) { IsBackground = true }.Start();
            }
        }

        void Serve(Session session)
        {
            try
            {
                var reader = new StreamReader(session.Client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var m = (JsonObject)JsonNode.Parse(line);
                    lock (Lock) Handle(session, m);
                }
            }
            catch (Exception e) { Console.Error.WriteLine("SERVER " + e); }
            lock (Lock)
            {
                LeaveRooms(session);
                sessions.Remove(session);
            }
            session.Client.Close();
        }

        void Handle(Session session, JsonObject m)
        {
            switch ((string)m["op"])
            {
                case "ping":
                    var pong = new JsonObject { ["op"] = "pong", ["id"] = (long)m["id"] };
                    System.Threading.Tasks.Task.Delay(Options.PongDelayMs).ContinueWith(_ => session.Send(pong));
                    break;
                case "login":
                    Login(session, (string)m["zone"], (string)m["user"], (string)m["pass"], SFSObject.FromJson((JsonObject)m["params"]));
                    break;
                case "logout":
                    LeaveRooms(session);
                    session.Account = null;
                    session.Send(new JsonObject { ["op"] = "logout" });
                    break;
                case "ext":
                    if (session.Account != null)
                        Extension(session, (string)m["cmd"], SFSObject.FromJson((JsonObject)m["params"]));
                    break;
            }
        }

        void Login(Session session, string zone, string user, string pass, SFSObject data)
        {
            Account account = Account(user);
            int error = 0;
            if (zone != "GamingSSPHP") error = 207;
            else if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass)) error = 200;
            else if (account == null) error = 202;
            else if (account.Password != pass) error = 201;
            else if (sessions.Any(s => s.Account == account)) error = 203;
            else if (!Version.TryParse(data.GetText("game_version"), out Version v) || v < Version.Parse(Options.MinVersion)) error = 204;
            if (error != 0)
            {
                session.Send(new JsonObject { ["op"] = "login_error", ["code"] = error });
                return;
            }
            session.Account = account;
            session.UserId = ++nextUserId;
            session.Send(new JsonObject { ["op"] = "login", ["zone"] = zone, ["user"] = session.User() });
            session.Send(new JsonObject { ["op"] = "uvars", ["user"] = session.User() });
            Join(session, Lobby);
        }

        void Join(Session session, Room room)
        {
            LeaveRooms(session);
            room.Users.Add(session);
            session.Room = room;
            session.Send(new JsonObject { ["op"] = "join", ["room"] = RoomJson(room), ["users"] = new JsonArray(room.Users.Select(u => (JsonNode)u.User()).ToArray()) });
        }

        void LeaveRooms(Session session)
        {
            if (session.Room == null) return;
            session.Room.Users.Remove(session);
            if (session.Client.Connected)
                session.Send(new JsonObject { ["op"] = "exit", ["room"] = RoomJson(session.Room), ["user"] = session.User() });
            session.Room = null;
        }

        static JsonObject RoomJson(Room room) { return new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["game"] = room.IsGame }; }

        void Extension(Session session, string cmd, SFSObject data)
        {
            Account account = session.Account;
            Room room = session.Room;
            switch (cmd)
            {
                case "join_room":
                    Room target = RoomByName(data.GetText("room_name"));
                    if (target != null && target.IsGame && account.Rooms.Split(',').Contains(target.Name))
                        Join(session, target);
                    else
                    {
                        var refused = new SFSObject();
                        refused.PutLong("error_code", target == null ? 404 : 403);
                        session.Ext("join_room", refused);
                    }
                    break;
                case "close_game":
                    if (room != null && room.IsGame) Join(session, Lobby);
                    break;
                case "password_change":
                    if (data.GetText("cur_password") != account.Password)
                        session.Ext("password_change_invalid", new SFSObject());
                    else
                    {
                        account.Password = data.GetText("new_password");
                        session.Ext("password_change_success", new SFSObject());
                    }
                    break;
                case "PRINTER_SPAWN_ME":
                    if (room != null && room.IsGame) session.Ext("init", Init(session, room));
                    break;
                case "PRINTER_BET":
                    if (room != null && room.IsGame) session.Ext("bet_saved", Bet(account, room, data.GetSFSArray("bets")));
                    break;
                case "PRINTER_CLAIM_TICKET":
                    session.Ext("claim_ticket", Claim(account, data.GetLong("ticket_id")));
                    break;
                case "PRINTER_DELETE":
                    session.Ext("delete", Delete(account, data.GetLong("ticket_id")));
                    break;
                case "PRINTER_AUTO_CLAIM":
                    account.AutoClaim = data.GetBool("auto_claim");
                    var reply = new SFSObject();
                    reply.PutBool("auto_claim", account.AutoClaim);
                    session.Ext("auto_claim", reply);
                    break;
            }
        }

        static SFSArray HistoryArray(Room room)
        {
            var results = new SFSArray();
            foreach (Result r in room.History)
            {
                var o = new SFSObject();
                o.PutText("lucky_no", r.Lucky);
                o.PutInt("bonus", r.Bonus);
                o.PutText("time", r.Time.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture));
                results.AddSFSObject(o);
            }
            return results;
        }

        void PutRound(SFSObject o, Room room)
        {
            o.PutLong("game_id", room.GameId);
            o.PutText("next_spin", room.NextSpin);
            o.PutInt("spin_no", room.SpinNo);
            o.PutInt("sec", room.SecondsLeft);
            o.PutText("rules", room.Name + ": " + string.Join(", ", room.Rules.Prizes.Select(p => "section " + p.Key + " pays " + p.Value + "x")));
            o.PutInt("single_bet_limit", room.Rules.SingleLimit);
            o.PutInt("double_bet_limit", room.Rules.DoubleLimit);
            o.PutInt("triple_bet_limit", room.Rules.TripleLimit);
            o.PutBool("power_spin_mode", room.PowerSpin > 1);
            if (room.PowerSpin > 1) o.PutInt("power_spin_value", room.PowerSpin);
        }

        SFSObject Init(Session session, Room room)
        {
            var o = new SFSObject();
            PutRound(o, room);
            o.PutBool("auto_claim", session.Account.AutoClaim);
            o.PutInt("id", session.UserId);
            o.PutInt("balance", session.Account.Balance);
            o.PutInt("inPlay", 0);
            o.PutSFSArray("result", HistoryArray(room));
            var prizes = new SFSArray();
            foreach (var p in room.Rules.Prizes)
            {
                var chip = new SFSObject();
                chip.PutInt("prize", p.Value);
                chip.PutInt("section", p.Key);
                prizes.AddSFSObject(chip);
            }
            o.PutSFSArray("prize_chips", prizes);
            o.PutBool("started", !room.Drawn);
            return o;
        }

        SFSObject Bet(Account account, Room room, ISFSArray bets)
        {
            var ticket = new Ticket { Owner = account, Room = room, GameId = room.GameId, DrawTime = room.NextSpin, Time = DateTime.Now };
            foreach (SFSObject bet in bets)
            {
                int chips = bet.GetInt("bet");
                // A seat whose chips were all taken back is sent with 0; it isn't part of the ticket.
                if (chips == 0) continue;
                if (bet.ContainsKey("seats"))
                    foreach (SFSObject seat in bet.GetSFSArray("seats"))
                        ticket.Seats.Add((seat.GetText("seat"), chips, bet.GetText("group_id")));
                else
                    ticket.Seats.Add((bet.GetText("seat"), chips, ""));
            }
            bool valid = room.Betting && ticket.Seats.Count > 0 && ticket.Played <= account.Balance
                && ticket.Seats.All(s => s.chips > 0 && room.Rules.ValidSeat(s.seat))
                && ticket.Seats.GroupBy(s => s.seat).All(g => g.Sum(s => s.chips) <= room.Rules.Limit(g.Key));
            if (valid)
            {
                ticket.Id = nextTicketId++;
                account.Balance -= ticket.Played;
                Tickets.Add(ticket);
            }
            var betData = new SFSObject();
            betData.PutInt("game_id", room.GameId);
            betData.PutLong("ticket_id", ticket.Id);
            betData.PutText("next_spin", room.NextSpin);
            betData.PutText("ticket_time", ticket.Time.ToString("yyyy-MM-dd HH:mm:ss"));
            var seats = new SFSArray();
            foreach (var s in valid ? ticket.Seats : new List<(string seat, int chips, string group)>())
            {
                var o = new SFSObject();
                o.PutText("seat", s.seat);
                o.PutFloat("chips", s.chips);
                o.PutText("groupId", s.group);
                seats.AddSFSObject(o);
            }
            betData.PutSFSArray("seats", seats);
            var reply = new SFSObject();
            reply.PutSFSObject("bet_data", betData);
            reply.PutLong("balance", account.Balance);
            reply.PutLong("ticket_id", ticket.Id);
            reply.PutText("next_spin", room.NextSpin);
            return reply;
        }

        static SFSObject TicketReply(Ticket ticket, Account account)
        {
            var reply = new SFSObject();
            reply.PutLong("ticket_id", ticket == null ? 0 : ticket.Id);
            reply.PutLong("balance", account.Balance);
            return reply;
        }

        SFSObject Claim(Account account, long ticketId)
        {
            Ticket t = Tickets.FirstOrDefault(x => x.Id == ticketId && x.Owner == account && x.Settled && x.Win > 0 && !x.Claimed && !x.Cancelled);
            if (t != null)
            {
                t.Claimed = true;
                account.Balance += t.Win;
            }
            return TicketReply(t, account);
        }

        SFSObject Delete(Account account, long ticketId)
        {
            Ticket t = Tickets.FirstOrDefault(x => x.Id == ticketId && x.Owner == account && !x.Settled && !x.Cancelled && x.GameId == x.Room.GameId && x.Room.Betting);
            if (t != null)
            {
                t.Cancelled = true;
                account.Balance += t.Played;
            }
            return TicketReply(t, account);
        }

        /// <summary>The next round's draw is code instead of a random one (for tries and tests).</summary>
        public void ForceLucky(string room, string code) { lock (Lock) RoomByName(room).ForcedLucky = code; }

        void StartRound(Room room)
        {
            room.GameId = nextGameId++;
            room.SpinNo++;
            room.PowerSpin = Options.PowerSpinEvery > 0 && room.SpinNo % Options.PowerSpinEvery == 0 ? 2 : 1;
            room.End = DateTime.Now.AddSeconds(Options.RoundSeconds);
            room.Betting = true;
            room.Drawn = false;
        }

        void Tick()
        {
            lock (Lock)
            {
                DateTime now = DateTime.Now;
                foreach (Room room in Rooms.Where(r => r.IsGame))
                {
                    if (room.Betting && now >= room.End.AddSeconds(-5))
                    {
                        room.Betting = false;
                        foreach (var s in room.Users) s.Ext("stop_betting", new SFSObject());
                    }
                    if (!room.Drawn && now >= room.End)
                        Draw(room);
                    else if (room.Drawn && now >= room.ResultAt)
                    {
                        StartRound(room);
                        foreach (var s in room.Users)
                        {
                            var reset = new SFSObject();
                            PutRound(reset, room);
                            s.Ext("reset", reset);
                        }
                    }
                }
            }
        }

        void Draw(Room room)
        {
            string lucky = room.ForcedLucky ?? room.Rules.Draw(random);
            room.ForcedLucky = null;
            room.Drawn = true;
            room.ResultAt = DateTime.Now.AddSeconds(Options.ResultSeconds);
            room.History.Insert(0, new Result { Lucky = lucky, Bonus = room.PowerSpin, Time = DateTime.Now });
            if (room.History.Count > 10) room.History.RemoveAt(10);
            var wins = new Dictionary<Account, Dictionary<string, int>>();
            // Every ticket sold in the round gets its result; a cancelled one wins nothing and isn't settled.
            foreach (Ticket t in Tickets.Where(x => x.Room == room && x.GameId == room.GameId))
            {
                t.Lucky = lucky;
                t.Bonus = room.PowerSpin;
                if (t.Cancelled) continue;
                t.Win = 0;
                foreach (var s in t.Seats)
                {
                    int win = t.SeatWin(s.seat, s.chips);
                    if (win == 0) continue;
                    t.Win += win;
                    if (!wins.ContainsKey(t.Owner)) wins[t.Owner] = new Dictionary<string, int>();
                    string key = room.Rules.WinKey(s.seat);
                    wins[t.Owner][key] = (wins[t.Owner].TryGetValue(key, out int sum) ? sum : 0) + win;
                }
                if (t.Win > 0 && t.Owner.AutoClaim)
                {
                    t.Claimed = true;
                    t.Owner.Balance += t.Win;
                }
            }
            foreach (var s in room.Users)
            {
                var o = new SFSObject();
                o.PutInt("psv", room.PowerSpin);
                o.PutBool("psa", room.PowerSpin > 1);
                o.PutText("tc", lucky);
                o.PutInt("gid", room.GameId);
                o.PutSFSArray("lucky_nos", HistoryArray(room));
                if (wins.TryGetValue(s.Account, out var won))
                {
                    o.PutInt("win", won.Values.Sum());
                    foreach (string key in new[] { "single_bet_won", "double_bet_won", "triple_bet_won" })
                        o.PutInt(key, won.TryGetValue(key, out int w) ? w : 0);
                    foreach (string key in new[] { "andhar_bet_won", "bahar_bet_won" })
                        if (won.ContainsKey(key)) o.PutInt(key, won[key]);
                    o.PutInt("balance", s.Account.Balance);
                }
                s.Ext("lucky", o);
            }
        }

        /// <summary>An operator's line: transfer USER N, adjust USER N, stop ROOM, claimall USER.</summary>
        public string Operator(string line)
        {
            string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return "";
            lock (Lock)
            {
                Account account = p.Length > 1 ? Account(p[1]) : null;
                Session session = sessions.FirstOrDefault(s => s.Account != null && s.Account == account);
                int amount;
                switch (p[0])
                {
                    case "transfer":
                    case "adjust":
                        if (account == null || p.Length < 3 || !int.TryParse(p[2], out amount)) return "usage: " + p[0] + " USER AMOUNT";
                        account.Balance += p[0] == "transfer" ? amount : -amount;
                        if (session != null)
                        {
                            var o = new SFSObject();
                            o.PutInt(p[0] + "_points", amount);
                            session.Ext(p[0] + "_points", o);
                        }
                        return account.Name + " balance " + account.Balance;
                    case "stop":
                        Room room = p.Length > 1 ? RoomByName(p[1]) : null;
                        if (room == null || !room.IsGame) return "usage: stop ROOM";
                        foreach (var s in room.Users.ToList())
                        {
                            s.Ext("stop", new SFSObject());
                            room.Users.Remove(s);
                            s.Room = null;
                            s.Account = null;
                            // The stopped user's connection ends after the notice; the client reconnects.
                            s.Client.Client.Shutdown(SocketShutdown.Send);
                        }
                        return room.Name + " stopped";
                    case "claimall":
                        if (account == null) return "usage: claimall USER";
                        foreach (Ticket t in Tickets.Where(x => x.Owner == account && x.Time.Date == DateTime.Today && x.Settled && x.Win > 0 && !x.Claimed && !x.Cancelled))
                        {
                            t.Claimed = true;
                            account.Balance += t.Win;
                        }
                        if (session != null)
                        {
                            var o = new SFSObject();
                            o.PutLong("balance", account.Balance);
                            session.Ext("claim_today_tickets", o);
                        }
                        return account.Name + " balance " + account.Balance;
                }
            }
            return "unknown command: " + p[0];
        }
    }
}
