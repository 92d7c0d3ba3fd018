/*
 * A data holder filled once through its constructor, whose parameters follow the field order;
 * every field stays public and writable. The bets come in three lists, BetS, BetD and BetT, plus
 * GroupBs, and the constructor stores the lists it is given, so the caller and the ticket share
 * them. RoundScreen passes these objects to the print job: after a saved bet directly, and after a
 * claim or cancel by matching ticketId, as text, against GameController's loaded gameHistory.
 */
using System.Collections.Generic;

namespace GameUtil
{
    /// <summary>
    /// One ticket as the server keeps it: stake, win, round, result and its bets by kind.
    /// </summary>
    public class GameHistory
    {
        public int playedChips;
        public int winChips;
        public string gameId;
        public bool claimed;
        public int ticketId;
        public List<Bets> BetS;
        public List<Bets> BetD;
        public List<Bets> BetT;
        public string luckyNo;
        public int bonusSpinVal;
        public string DrawTime;
        public string ticketTime;
        public bool cancelled;
        public double comm;
        public List<GroupBets> GroupBs;

        public GameHistory(int playedChips, int winChips, string gameId, bool claimed, int ticketId, List<Bets> betS, List<Bets> betD, List<Bets> betT, string luckyNo, int bonusSpinVal, string drawTime, string ticketTime, bool cancelled, double comm, List<GroupBets> groupBs)
        {
            this.playedChips = playedChips;
            this.winChips = winChips;
            this.gameId = gameId;
            this.claimed = claimed;
            this.ticketId = ticketId;
            BetS = betS;
            BetD = betD;
            BetT = betT;
            this.luckyNo = luckyNo;
            this.bonusSpinVal = bonusSpinVal;
            DrawTime = drawTime;
            this.ticketTime = ticketTime;
            this.cancelled = cancelled;
            this.comm = comm;
            GroupBs = groupBs;
        }
    }
}
