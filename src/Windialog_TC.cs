/*
 * Fills in the total and its single, double and triple parts, shows the panel and hides it again
 * showTime seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the round's win and its parts by board for a few seconds.
/// </summary>
public class Windialog_TC : MonoBehaviour
{
    public Text totalWinTxt;
    public Text singleWinTxt;
    public Text doubleWinTxt;
    public Text tripleWinTxt;
    public float showTime = 4f;

    public void SetWinData(int totalWin, GameUtil.TotalWinAmount winAmount)
    {
        totalWinTxt.text = totalWin.ToString();
        singleWinTxt.text = winAmount.singleWin.ToString();
        doubleWinTxt.text = winAmount.doubleWin.ToString();
        tripleWinTxt.text = winAmount.tripleWin.ToString();
        gameObject.SetActive(true);
        // Dropping any pending hide lets a win shown again before the last timer fires stay up for
        // its full showTime; Invoke finds DisablePanel by its name.
        CancelInvoke();
        Invoke("DisablePanel", showTime);
    }

    public void DisablePanel()
    {
        gameObject.SetActive(false);
    }
}
