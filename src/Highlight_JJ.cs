/*
 * Toggles a highlight frame: ShowResult shows it whatever its arguments are, and ResetResult hides
 * it.
 */
using UnityEngine;

public class Highlight_JJ : MonoBehaviour {

    public GameObject highlightFrame;

    public void ResetResult()
    {
        highlightFrame.SetActive(false);
    }


    internal void ShowResult(int wheelIndex, string winNum)
    {
        highlightFrame.SetActive(true); 
    }

}
