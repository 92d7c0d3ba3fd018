namespace FC1
{
    /// <summary>
    /// One row of the FC sale report, laid out as the TC game's.
    /// </summary>
    public class Report_FC : ReportItem_TC
    {
    }
}
