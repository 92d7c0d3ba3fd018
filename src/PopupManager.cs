using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an alert that stays until closed, or a message that closes by itself after two seconds.
/// </summary>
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
                // DisablePopups also closes any open alert, so a message shown over an alert takes
                // both down after two seconds.
                Invoke("DisablePopups", 2);
                break;
        }
    }
    internal void DisablePopups()
    {
        alertPopup.SetActive(false);
        messagePopup.SetActive(false);
    }
}
