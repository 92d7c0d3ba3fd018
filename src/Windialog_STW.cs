using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the round's win for a few seconds.
/// </summary>
public class Windialog_STW : MonoBehaviour
{
    public Text totalWinTxt;
    public float showTime = 4f;

    public void SetWinData(int totalWin, GameUtil.TotalWinAmount winAmount)
    {
        totalWinTxt.text = totalWin.ToString();
        gameObject.SetActive(true);
        CancelInvoke();
        Invoke("DisablePanel", showTime);
    }

    public void DisablePanel()
    {
        gameObject.SetActive(false);
    }
}
