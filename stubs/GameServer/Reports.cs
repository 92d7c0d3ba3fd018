// Stand-in for the HTTP report service: printerGameResult.php (a user's tickets of one game and a date range)
// and playerGames.php (the sale report), answered from the game server's tickets in the shape each caller reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    public class Reports
    {
        readonly Server server;
        readonly HttpListener http = new HttpListener();

        public Reports(Server server) { this.server = server; }

        public void Start()
        {
            http.Prefixes.Add("http://127.0.0.1:" + server.Options.HttpPort + "/");
            http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() { try { http.Stop(); } catch (Exception) { } }

        void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch (Exception) { return; }
                string body;
                lock (server.Lock) body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>A date parameter: milliseconds from 1970 to the day's local midnight.</summary>
        static DateTime Day(string ms)
        {
            return new DateTime(1970, 1, 1).AddMilliseconds(double.Parse(ms)).Date;
        }

        string Answer(string path, System.Collections.Specialized.NameValueCollection q)
        {
            Account account = server.Account(q["username"]);
            if (account == null || q["fromDate"] == null || q["toDate"] == null) return null;
            DateTime from = Day(q["fromDate"]), to = Day(q["toDate"]);
            var tickets = server.Tickets.Where(t => t.Owner == account && t.Time.Date >= from && t.Time.Date <= to).ToList();
            if (path.EndsWith("/playerGames.php"))
                return Report(tickets).ToJson();
            if (!path.EndsWith("/printerGameResult.php")) return null;
            Room room = server.RoomByName(q["game"]);
            if (room == null || !room.IsGame) return null;
            tickets = tickets.Where(t => t.Room == room).OrderByDescending(t => t.Id).ToList();
            // The info panels send the time as digits and read {totalCount, data}; the games' own
            // print lookups send a date-time and read a bare array.
            bool panel = (q["time"] ?? "").All(char.IsDigit);
            var list = new JsonData();
            list.SetJsonType(JsonType.Array);
            // A panel's page: 100 tickets from the offset it sends (the first page without one).
            foreach (Ticket t in panel ? tickets.Skip(int.Parse(q["offset"] ?? "0")).Take(100) : tickets) list.Add(TicketJson(t, room.Rules, panel));
            if (!panel) return list.ToJson();
            var page = new JsonData();
            page["totalCount"] = tickets.Count;
            page["data"] = list;
            return page.ToJson();
        }

        JsonData Report(List<Ticket> tickets)
        {
            var sold = tickets.Where(t => !t.Cancelled).ToList();
            int played = sold.Sum(t => t.Played), won = sold.Sum(t => t.Win), claimed = sold.Where(t => t.Claimed).Sum(t => t.Win);
            double commission = Math.Round(played * server.Options.Commission, 2);
            var r = new JsonData();
            r["playedChips"] = played;
            r["winChips"] = won;
            r["claimedChips"] = claimed;
            r["unClaimedChips"] = won - claimed;
            r["stokezPoints"] = Number(commission);
            r["ntp"] = Number(played - won - commission);
            return r;
        }

        /// <summary>A number as the back end writes it: a whole one without a fraction.</summary>
        static JsonData Number(double value)
        {
            return value == Math.Floor(value) ? new JsonData((int)value) : new JsonData(value);
        }

        JsonData TicketJson(Ticket t, GameRules rules, bool panel)
        {
            double commission = Math.Round(t.Played * server.Options.Commission, 2);
            var j = new JsonData();
            j["ticketId"] = t.Id;
            j["playedChips"] = t.Played;
            j["winChips"] = t.Win;
            j["claimed"] = t.Claimed;
            j["cancelled"] = t.Cancelled;
            j["gameId"] = t.GameId;
            j["luckyNo"] = t.Lucky;
            j["bonusSpinVal"] = t.Bonus;
            j["bonusSpin"] = t.Bonus > 1;
            j["spinTime"] = t.DrawTime;
            j["ticketTime"] = t.Time.ToString("yyyy-MM-dd HH:mm:ss");
            j[panel ? "stokezPoints" : rules.CommissionKey] = Number(commission);
            j["startChips"] = t.Owner.Balance;
            j["endChips"] = t.Owner.Balance;
            var bets = new JsonData();
            bets.SetJsonType(JsonType.Array);
            var groupBets = new JsonData();
            groupBets.SetJsonType(JsonType.Array);
            foreach (var s in t.Seats)
            {
                var b = new JsonData();
                b["seatNo"] = s.seat;
                b["chips"] = s.chips;
                b["prize"] = t.SeatWin(s.seat, s.chips);
                if (s.group == "")
                {
                    bets.Add(b);
                }
                else
                {
                    b["group"] = s.group;
                    groupBets.Add(b);
                }
            }
            j["bets"] = bets;
            j["groupBets"] = groupBets;
            return j;
        }
    }
}
