namespace GameUtil
{
    /// <summary>
    /// One cell of a payslip: a seat, the chip it is shown for and what that chip wins.
    /// </summary>
    public class PayslipSlot
    {
        public string seat;
        public int chip;
        public int winPrize;

        public PayslipSlot(string seat, int chip, int winPrize)
        {
            this.seat = seat;
            this.chip = chip;
            this.winPrize = winPrize;
        }
    }
}
