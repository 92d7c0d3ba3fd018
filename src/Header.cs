/*
 * Drives the header bar, which switches between a lobby look and an in-game look, and passes
 * header actions on to the server and to other panels. Awake wires the key, close-game and print
 * controls once. SwitchState then restyles the tabs, backgrounds, text colours and buttons for the
 * chosen state, reading the game name from UIManager.Instance. Balance, user name and transfer
 * notices are pushed in through the internal Update methods. Auto-claim state lives in
 * GameController.Instance: UpdateAutoClaim copies it onto the toggle, and AutoClaimT writes user
 * changes back and sends them through SFSConnect.
 */
using UnityEngine;
using UnityEngine.UI;
using Aptitude;
using Sfs2X.Entities.Data;

public class Header : MonoBehaviour
{
    /// <summary>
    /// SwitchState takes this nested enum, which is a different type from the Aptitude.LobbyState
    /// that LobbyController passes to UIManager.
    /// </summary>
    public enum LobbyState
    {
        LOBBY,
        IN_GAME
    }

    [Header("Header Tabs")]
    public Button lobbyTab;
    [Space]
    public Button gameTab;
    public Text gameNameTxt;
    public Button closeGameBtn;
    public Sprite enableTabSprite;
    public Sprite disableTabSprite;
    [Space]
    public Button keyBtn;
    public Sprite enableKeySprite;
    public Sprite disableKeySprite;
    [Space]
    [Header("Exit Container")]
    public Image exitContainer;
    public Button exitBtn;
    public Button minBtn;
    [Space]
    public Image userNameBG;
    public Sprite usernameBGLobby;
    public Sprite usernameBGGame;
    public Text usernameTxt;
    [Space]
    public Image balanceBG;
    public Sprite balanceBGLobby;
    public Sprite balanceBGGame;
    public Text balLabelTxt;
    public Text balChipTxt;
    public Text amuseTxt;
    [Header("Transfer Points")]
    public GameObject transferPointsPopup;
    public Text transferTxt;
    [Space]
    public ClaimPopup claimPopup;
    // Use this for initialization
   
    void Awake()
    {
        // The popup stays hidden until UpdateTransferpoints or UpdateAdjustpoints shows it.
        transferPointsPopup.SetActive(false);
        // RemoveAllListeners clears only listeners added from script, so this class attaches a
        // single runtime handler to each control.
        keyBtn.onClick.RemoveAllListeners();
        keyBtn.onClick.AddListener(OnChangePasswordClicked);
        closeGameBtn.onClick.RemoveAllListeners();
        closeGameBtn.onClick.AddListener(CloseGame);

        // Print changes go to PrintToggle, which keeps GameController and PlayerPrefs in step with
        // the toggle.
        claimPopup.printToggle.onValueChanged.RemoveAllListeners();
        claimPopup.printToggle.onValueChanged.AddListener(PrintToggle);
    }
    public void EnableCloseGameBtn(bool enable)
    {
        closeGameBtn.interactable = enable;
    }

    void OnChangePasswordClicked()
    {
        UIManager.Instance.EnablePanel(PanelType.Password, true);
    }

    public void EnableKeyButton(bool enable)
    {
        if (enable)
        {
            keyBtn.interactable = true;
            keyBtn.image.sprite = enableKeySprite;
        }
        else
        {
            keyBtn.interactable = false;
            keyBtn.image.sprite = disableKeySprite;
        }
    }




