using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wheel of the twelve cards (rank digit J/Q/K, suit digit H/S/D/C). A spin runs for spinTime,
/// stops on the drawn card, shows the highlight and hands the result back to the game.
/// </summary>
public class WheelController_JJ : MonoBehaviour
{
    public Highlight_JJ highlight;
    public Text wheelTxt;
    public Text bonusTxt;
    public float spinTime = 3f;

    private GameJJ gameS { get { return GetComponentInParent<GameJJ>(); } }

    public void Reset()
    {
        StopAllCoroutines();
        SetWinPos("00");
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
            SetWinPos(Random.Range(0, 3) + "" + Random.Range(0, 4));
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
