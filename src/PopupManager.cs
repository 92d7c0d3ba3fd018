/*
 * Shows one of two popups chosen by PopupType. An alert stays up until DisablePopups or other code
 * hides it, while a message hides itself through a named, timed Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    public enum PopupType
    {
        ALERT,
        MESSAGE
    }

    [Header("Alert Popup")]
    public GameObject alertPopup;
    public Text alertTxt;
    public Button alertOk;
    [Space]
    [Header("Message Popup")]
    public GameObject messagePopup;
    public Text messageTxt;

    public void ShowPopup(PopupType popupType, string message)
    {
        switch (popupType)
        {
            case PopupType.ALERT:
                alertPopup.SetActive(true);
                alertTxt.text = message;
                break;
            case PopupType.MESSAGE:
                messagePopup.SetActive(true);
                messageTxt.text = message;
                // Each message closes two seconds after it appeared; an open alert stays.
                CancelInvoke("DisableMessage");
                Invoke("DisableMessage", 2);
                break;
        }
    }
    /// <summary>
    /// Called by name through Invoke, so renaming it stops messages from closing.
    /// </summary>
    void DisableMessage()
    {
        messagePopup.SetActive(false);
    }
    /// <summary>
    /// Hides both popups at once, whichever is currently showing.
    /// </summary>
    internal void DisablePopups()
    {
        alertPopup.SetActive(false);
        messagePopup.SetActive(false);
    }
}