    /// <summary>
    /// Both branches set the same set of widgets, so switching back and forth leaves no style from
    /// the other state behind.
    /// </summary>
    public void SwitchState(LobbyState lobbyState)
    {
        switch (lobbyState)
        {
            case LobbyState.LOBBY:
                EnableGameTab(false, string.Empty);
                EnableExitContainerBg(true);
                lobbyTab.interactable = false;
                // The lobby tab's first child must hold the label Text. It is white while the
                // lobby is showing and the tab is not clickable, and grey (128) in game when the
                // tab can be clicked to go back.
                lobbyTab.transform.GetChild(0).GetComponent<Text>().color= new Color32(255, 255, 255, 255);
               

                // The claim popup is hidden in the lobby and shown only in game.
                claimPopup.EnablePopup(false);
                amuseTxt.gameObject.SetActive(true);
                EnablePasswordButton(true);
                userNameBG.enabled = true;
                userNameBG.sprite = usernameBGLobby;
                balanceBG.sprite = balanceBGLobby;

                usernameTxt.color = new Color32(255, 255, 255, 255);
                balLabelTxt.color = new Color32(255, 255, 255, 255);
                // The balance text is black on the lobby background and white on the in-game one.
                balChipTxt.color = new Color32(0, 0, 0, 255);
                usernameTxt.alignment = TextAnchor.MiddleLeft;
                amuseTxt.color = new Color32(255, 255, 255, 255);
                balChipTxt.gameObject.GetComponent<Shadow>().effectColor = new Color32(255, 255, 255, 168);

                break;
            case LobbyState.IN_GAME:
                // The game name comes from UIManager.Instance.gameName, so it must be set before
                // switching to IN_GAME.
                EnableGameTab(true, UIManager.Instance.gameName);
                EnableExitContainerBg(false);

                userNameBG.sprite = usernameBGGame;
                balanceBG.sprite = balanceBGGame;

                claimPopup.EnablePopup(true);

                lobbyTab.interactable = true;
                lobbyTab.transform.GetChild(0).GetComponent<Text>().color = new Color32(128, 128, 128, 255);
                gameNameTxt.text = UIManager.Instance.gameName;
                EnablePasswordButton(false);
                amuseTxt.gameObject.SetActive(false);

                userNameBG.enabled = true;
                balanceBG.sprite = balanceBGGame;

                usernameTxt.color = new Color32(255, 255, 255, 255);
                balLabelTxt.color = new Color32(255, 255, 255, 255);
                balChipTxt.color = new Color32(255, 255, 255, 255);
                usernameTxt.alignment = TextAnchor.MiddleLeft;
                amuseTxt.color = new Color32(255, 255, 255, 255);
                balChipTxt.gameObject.GetComponent<Shadow>().effectColor = new Color32(255, 255, 255, 168);
                break;
        }
    }

    /// <summary>
    /// Does the same work as EnableKeyButton, and it is the version SwitchState uses.
    /// </summary>
    public void EnablePasswordButton(bool enable)
    {
        if (enable)
        {
            keyBtn.GetComponent<Image>().sprite = enableKeySprite;
        }
        else
        {
            keyBtn.GetComponent<Image>().sprite = disableKeySprite;
        }
        keyBtn.interactable = enable;
    }

