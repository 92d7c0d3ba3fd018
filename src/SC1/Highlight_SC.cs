using UnityEngine;
using UnityEngine.UI;

namespace SC1
{
    /// <summary>
    /// Marks the drawn card on the wheel once it stops.
    /// </summary>
    public class Highlight_SC : MonoBehaviour
    {
        public GameObject highlightFrame;
        public Text resultTxt;

        public void ResetResult()
        {
            highlightFrame.SetActive(false);
            resultTxt.text = string.Empty;
        }

        internal void ShowResult(int wheelIndex, string winNum)
        {
            resultTxt.text = winNum;
            highlightFrame.SetActive(true);
        }
    }
}
