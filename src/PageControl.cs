using UnityEngine;
using UnityEngine.UI;

/*
 * PageControl for navigation between the Levels
 * It wires the increase and decrease buttons' OnClicked() events
 * And it also holds the Page number text and the blocker
 * 
 */

public class PageControl : MonoBehaviour
{
    public Button increaseBtn;
    public Button decreaseBtn;
    public Text pageNumberTxt;
    public GameObject blocker;

    //Enable or Desable the Blocker
    internal void EnableBlocker(bool enable)
    {
        // Throws if blocker is not assigned in the inspector.
        blocker.SetActive(enable);
    }

    /* Remove the previously added onClick listeners */
    internal void RemoveListeners()
    {
        // Clears only listeners added in code; ones set up in the inspector stay.
        increaseBtn.onClick.RemoveAllListeners();
        decreaseBtn.onClick.RemoveAllListeners();
    }

    /* Add onClick listeners for increaseBtn and decreaseBtn */
    internal void AddListeners(UnityEngine.Events.UnityAction action, bool increase)
    {
        // Each call adds one more listener, so calling again without RemoveListeners makes one
        // click run the action several times.
        if (increase)
            increaseBtn.onClick.AddListener(action);
        else
            decreaseBtn.onClick.AddListener(action);

    }
}
