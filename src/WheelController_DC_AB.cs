using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two wheels of the draw: the outer one stops on the first digit (Bahar), the inner one on
/// the second (Andar). A spin runs for spinTime, shows both digits on the highlight and hands the
/// result back to the game.
/// </summary>
public class WheelController_DC_AB : MonoBehaviour
{
    public Highlight_DC_AB highlight;
    public Text outerWheelTxt;
    public Text innerWheelTxt;
    public Text bonusTxt;
    public GameObject winAnim;
    public float spinTime = 3f;

    private GameDC_AB gameS { get { return GetComponentInParent<GameDC_AB>(); } }

    public void Reset()
    {
        StopAllCoroutines();
        SetWinPos("00");
        ShowWinAnim(false);
        bonusTxt.gameObject.SetActive(false);
    }

    public void SetWinPos(string luckyNo)
    {
        outerWheelTxt.text = luckyNo.Substring(0, 1);
        innerWheelTxt.text = luckyNo.Substring(1, 1);
    }

    public void StartSpin(string winNum, bool bonusSpin, int bonusValue)
    {
        ShowWinAnim(false);
        ShowBonus(bonusSpin, bonusValue);
        StartCoroutine(Spin(winNum));
    }

    IEnumerator Spin(string winNum)
    {
        gameS.PlayMusic(GameUtil.Music.WHEEL_SPIN);
        float stopAt = Time.time + spinTime;
        while (Time.time < stopAt)
        {
            SetWinPos(Random.Range(0, 100).ToString("D2"));
            yield return null;
        }
        SetWinPos(winNum);
        gameS.PlayMusic(GameUtil.Music.WHEEL_STOP);
        highlight.ShowResult(0, winNum.Substring(0, 1));
        highlight.ShowResult(1, winNum.Substring(1, 1));
        gameS.SpinComplete();
    }

    public void ShowWinAnim(bool win)
    {
        winAnim.SetActive(win);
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
