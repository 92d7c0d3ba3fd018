// Stand-in game server: a game room running rounds, and the rules of each game (its lucky code, which seats
// a code wins, the prize of each section). All state is guarded by Server.Lock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class GameRules
    {
        public string Room;
        public Func<Random, string> Draw;
        /// <summary>Every seat the lucky code wins.</summary>
        public Func<string, string[]> WinningSeats;
        /// <summary>The prize section of a seat, as init's prize_chips names it.</summary>
        public Func<string, int> Section = seat => seat.Length;
        public Dictionary<int, int> Prizes;
        public int SingleLimit = 10000, DoubleLimit = 5000, TripleLimit = 1000;
        /// <summary>The key of each section's win in lucky.</summary>
        public Func<string, string> WinKey = seat => seat.Length == 1 ? "single_bet_won" : seat.Length == 2 ? "double_bet_won" : "triple_bet_won";
        /// <summary>The commission key that the game's own ticket reader takes.</summary>
        public string CommissionKey = "stokezPoints";

        public bool ValidSeat(string seat)
        {
            return AllSeats.Contains(seat);
        }

        public HashSet<string> AllSeats;

        static string Card(Random r, int ranks, int suits) { return r.Next(ranks) + "" + r.Next(suits); }

        static HashSet<string> Cards(int ranks, int suits)
        {
            return new HashSet<string>(Enumerable.Range(0, ranks).SelectMany(r => Enumerable.Range(0, suits).Select(s => r + "" + s)));
        }

        static HashSet<string> Digits(int length)
        {
            return new HashSet<string>(Enumerable.Range(0, (int)Math.Pow(10, length)).Select(i => i.ToString("D" + length)));
        }

        public static readonly Dictionary<string, GameRules> All = new[]
        {
            new GameRules { Room = "TC1", Draw = r => r.Next(1000).ToString("D3"),
                WinningSeats = c => new[] { c, c.Substring(1), c.Substring(2) },
                Prizes = new Dictionary<int, int> { { 1, 9 }, { 2, 90 }, { 3, 900 } },
                AllSeats = new HashSet<string>(Digits(1).Concat(Digits(2)).Concat(Digits(3))) },
            new GameRules { Room = "STW1", Draw = r => r.Next(10).ToString(), WinningSeats = c => new[] { c },
                Prizes = new Dictionary<int, int> { { 1, 9 } }, AllSeats = Digits(1), CommissionKey = "galrilixPoints" },
            new GameRules { Room = "JJ1", Draw = r => Card(r, 3, 4), WinningSeats = c => new[] { c },
                Prizes = new Dictionary<int, int> { { 2, 11 } }, AllSeats = Cards(3, 4) },
            new GameRules { Room = "AB1", Draw = r => r.Next(100).ToString("D2"),
                WinningSeats = c => new[] { "A" + c[1], "B" + c[0], c },
                Section = seat => char.IsDigit(seat[0]) ? 2 : 1,
                WinKey = seat => seat[0] == 'A' ? "andhar_bet_won" : seat[0] == 'B' ? "bahar_bet_won" : "double_bet_won",
                Prizes = new Dictionary<int, int> { { 1, 9 }, { 2, 90 } },
                AllSeats = new HashSet<string>(Digits(2).Concat(Digits(1).Select(d => "A" + d)).Concat(Digits(1).Select(d => "B" + d))),
                CommissionKey = "galrilixPoints" },
            new GameRules { Room = "SC1", Draw = r => Card(r, 4, 4), WinningSeats = c => new[] { c },
                Prizes = new Dictionary<int, int> { { 2, 15 } }, AllSeats = Cards(4, 4) },
            // Suit digit, then the rank 0-12 (A..K) in one or two digits.
            new GameRules { Room = "FC1", Draw = r => r.Next(4) + "" + r.Next(13), WinningSeats = c => new[] { c },
                Prizes = new Dictionary<int, int> { { 2, 50 }, { 3, 50 } },
                AllSeats = new HashSet<string>(Enumerable.Range(0, 4).SelectMany(s => Enumerable.Range(0, 13).Select(n => s + "" + n))) },
            // Rank digit 0-4 (A, K, Q, J, 10), then the suit digit.
            new GameRules { Room = "SYVOLOR", Draw = r => Card(r, 5, 4), WinningSeats = c => new[] { c },
                Prizes = new Dictionary<int, int> { { 2, 19 } }, AllSeats = Cards(5, 4) },
        }.ToDictionary(g => g.Room);

        public int Limit(string seat)
        {
            switch (Section(seat)) { case 1: return SingleLimit; case 2: return DoubleLimit; default: return TripleLimit; }
        }
    }

    public class Result
    {
        public string Lucky;
        public int Bonus;
        public DateTime Time;
    }

    public class Room
    {
        public int Id;
        public string Name;
        public GameRules Rules;
        public readonly List<Session> Users = new List<Session>();

        public int GameId;
        public int SpinNo;
        public int PowerSpin = 1;
        public DateTime End;
        public DateTime ResultAt;
        public bool Betting;
        public bool Drawn;
        public string ForcedLucky;
        public readonly List<Result> History = new List<Result>();

        public bool IsGame { get { return Rules != null; } }

        /// <summary>Seconds left for bets in the running round; 0 while its result shows.</summary>
        public int SecondsLeft { get { return Drawn ? 0 : Math.Max(0, (int)Math.Ceiling((End - DateTime.Now).TotalSeconds)); } }

        public string NextSpin { get { return End.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture); } }

        public int Prize(string seat)
        {
            int prize;
            return Rules.Prizes.TryGetValue(Rules.Section(seat), out prize) ? prize : 0;
        }
    }
}
