/// <summary>
/// One row of the STW sale report, laid out as the TC game's.
/// </summary>
public class ReportObj_STW : ReportItem_TC
{
}
