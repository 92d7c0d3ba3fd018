using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Aptitude;
using Sfs2X.Entities.Data;

/// <summary>
/// This class is used to let the user change their existing password.
/// 
/// In this UI, the user is made to enter their current password, and a new password, twice.
/// 
/// Once the UI has been activated, the user can change their password with the help of buttons provided for control.
/// </summary>

public class PasswordDialog : MonoBehaviour
{
    public InputField curPassword;
    public InputField newPassword;
    public InputField confirmPassword;

    [Space]
    public Button changeButton;
    public Button cancelButton;

    private EventSystem system;

    /// <summary>
    /// Here we have added onClick listeners to the buttons that would be used to either change the password or cancel the operation.
    /// </summary>
    // Use this for initialization
    void Start()
    {
        // Start runs only once, so these listeners are not stacked when the dialog is enabled
        // again.
        changeButton.onClick.AddListener(OnChange);
        cancelButton.onClick.AddListener(OnCancel);
        system = EventSystem.current;
        system.SetSelectedGameObject(changeButton.gameObject, new BaseEventData(system));
    }

    /// <summary>
    /// this is where we send the new and confirmed password entered by the user along with the current password to the server.
    /// 
    /// It is to be noted here that the new and confirmed password have to match with each other, and the password should not 
    /// be empty.
    /// 
    /// Once the information has been verified locally and is properly formatted, it is then parsed as a SFSObject and sent 
    /// to the server.
    /// </summary>
    public void OnChange()
    {
        // The fields are cleared on each enable, so these hold only what was typed during this
        // opening.
        string newPw = newPassword.text;
        string curPw = curPassword.text;
        string confPw = confirmPassword.text;

        //cannot have empty fields in any of the three InputFields.
        if (newPw == string.Empty || newPw.Trim().Length == 0 ||
            curPw == string.Empty || curPw.Trim().Length == 0 || 
            confPw == string.Empty || confPw.Trim().Length == 0)
        {
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.PASSWORD_CHANGED_EMPTY);
            return;
        }

        //the new and confirmed password may not be the same.
        if (!(newPw.Equals(confPw)))
        {
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.PASSWORD_CHANGED_CONF_INVALID);
            return;
        }

        //Sending the data to the server.
        SFSObject reqData = new SFSObject();
        // The dialog stays open after sending; closing it and reporting the result depend on the
        // server's reply.
        reqData.PutText("new_password", newPw);
        reqData.PutText("cur_password", curPw);
        reqData.PutUtfString("cmd", "password_change");

        SFSConnect.Instance.SendExtensionRequest("password_change", reqData);
    }
    /// <summary>
    /// Used to cancel the password change operation.
    /// 
	/// Since the UI is active when the onCancel function is called, the UI should be deactivated and the gameobject for this UI
    /// should also be deactivated enough.
	/// </summary>
	public void OnCancel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 2 functions have been implemented when the UI is enabled. 
    /// 
    /// 1. With every new OnEnable of the dialogue, the InputFields have been reset to their initial setting.
    /// The current InputField has also been highlighted as the user probably wants to change it.
    /// 
    /// 2. The current InputField is selected so that the user can see a blinking cursor in the inputfield.
    /// </summary>
    private void OnEnable()
    {
        newPassword.text = string.Empty;
        curPassword.text = string.Empty;
        confirmPassword.text = string.Empty;
        // OnEnable can run before Start, so it must not use the system field, which Start sets.
        curPassword.Select();
        curPassword.ActivateInputField();
    }

	/// <summary>
	/// This function is for creating a cycle between the three inputfields when the user uses the tab key on each of the fields.
	/// </summary>
	void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab with nothing selected does nothing; with a selection, it moves down the
            // navigation chain and wraps to the current-password field at the end.
            if (system.currentSelectedGameObject)
            {
                Selectable next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                if (next == null)
                {
                    next = curPassword.GetComponent<Selectable>();
                }
                if (next != null)
                {
                    InputField inputfield = next.GetComponent<InputField>();
                    // The simulated click puts the caret in the field so typing goes there
                    // straight away.
                    if (inputfield != null)
                        inputfield.OnPointerClick(new PointerEventData(system));
                    system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                }
            }
        }
        // Enter submits from any field, so empty or mismatched input gets the same alerts as
        // pressing the button.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown("enter"))
        {
            OnChange();
        }
    }

}
