/*
 * Runs the login form: wires the remember toggle and the sign-up and login buttons, and sends
 * credentials through SFSConnect. It reacts to that connection's login success and error events,
 * which it subscribes to in Start and releases in OnDestroy. Update adds Tab navigation between
 * fields and Enter-to-login while connected. The input fields start disabled, and
 * UIManager.EnableLoginUI is what turns them on.
 */
using System;
using System.Net.Security;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    public SignupController signupPanel;
    public InputField userNameField, passwordField;
    public Text errorTxt;
    public Toggle rememberToggle;
    public Button loginBtn, signUpBtn;
    public GameObject redLoader;
    EventSystem system;
    void Start()
    {
        Aptitude.SFSConnect.Instance.onLoginError += OnLoginError;
        Aptitude.SFSConnect.Instance.onLoginSuccess += OnLoginSuccess;
        EnableRedLoader(false);
        EnableSignupPanel(false);
        EnableInputFields(false);

        // The listener ignores the new value and flips rememberMe and the toggle together, so the
        // two must already agree before a click; LoadUserDetails sets them as a pair.
        rememberToggle.onValueChanged.AddListener((value) =>
        {
            RemeberToggle();
        });

        // Clears script-added listeners before adding the sign-up handler; persistent listeners
        // set in the editor are not removed by RemoveAllListeners.
        signUpBtn.onClick.RemoveAllListeners();
        signUpBtn.onClick.AddListener(() =>
        {
            EnableSignUpPanel(true);
        });

        loginBtn.onClick.AddListener(OnLoginBtnClicked);
        system = EventSystem.current;
        // Gives the user name field first focus, so Tab navigation in Update has a starting point.
        system.SetSelectedGameObject(userNameField.gameObject, new BaseEventData(system));
    }

    void OnDestroy()
    {
        Aptitude.SFSConnect.Instance.onLoginError -= OnLoginError;
        Aptitude.SFSConnect.Instance.onLoginSuccess -= OnLoginSuccess;
    }

    public void RemeberToggle()
    {
        if (Aptitude.UIManager.Instance.rememberMe)
        {
            rememberToggle.isOn = false;
            Aptitude.UIManager.Instance.rememberMe = false;
        }
        else
        {
            rememberToggle.isOn = true;
            Aptitude.UIManager.Instance.rememberMe = true;
        }
    }

    /// <summary>
    /// Clears the old error and shows the spinner; OnLoginSuccess or OnLoginError hides it again.
    /// </summary>
    public void OnLoginBtnClicked()
    {
        errorTxt.text = string.Empty;
        EnableRedLoader(true);
        Aptitude.SFSConnect.Instance.SendLoginRequest(userNameField.text, passwordField.text);
    }

    public void EnableSignUpPanel(bool enable)
    {
        signupPanel.EnablePanel(enable);
    }

    public void EnableInputFields(bool enable)
    {
        userNameField.interactable = enable;
        passwordField.interactable = enable;
        loginBtn.interactable = enable;
        rememberToggle.interactable = enable;
        if (enable) { OnEnableUserField(); }
    }

    private void OnEnableUserField()
    {
        userNameField.Select();
        userNameField.ActivateInputField();
    }

    public void EnableSignupPanel(bool enable)
    {
        this.signupPanel.gameObject.SetActive(enable);
    }

    private void EnableRedLoader(bool enable)
    {
        redLoader.SetActive(enable);
    }

    private void Update()
    {
        // Tab moves focus to the selectable below the current one, and when there is none, focus
        // wraps back to the user name field. Nothing happens while nothing is selected.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (system.currentSelectedGameObject)
            {
                Selectable next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();

                if (next != null)
                {
                    InputField inputfield = next.GetComponent<InputField>();
                    if (inputfield != null)  //if it's an input field, also set the text caret
                        inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

                    system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                }
                else
                {
                    UnityEngine.Debug.Log("next nagivation element not found");
                    OnEnableUserField();
                }
            }

        }

        // Enter submits only while connected; the check does not consider whether the fields are
        // interactable.
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown("enter"))
        {
            if (Aptitude.SFSConnect.IsConnected)
            {
                OnLoginBtnClicked();
            }
        }
    }

    /// <summary>
    /// Saves before clearing, because SaveUserDetails reads the current field text; the fields are
    /// emptied afterwards when remember-me is off.
    /// </summary>
    private void OnLoginSuccess()
    {
        Aptitude.UIManager.Instance.SaveUserDetails();

        if (!Aptitude.UIManager.Instance.rememberMe)
        {
            userNameField.text = string.Empty;
            passwordField.text = string.Empty;
        }

        Aptitude.UIManager.Instance.lobbyPanel.canShowBanner = true;
        EnableRedLoader(false);
    }

    private void OnLoginError(string msg, string errorCode)
    {
        errorTxt.text = msg;
        EnableRedLoader(false);

        // Convert.ToInt32 throws on a non-numeric code and returns 0 for null. Code 204 opens the
        // update panel, 207 also shows the message in a popup, and 206 or any other code only
        // shows the error text.
        switch (Convert.ToInt32(errorCode))
        {
            case 204:
                Aptitude.UIManager.Instance.ChangeState(Aptitude.LobbyState.UPDATE_PANEL);
                break;
            case 206:
                break;
            case 207:
                Aptitude.UIManager.Instance.ShowPopup(PopupManager.PopupType.MESSAGE, msg);
                break;
        }
    }
}
