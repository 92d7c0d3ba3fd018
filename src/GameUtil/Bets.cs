/*
 * One bet line of a ticket: the seat code, the chips on it and its prize, all set by the
 * constructor.
 */
namespace GameUtil
{
    public class Bets
    {
        public string seatNo;
        public int chips;
        public double prize;

        public Bets(string seatNo, int chips, double prize)
        {
            this.seatNo = seatNo;
            this.chips = chips;
            this.prize = prize;
        }
    }
}
