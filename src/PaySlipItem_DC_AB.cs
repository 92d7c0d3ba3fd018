/// <summary>
/// One cell of the DC_AB payslip, laid out as the TC game's.
/// </summary>
public class PaySlipItem_DC_AB : PaySlipItem_TC
{
}
