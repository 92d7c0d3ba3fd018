/// <summary>
/// One row of the DC_AB sale report, laid out as the TC game's.
/// </summary>
public class ReportItem_DC_AB : ReportItem_TC
{
}
