using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SC1
{
    /// <summary>
    /// The wheel of the sixteen cards (rank digit, suit digit). A spin runs for spinTime, stops on
    /// the drawn card and hands the result back to the game, which shows it on the highlight.
    /// </summary>
    public class WheelController_SC : MonoBehaviour
    {
        public Highlight_SC highlight;
        public Text wheelTxt;
        public Text bonusTxt;
        public float spinTime = 3f;

        private GameSC gameS { get { return GetComponentInParent<GameSC>(); } }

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
                SetWinPos(Random.Range(0, 4) + "" + Random.Range(0, 4));
                yield return null;
            }
            SetWinPos(winNum);
            gameS.PlayMusic(GameUtil.Music.WHEEL_STOP);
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
}
