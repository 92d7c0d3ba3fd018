/// <summary>
/// One row of the JJ sale report, laid out as the TC game's.
/// </summary>
public class ReportItem_JJ : ReportItem_TC
{
}
