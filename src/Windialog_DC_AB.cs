using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the round's win and its Andar, Bahar and Double parts for a few seconds.
/// </summary>
public class Windialog_DC_AB : MonoBehaviour
{
    public Text totalWinTxt;
    public Text andarWinTxt;
    public Text baharWinTxt;
    public Text doubleWinTxt;
    public float showTime = 4f;

    public void SetWinData(int totalWin, GameUtil.TotalWinAmount winAmount)
    {
        totalWinTxt.text = totalWin.ToString();
        andarWinTxt.text = winAmount.andarWin.ToString();
        baharWinTxt.text = winAmount.baharWin.ToString();
        doubleWinTxt.text = winAmount.doubleWin.ToString();
        gameObject.SetActive(true);
        CancelInvoke();
        Invoke("DisablePanel", showTime);
    }

    public void DisablePanel()
    {
        gameObject.SetActive(false);
    }
}
