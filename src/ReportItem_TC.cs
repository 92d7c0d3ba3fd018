/*
 * Fills the seven Text fields of one row from a ReportObject, turning each number into text with
 * ToString.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtil;

/// <summary>
/// One row of the sale report.
/// </summary>
public class ReportItem_TC : MonoBehaviour
{
    public Text dateTxt;
    public Text playTxt;
    public Text wonTxt;
    public Text claimedTxt;
    public Text unClaimedTxt;
    public Text commissionTxt;
    public Text ntpTxt;

    /// <summary>
    /// Each Text must be assigned; an unset one throws at its line and leaves the fields above it
    /// already updated.
    /// </summary>
    public void UpdateReport(ReportObject report)
    {
        dateTxt.text = report.date;
        playTxt.text = report.playChips.ToString();
        wonTxt.text = report.wonChips.ToString();
        claimedTxt.text = report.claimedChips.ToString();
        unClaimedTxt.text = report.unClaimedChips.ToString();
        commissionTxt.text = report.stockezPoint.ToString();
        ntpTxt.text = report.ntpPoint.ToString();
    }
}
