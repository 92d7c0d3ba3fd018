using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wheel of seats 0-9. A spin runs for spinTime, stops on the drawn seat, shows it on the
/// highlight and hands the result back to the game.
/// </summary>
public class WheelController_STW : MonoBehaviour
{
    public Highlight_STW highlight;
    public Text wheelTxt;
    public Text bonusTxt;
    public float spinTime = 3f;

    private GameSTW gameS { get { return GetComponentInParent<GameSTW>(); } }

    public void Reset()
    {
        StopAllCoroutines();
        SetWinPos("0");
        bonusTxt.gameObject.SetActive(false);
    }

    public void SetWinPos(string luckyNo)
    {
        wheelTxt.text = luckyNo;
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
            SetWinPos(Random.Range(0, 10).ToString());
            yield return null;
        }
        SetWinPos(winNum);
        gameS.PlayMusic(GameUtil.Music.WHEEL_STOP);
        highlight.ShowResult(0, winNum);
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