    internal void UpdateBalance(int balance)
    {
        // The "F" format adds two decimals, so 1500 becomes "1500.00", with the current culture's
        // decimal separator.
        balChipTxt.text = balance.ToString("F");
    }
    internal void UpdateUserName(string uName)
    {
        usernameTxt.text = "Welcome, " + uName;
    }
    private void EnableExitContainerBg(bool enable)
    {
        exitContainer.enabled = false;
    }
    /// <summary>
    /// The lobby tab sprite is swapped the opposite way to the game tab's visibility. The game name
    /// is written only when enabling.
    /// </summary>
    public void EnableGameTab(bool enable, string gameName)
    {
        if (enable)
        {
            gameTab.gameObject.SetActive(true);
            lobbyTab.GetComponent<Image>().sprite = disableTabSprite;
            gameNameTxt.text = gameName;
        }
        else
        {
            lobbyTab.GetComponent<Image>().sprite = enableTabSprite;
            gameTab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only sends the request. The header itself changes when SwitchState is later called.
    /// </summary>
    public void CloseGame()
    {
        SFSObject sendData = new SFSObject();
        sendData.PutUtfString("cmd", "close_game");

        SFSConnect.Instance.SendExtensionRequest("close_game", sendData);
    }

    internal void UpdateTransferpoints(int data)
    {
        transferPointsPopup.SetActive(true);
        // For example, data 500 shows "Rs.500 has been transferred to your balance."
        transferTxt.text = "Rs." + data + " has been transferred to your balance.";
        // A newer notice replaces the earlier one's hide, so each stays three seconds.
        CancelInvoke("DisableTransferPopup");
        Invoke("DisableTransferPopup", 3);
    }
    /// <summary>
    /// This uses the same popup and timer as transfers, so a deduction notice replaces a showing
    /// transfer notice and restarts its three seconds.
    /// </summary>
    internal void UpdateAdjustpoints(int data)
    {
        transferPointsPopup.SetActive(true);
        transferTxt.text = "Rs." + data + " has been deducted from your balance.";
        CancelInvoke("DisableTransferPopup");
        Invoke("DisableTransferPopup", 3);
    }
    /// <summary>
    /// Called by name through Invoke, so renaming it breaks both notice timers.
    /// </summary>
    private void DisableTransferPopup()
    {
        transferPointsPopup.SetActive(false);
    }
    /// <summary>
    /// With init true, listeners are removed before isOn is set, so the initial sync from
    /// GameController does not fire AutoClaimT or send a request. The listener is attached only
    /// afterwards.
    /// </summary>
    internal void UpdateAutoClaim(bool init)
    {
        if (init)
        {
            claimPopup.autoClaimToggle.onValueChanged.RemoveAllListeners();
        }
        claimPopup.autoClaimToggle.isOn = GameController.Instance.autoClaim;
        if (init)
        {
            claimPopup.autoClaimToggle.onValueChanged.AddListener(AutoClaimT);

        }
    }





    /// <summary>
    /// The toggle's isOn has already changed when this runs, so autoClaim is stored as the switch's
    /// own state, which SendAutoClaimRequest sends to the server.
    /// </summary>
    public void AutoClaimT(bool enable)
    {
        Debug.Log("autoclim " + enable);
        if (claimPopup.autoClaimToggle.isOn)
        {
               GameController.Instance.autoClaim = true;
        }
        else
        {
              GameController.Instance.autoClaim = false;
        }
        // Locks the toggle so it cannot be changed again until EnableAutoClaim(true) is called.
        EnableAutoClaim(false);
        SendAutoClaimRequest();
    }
    /// <summary>
    /// The enable argument is ignored. The stored printTicket flag is flipped instead, and the
    /// toggle, GameController and PlayerPrefs key (Application.identifier + "P", 1 or 0) are set to
    /// the new value.
    /// </summary>
    public void PrintToggle(bool enable)
    {
        if (GameController.Instance.printTicket)
        {
            claimPopup.printToggle.isOn = false;
            GameController.Instance.printTicket = false;
            PlayerPrefs.SetInt(Application.identifier + "P", 0);
        }
        else
        {
            claimPopup.printToggle.isOn = true;
            GameController.Instance.printTicket = true;
            PlayerPrefs.SetInt(Application.identifier + "P", 1);
        }
    }
    public void SendAutoClaimRequest()
    {

        Debug.Log("SendAutoClaimRequest: ");
        SFSObject sendData = new SFSObject();
        // "auto_claim" matches the visible switch, for example switch on sends true.
        sendData.PutBool("auto_claim", GameController.Instance.autoClaim);
        sendData.PutUtfString("cmd", "auto_claim");
  
        // The extension name "PRINTER_AUTO_CLAIM" differs from the "auto_claim" cmd field; both
        // are sent as shown.
        SFSConnect.Instance.SendExtensionRequest("PRINTER_AUTO_CLAIM", sendData);
        Debug.Log("end: ");
    }

    internal void EnableAutoClaim(bool enable)
    {
        claimPopup.autoClaimToggle.interactable = enable;
    }
}
