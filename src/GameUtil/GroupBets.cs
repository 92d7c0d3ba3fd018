namespace GameUtil
{
    /// <summary>
    /// A seat of a ticket together with the group it was placed through.
    /// </summary>
    public class GroupBets
    {
        public string group;
        public string seatNo;
        public int chips;
        public double prize;

        public GroupBets(string group, string seatNo, int chips, double prize)
        {
            this.group = group;
            this.seatNo = seatNo;
            this.chips = chips;
            this.prize = prize;
        }
    }
}
