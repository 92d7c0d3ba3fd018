/*
 * Shows a winning number on up to three highlight rings, each a Transform whose first child
 * carries a Text. ResetResult hides all three rings, clears their texts and hides the frame.
 * ShowResult turns this object on and fills one ring chosen by wheelIndex: 0 outer, 1 mid, 2
 * inner. Only index 2 also shows the frame, and any other index just activates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Highlight_TC : MonoBehaviour {

    public Transform outerHightlight;
    public Transform midHightlight;
    public Transform innerHightlight;
    [Space]
    public GameObject highlightFrame;

    public void ResetResult()
    {
        outerHightlight.gameObject.SetActive(false);
        midHightlight.gameObject.SetActive(false);
        innerHightlight.gameObject.SetActive(false);
        outerHightlight.GetChild(0).GetComponent<Text>().text = string.Empty;
        midHightlight.GetChild(0).GetComponent<Text>().text = string.Empty;
        innerHightlight.GetChild(0).GetComponent<Text>().text = string.Empty;
        highlightFrame.SetActive(false);
    }

    internal void ShowResult(int wheelIndex, string winNum)
    {
        this.gameObject.SetActive(true);
        switch (wheelIndex)
        {
            case 0:
                outerHightlight.gameObject.SetActive(true);
                outerHightlight.GetChild(0).GetComponent<Text>().text = winNum;
                break;
            case 1:
                midHightlight.gameObject.SetActive(true);
                midHightlight.GetChild(0).GetComponent<Text>().text = winNum;
                break;
            case 2:
                innerHightlight.gameObject.SetActive(true);
                innerHightlight.GetChild(0).GetComponent<Text>().text = winNum;

                highlightFrame.SetActive(true);
                break;
        }
    }
}
