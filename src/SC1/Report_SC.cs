namespace SC1
{
    /// <summary>
    /// One row of the SC sale report, laid out as the TC game's.
    /// </summary>
    public class Report_SC : ReportItem_TC
    {
    }
}
