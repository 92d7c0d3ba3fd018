/*
 * A plain row holder: the constructor takes the date as text and six totals as doubles, in the
 * order the fields are declared, and every field stays public and writable.
 */
namespace GameUtil
{
    /// <summary>
    /// One row of the retailer sale report.
    /// </summary>
    public class ReportObject
    {
        public string date;
        public double playChips;
        public double wonChips;
        public double claimedChips;
        public double unClaimedChips;
        public double stockezPoint;
        public double ntpPoint;

        public ReportObject(string date, double playChips, double wonChips, double claimedChips, double unClaimedChips, double stockezPoint, double ntpPoint)
        {
            this.date = date;
            this.playChips = playChips;
            this.wonChips = wonChips;
            this.claimedChips = claimedChips;
            this.unClaimedChips = unClaimedChips;
            this.stockezPoint = stockezPoint;
            this.ntpPoint = ntpPoint;
        }
    }
}
