/*
 * Shows and clears the winning numbers of two wheels. Each wheel has a highlight transform whose
 * first child holds the number text, and the inner wheel also turns on a shared frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Highlight_DC_AB : MonoBehaviour
{
    public Transform outerHightlight;
    public Transform innerHightlight;
    [Space]
    public GameObject highlightFrame;

    public void ResetResult()
    {
        outerHightlight.gameObject.SetActive(false);
        innerHightlight.gameObject.SetActive(false);
        outerHightlight.GetChild(0).GetComponent<Text>().text = String.Empty;
        innerHightlight.GetChild(0).GetComponent<Text>().text = String.Empty;
        highlightFrame.SetActive(false);
    }

    internal void ShowResult(int wheelIndex, string winNum)
    {
        // Index 0 fills the outer highlight and 1 fills the inner one plus the frame; any other
        // index changes nothing, and ResetResult hides and clears both.
        switch (wheelIndex)
        {
            case 0:
                outerHightlight.gameObject.SetActive(true);
                outerHightlight.GetChild(0).GetComponent<Text>().text = winNum;
                break;
            case 1:
                innerHightlight.gameObject.SetActive(true);
                innerHightlight.GetChild(0).GetComponent<Text>().text = winNum;
                highlightFrame.SetActive(true);
                break;
            default:
                break;
        }

    }
}
