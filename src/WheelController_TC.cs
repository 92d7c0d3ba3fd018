using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three wheels of the draw: outer for the hundreds digit, middle for the tens, inner for the
/// units. A spin runs for spinTime, stops on the drawn number, shows it on the highlight and hands
/// the result back to the game.
/// </summary>
public class WheelController_TC : MonoBehaviour
{
    public Highlight_TC highlight;
    public Text outerWheelTxt;
    public Text midWheelTxt;
    public Text innerWheelTxt;
    public Text bonusTxt;
    public float spinTime = 3f;

    private GameTC gameS { get { return GetComponentInParent<GameTC>(); } }

    public void Reset()
    {
        StopAllCoroutines();
        SetWinPos("000");
        bonusTxt.gameObject.SetActive(false);
    }

    public void SetWinPos(string luckyNo)
    {
        outerWheelTxt.text = luckyNo.Substring(0, 1);
        midWheelTxt.text = luckyNo.Substring(1, 1);
        innerWheelTxt.text = luckyNo.Substring(2, 1);
    }

    public void StartSpin(string winNum, bool bonusSpin, int bonusValue)
    {
        ShowBonus(bonusSpin, bonusValue);
        StartCoroutine(Spin(winNum));
    }

    IEnumerator Spin(string winNum)
    {
        gameS.PlayMusic(GameUtil.Music.WHEEL_SPIN);
        float stopAt = Time.time + spinTime;
        while (Time.time < stopAt)
        {
            SetWinPos(Random.Range(0, 1000).ToString("D3"));
            yield return null;
        }
        SetWinPos(winNum);
        gameS.PlayMusic(GameUtil.Music.WHEEL_STOP);
        highlight.ShowResult(0, winNum.Substring(0, 1));
        highlight.ShowResult(1, winNum.Substring(1, 1));
        highlight.ShowResult(2, winNum.Substring(2, 1));
        gameS.SpinComplete();
    }

    public void ShowBonusOnReset()
    {
        ShowBonus(gameS.bonusSpin, gameS.bonusValue);
    }

    void ShowBonus(bool bonusSpin, int bonusValue)
    {
        bonusTxt.gameObject.SetActive(bonusSpin && bonusValue > 1);
        bonusTxt.text = bonusValue + "X";
    }
}
