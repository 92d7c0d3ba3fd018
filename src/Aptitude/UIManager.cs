/*
 * Drives the client's screen flow: ChangeState switches between the login, lobby, update, error,
 * reconnect and in-game layouts by toggling panels through EnablePanel and the header. A game
 * launch runs from SwitchGame to the WaitForSceneLoad coroutine, which shows a timed loader ramp
 * and then asks AssetBundleLoader for the bundle. The result comes back through OnDownloadSuccess,
 * subscribed in Awake, which mounts the game object under gameContainer, binds iGame and enters
 * IN_GAME. After that the Update...Response methods pass server results on to iGame, and some also
 * update the header. Login details and the print preference persist in PlayerPrefs under keys
 * built from Application.identifier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.Text;
using GameUtil;
using Aptitude.Common;
namespace Aptitude

{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Cached by the Instance getter and stays null until the first access.
        /// </summary>
        private static UIManager instance;
        /// <summary>
        /// The mounted game's component, held as GameCentre. AssignInterface sets it and
        /// UnloadGameInstance clears it. Forwarders that test it for null do nothing while no game
        /// is bound.
        /// </summary>
        private GameUtil.GameCentre iGame;
        /// <summary>
        /// Written by SwitchGame and read only when the bundle arrives, where it is passed to
        /// InitGame.
        /// </summary>
        string currentGameID = "";
        public GameType gameType;
        public object HeaderState { get; private set; }
        /// <summary>
        /// Root object of the mounted game. OnDownloadSuccess chooses it, SwitchGame and
        /// UnloadGameInstance destroy it, and UnloadGameScene moves it into the game scene before
        /// unloading.
        /// </summary>
        GameObject gameInstance;

        public static UIManager Instance
        {
            get
            {
                // Found by searching the scene; if no UIManager exists, the getter returns null
                // and searches again on every later call.
                if (instance == null)
                {
                    instance = GameObject.FindObjectOfType<UIManager>();
                }

                return instance;
            }
        }

        internal string gameName
        {
            get
            {
                // Falls back to an empty name while no game is bound.
                string _gName = string.Empty;
                if (iGame != null)
                {
                    _gName = iGame.gameNameR;
                }
                return _gName;
            }
        }

        /// <summary>
        /// Reports 0 while no game is bound.
        /// </summary>
        internal int gameTimeR
        {
            get
            {
                int _gtime = 0;
                if (iGame != null)
                {
                    _gtime = iGame.gameTimeR;
                }
                return _gtime;
            }
        }


        /// <summary>
        /// Mirrors the login panel's remember toggle. LoadUserDetails reads it from storage,
        /// RemeberToggle flips it and SaveUserDetails writes it back.
        /// </summary>
        public bool rememberMe;
        public LobbyState lobbyState;
        public InputType inputType;
        public GameObject gameContainer;
        public GameObject frontPanel;
        public LoginController loginPanel;
        public LobbyController lobbyPanel;
        public LoaderPanel loaderPanel;
        public BulletinController bulletinBoard;
        public GameObject passwordChangePanel;
        public GameObject bulletinBoardPanel;
        public Header header;
        public PopupManager popupManager;
        public GameObject retryConnectionPanel;
        public GameObject networkErrorPanel;
        public UpdatePanel updatePanel;
        [Space]
        public PrinterJob printJob;

        #region UI_APPLICATION
        /// <summary>
        /// These Win32 imports resolve only where user32.dll exists, so the minimize button depends
        /// on a Windows player.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern System.IntPtr GetActiveWindow();
        #endregion
        /// <summary>
        /// Records the new state first and then applies that state's layout. EnablePanel treats
        /// Login and Lobby as an exclusive pair, where hiding one shows the other, so within each
        /// case the last call on that pair decides which panel stays visible.
        /// </summary>
        internal void ChangeState(LobbyState state)
        {
            lobbyState = state;
            switch (state)
            {
                case LobbyState.LOGIN:
                    // Refills the login fields and the print setting from PlayerPrefs before the
                    // login panel is shown.
                    LoadUserDetails();
                    EnablePanel(PanelType.Login, true);
                    EnablePanel(PanelType.Loader, false);
                    EnablePanel(PanelType.RetryConnection, false);
                    EnablePanel(PanelType.NetworkError, false);
                    EnableHeader(false);
                    popupManager.DisablePopups();
                    break;
                case LobbyState.LOBBY:
                    EnablePanel(PanelType.Login, false);
                    EnableHeader(true);
                    header.SwitchState(Header.LobbyState.LOBBY);
                    EnablePanel(PanelType.Lobby, true);
                    ShowBulletin(true);
                    break;
                case LobbyState.NETWORK_ERROR:
                    // Lets the lobby banner show again, as OnLoginSuccess also does after a
                    // successful login.
                    lobbyPanel.canShowBanner = true;
                    EnableHeader(false);
                    EnablePanel(PanelType.Login, true);
                    EnablePanel(PanelType.Loader, false);
                    EnablePanel(PanelType.RetryConnection, false);
                    EnablePanel(PanelType.NetworkError, true);
                    ShowPopup(PopupManager.PopupType.ALERT, "Unable to connect...");
                    break;
                case LobbyState.UPDATE_PANEL:
                    EnablePanel(PanelType.Update, true);
                    // Starts the update flow right after its panel is enabled.
                    updatePanel.Upgrade();
                    break;
                case LobbyState.IN_GAME:
                    EnablePanel(PanelType.Loader, false);
                    EnablePanel(PanelType.Login, false);
                    EnablePanel(PanelType.Loader, false);
                    // EnablePanel only ever turns frontPanel on, so leaving it for the game needs
                    // this explicit call.
                    frontPanel.SetActive(false);
                    header.SwitchState(Header.LobbyState.IN_GAME);
                    bulletinBoard.Enable(false);
                    break;
                case LobbyState.STOPPED:
                    lobbyPanel.canShowBanner = true;
                    EnableHeader(false);
                    EnablePanel(PanelType.Login, true);
                    EnablePanel(PanelType.Lobby, false);
                    EnablePanel(PanelType.RetryConnection, true);
                    ShowPopup(PopupManager.PopupType.ALERT, Constants.UNABLE_TO_CONNECT_SERVER);
                    // Also removes any loaded game scene together with the mounted game object
                    // (see UnloadGameScene).
                    UnloadGameScene();
                    break;
                case LobbyState.RECONNECTING:
                    lobbyPanel.canShowBanner = true;
                    EnableHeader(false);
                    EnablePanel(PanelType.Login, true);
                    EnablePanel(PanelType.Lobby, false);
                    // Unlike STOPPED, this state leaves the game scene loaded and shows no popup.
                    frontPanel.SetActive(true);
                    EnablePanel(PanelType.RetryConnection, true);
                    break;

            }
        }

        /// <summary>
        /// Expects the game scene to carry the same name as gameInstance. The object is reparented
        /// under a Canvas root of that scene, so it leaves with the scene when the scene unloads
        /// asynchronously; if several roots carry a Canvas, the last one wins. The method does
        /// nothing when no instance is mounted or the scene is not loaded.
        /// </summary>
        public void UnloadGameScene()
        {
            if (gameInstance != null)
            {
                Scene scene = SceneManager.GetSceneByName(gameInstance.name);
                if (scene.isLoaded)
                {
                    GameObject[] gObjs = scene.GetRootGameObjects();
                    foreach (var item in gObjs)
                    {
                        Canvas c = item.GetComponent<Canvas>();
                        if (c != null)
                        {
                            gameInstance.transform.SetParent(c.transform);
                        }

                    }
                    SceneManager.UnloadSceneAsync(scene);
                }
            }
        }

        /// <summary>
        /// Hides login and lobby, shows the loader and starts the load coroutine; the result
        /// arrives later through OnDownloadSuccess. Trace: Login false activates lobbyPanel, then
        /// Lobby false activates loginPanel again, so loginPanel ends up active under the loader.
        /// </summary>
        public void SwitchGame(GameType gameType, string gameID)
        {
            EnablePanel(PanelType.Login, false);
            EnablePanel(PanelType.Lobby, false);
            EnablePanel(PanelType.Loader, true);

            currentGameID = gameID;

            if (gameInstance != null)
            {
                // Only the object is destroyed here; iGame is not cleared and is rebound by
                // AssignInterface once the new bundle is mounted.
                Destroy(gameInstance);
            }

            // fash the game scene from asset bundle system
            loaderPanel.SetProgress(UnityEngine.Random.Range(0.17f, 0.3f));
            // The coroutine runs on this MonoBehaviour, so disabling or destroying it stops the
            // load before DownloadAsset is reached.
            StartCoroutine(WaitForSceneLoad(gameType));
        }

        /// <summary>
        /// Maps the game type to its bundle and scene names, then shows a progress ramp that does
        /// not track the download. After 0.25 s progress is random in 0.3–0.55, then in 0.55–0.8
        /// and then in 0.8–1 at 0.5 s steps. The bundle request therefore starts about 1.75 s after
        /// SwitchGame.
        /// </summary>
        IEnumerator WaitForSceneLoad(GameType gameType)
        {
            string sceneName = string.Empty;
            string assetBundleName = string.Empty;
            switch (gameType)
            {
                case GameType.TC1:
                    assetBundleName = "tc1";
                    sceneName = "GameTC";
                    break;
                case GameType.STW1:
                    assetBundleName = "stw1";
                    sceneName = "GameSTW";
                    break;
                case GameType.JJ1:
                    assetBundleName = "jj1";
                    sceneName = "GameJJ";
                    break;
                case GameType.DC_AB1:
                    assetBundleName = "dc_ab1";
                    sceneName = "GameDC_AB";
                    break;
                case GameType.FC1:
                    assetBundleName = "fc1";
                    sceneName = "GameFC";
                    break;
                case GameType.SC1:
                    assetBundleName = "sc1";
                    sceneName = "GameSC";
                    break;
                case GameType.SYVOLOR:
                    assetBundleName = "syvolor";
                    sceneName = "Game20C";
                    break;
            }
            // Must be set before the download finishes, because OnDownloadSuccess calls
            // AssignInterface, which switches on this field.
            this.gameType = gameType;
            yield return new WaitForSeconds(0.25f);
            loaderPanel.SetProgress(UnityEngine.Random.Range(0.3f, 0.55f));
            yield return new WaitForSeconds(0.5f);
            loaderPanel.SetProgress(UnityEngine.Random.Range(0.55f, 0.8f));
            yield return new WaitForSeconds(0.5f);
            loaderPanel.SetProgress(UnityEngine.Random.Range(0.8f, 1f));
            yield return new WaitForSeconds(0.5f);
            // Waits for the loader's coroutine; the mounted object is delivered separately through
            // the onDownloadSuccess event, not returned here.
            yield return StartCoroutine(AssetBundleLoader.Instance.DownloadAsset(assetBundleName, sceneName, false));
        }

        /// <summary>
        /// Destroys the mounted game and drops the iGame binding, so the null-checked forwarders
        /// become no-ops; the game scene itself stays loaded.
        /// </summary>
        internal void UnloadGameInstance()
        {
            if (gameInstance != null)
            {
                Destroy(gameInstance);
            }

            if (iGame != null)
            {
                iGame = null;
            }
        }

        /// <summary>
        /// If a scene named Game90 is loaded, the first child of a Canvas root replaces gameObj,
        /// and the last such Canvas wins; otherwise gameObj is used as given. The object is placed
        /// under gameContainer, stretched and bound. It is then made the first sibling, so sibling
        /// panels added after it draw over it.
        /// </summary>
        public void OnDownloadSuccess(GameObject gameObj)
        {
            Debug.Log("OnDownloadSuccess: " + gameObj);
            Scene scene = SceneManager.GetSceneByName("Game90");
            if (scene.isLoaded)
            {
                GameObject[] gObjs = scene.GetRootGameObjects();

                foreach (var item in gObjs)
                {
                    Canvas c = item.GetComponent<Canvas>();
                    if (c != null)
                    {
                        if (item.transform.childCount > 0)
                        {
                            Debug.Log("obj: " + item.transform.GetChild(0).gameObject.name);
                            gameObj = item.transform.GetChild(0).gameObject;
                        }
                    }
                }
            }

            gameInstance = gameObj;
            gameInstance.transform.SetParent(gameContainer.transform);
            // Zero offsets make the RectTransform fill its parent's anchor rectangle. Scale is
            // reset because SetParent keeps world scale by default.
            gameInstance.transform.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            gameInstance.transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
            gameInstance.transform.GetComponent<RectTransform>().transform.position = new Vector3(0, 0, 0);
            gameInstance.GetComponent<RectTransform>().transform.localScale = new Vector3(1, 1, 1);
            gameInstance.transform.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            gameInstance.transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

            // AssignInterface must run before InitGame, which needs iGame. Both depend on gameType
            // from WaitForSceneLoad and currentGameID from SwitchGame.
            AssignInterface();
            InitGame(currentGameID);

            gameInstance.SetActive(true);
            gameInstance.transform.SetAsFirstSibling();
            EnablePanel(PanelType.Loader, false);
            frontPanel.SetActive(false);
            ChangeState(LobbyState.IN_GAME);
            // The GameController listener and spawn request start only after iGame is bound and
            // initialised.
            GameController.Instance.AddListener();
            GameController.Instance.SendSpawnRequest();
        }

        /// <summary>
        /// Picks the component class that matches gameType. GetComponent returns null if the
        /// mounted object lacks that class, and an unlisted type leaves the previous iGame in
        /// place.
        /// </summary>
        private void AssignInterface()
        {
            switch (gameType)
            {
                case GameType.TC1:
                    {
                        iGame = this.gameInstance.GetComponent<GameTC>();
                        break;
                    }
                case GameType.STW1:
                    {
                        iGame = this.gameInstance.GetComponent<GameSTW>();
                        break;
                    }
                case GameType.JJ1:
                    {
                        iGame = this.gameInstance.GetComponent<GameJJ>();
                        break;
                    }
                case GameType.DC_AB1:
                    {
                        iGame = this.gameInstance.GetComponent<GameDC_AB>();
                        break;
                    }

                case GameType.FC1:
                    {
                        iGame = this.gameInstance.GetComponent<FC1.GameFC>();
                        break;
                    }
                case GameType.SC1:
                    {
                        iGame = this.gameInstance.GetComponent<SC1.GameSC>();
                        break;
                    }
                case GameType.SYVOLOR:
                    {
                        iGame = this.gameInstance.GetComponent<SYVOLOR.Game20C>();
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing when AssignInterface found no matching component.
        /// </summary>
        private void InitGame(string cGameID)
        {
            if (iGame != null)
            { iGame.InitGame(cGameID); }
        }

        internal void UpdateBalance(int balance)
        {
            header.UpdateBalance(balance);
        }

        internal void UpdateUserName(string userName)
        {
            header.UpdateUserName(userName);
        }

        private void ShowBulletin(bool enable)
        {
            bulletinBoard.Enable(enable);
        }

        internal void EnableLoginUI(bool enable)
        {
            loginPanel.EnableInputFields(enable);
        }

        /// <summary>
        /// Subscribes to download results before entering LOGIN, whose LoadUserDetails fills the
        /// login fields and the print setting at start-up.
        /// </summary>
        private void Awake()
        {
            // set callbacks
            AssetBundleLoader.Instance.onDownloadSuccess += OnDownloadSuccess;

            ChangeState(LobbyState.LOGIN);
        }

        public void OnMinimizeButtonClick()
        {
            // Passes the active window's handle and show command 2 to the Win32 ShowWindow call.
            ShowWindow(GetActiveWindow(), 2);
        }

        /////////////// HEADER /////////////
        public void EnableHeader(bool enable)
        {
            header.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Login and Lobby form an exclusive pair. Enabling either one disables the other and turns
        /// frontPanel on. Disabling one enables the other and leaves frontPanel as it was; for
        /// example, EnablePanel(Login, false) activates lobbyPanel. All other types toggle only
        /// their own panel.
        /// </summary>
        public void EnablePanel(PanelType panelType, bool enable)
        {
            switch (panelType)
            {
                case PanelType.Lobby:
                    lobbyPanel.gameObject.SetActive(enable);
                    loginPanel.gameObject.SetActive(!enable);
                    if (enable)
                    {
                        frontPanel.SetActive(true);
                    }
                    break;
                case PanelType.Login:
                    lobbyPanel.gameObject.SetActive(!enable);
                    loginPanel.gameObject.SetActive(enable);
                    if (enable)
                    {
                        frontPanel.SetActive(true);
                    }
                    break;
                case PanelType.Loader:
                    loaderPanel.gameObject.SetActive(enable);
                    break;
                case PanelType.RetryConnection:
                    retryConnectionPanel.SetActive(enable);
                    break;
                case PanelType.NetworkError:
                    networkErrorPanel.SetActive(enable);
                    break;
                case PanelType.Update:
                    updatePanel.EnablePanel(enable);
                    break;
                case PanelType.Bulletin:
                    bulletinBoard.Enable(enable);
                    break;
                case PanelType.Password:
                    passwordChangePanel.SetActive(enable);
                    break;
            }
        }

        /// <summary>
        /// Like the other null-checked forwarders, this drops the call when no game is bound.
        /// </summary>
        internal void UpdateGameTimer(int seconds, bool hideTimer)
        {
            if (iGame != null)
            {
                iGame.UpdateGameTimer(seconds, hideTimer);
            }
        }

        internal void ClearGame()
        {
            if (iGame != null)
            {
                iGame.ClearGame();
            }
        }

        public void StopGame()
        {
            if (iGame != null)
            {
                iGame.StopGame();
            }
        }

        internal void ShowPopup(PopupManager.PopupType pType, string msg)
        {
            popupManager.ShowPopup(pType, msg);
        }

        /// <summary>
        /// When the login panel is active, the whole application shuts down: logout, listener
        /// removal, game clearing and connection shutdown all run before Application.Quit. From any
        /// other screen only the logout request is sent.
        /// </summary>
        public void CloseGame()
        {
            popupManager.DisablePopups();

            if (loginPanel.gameObject.activeSelf)
            {
                SFSConnect.Instance.SendLogoutRequest();
                GameController.Instance.RemoveListener();
                ClearGame();
                SFSConnect.Instance.OnApplicationQuit();
                Application.Quit();
            }
            else
            {
                SFSConnect.Instance.SendLogoutRequest();
            }
        }

        public void ClaimTicket(string data)
        {
            iGame.SendClaimRequest(data);
        }

        internal void UpdateAdjustPointsResponse(int aPoint)
        {
            header.UpdateAdjustpoints(aPoint);
            iGame.UpdateAdjustPointResponse(aPoint);
        }

        internal void UpdateTransferPointsResponse(int tPoint)
        {
            header.UpdateTransferpoints(tPoint);
            iGame.UpdateTransferPointResponse(tPoint);
        }

        /// <summary>
        /// Fills the header from the init data and then passes the game fields to iGame. A balance
        /// of 0 or less disables the password button, and nothing here turns it back on. A gameTime
        /// below 5 disables the close button: 4 disables it, 5 enables it.
        /// </summary>
        internal void UpdateInitResponse(string uName, int balance, int inplay, string roomID, int gameTime, string rules, int singleBetLimit, int doubleBetLimit, int tripleBetLimit, bool powerSpinMode, int powerSpinValue, List<SpinHistory> spinHistory, bool gameStarted, string spinID, string nextSpin)
        {
            UpdateBalance(balance);
            UpdateUserName(uName.ToUpper());
            if (balance <= 0)
            {
                header.EnablePasswordButton(false);
            }
            if (gameTime < 5)
            {
                header.EnableCloseGameBtn(false);
            }
            else
            {
                header.EnableCloseGameBtn(true);
            }

            // Auto-claim is switched on at every init.
            header.UpdateAutoClaim(true);
            iGame.UpdateInitResponse(balance, inplay, roomID, gameTime, rules, singleBetLimit, doubleBetLimit, tripleBetLimit, powerSpinMode, powerSpinValue, spinHistory, gameStarted, spinID, nextSpin);
        }

        internal void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, TotalWinAmount TWA, List<SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV)
        {
            iGame.UpdateLuckyResponse(luckyNumber, hasWin, winAmount, TWA, spinHistory, bal, gID, powerSpinM, powerSpinV);
        }

        public void UpdateCheckNetworkResponse(string cmd, Sfs2X.Entities.Data.SFSObject obj)
        {
            iGame.UpdateCheckNetworkResponse(cmd, obj);
        }

        public void UpdateBettingResponse(Sfs2X.Entities.Data.ISFSObject dt, int bal, int betInplay)
        {
            iGame.UpdateBettingResponse(dt, bal, betInplay);
        }

        internal void UpdateDoubleResponse(int bal, int betInplay, Sfs2X.Entities.Data.ISFSArray seatsChipsDoubeArr)
        {
            iGame.UpdateDoubleResponse(bal, betInplay, seatsChipsDoubeArr);
        }

        public void UpdateClearResponse(int bal, int betInplay)
        {
            iGame.UpdateClearResponse(bal, betInplay);
        }

        public void UpdateStopResponse(string cmd, Sfs2X.Entities.Data.SFSObject obj)
        {
            iGame.UpdateStopResponse(cmd, obj);
        }

        public void UpdateBonusResponse(bool powerMode, int powerValue)
        {
            iGame.UpdateBonusResponse(powerMode, powerValue);
        }

        public void UpdateResetResponse(string roomID, int gameTime, bool powerMode, int powerValue, string spinID, string nextSpin)
        {
            // Re-enables the close button that UpdateInitResponse may have disabled for a short
            // game time.
            header.EnableCloseGameBtn(true);
            iGame.UpdateResetResponse(roomID, gameTime, powerMode, powerValue, spinID, nextSpin);
        }

        public void UpdateHistoryResponse(string cmd, Sfs2X.Entities.Data.SFSObject obj)
        {

        }

        public void UpdateBetSavedResponse(GameHistory tickData, int pBalance, string tickID, string nextSpin)
        {
            if (iGame != null)
            {
                iGame.UpdateBetSavedResponse(tickData, pBalance, tickID, nextSpin);
            }
        }

        public void UpdateClaimTicketResponse(string ticketID, int pBal)
        {
            if (iGame != null)
            {
                iGame.UpdateClaimTicketResponse(ticketID, pBal);
            }
        }

        public void UpdateAutoClaimResponse(bool aClaim)
        {
            // The header's auto-claim control is enabled whatever aClaim holds; only the game
            // receives the value.
            header.EnableAutoClaim(true);
            if (iGame != null)
            {
                iGame.UpdateAutoClaimResponse(aClaim);
            }
        }

        internal void UpdateClrMbResponse(Sfs2X.Entities.Data.ISFSArray undobets, int bal, int betInplay)
        {

        }

        public void UpdateClaimTodayTicketResponse(int pBal)
        {
            if (iGame != null)
            {
                iGame.UpdateClaimTodayTicketResponse(pBal);
            }
        }

        public void UpdateNotClaimedResponse(string cmd, Sfs2X.Entities.Data.SFSObject obj)
        {
            if (iGame != null)
            {
                iGame.UpdateNotClaimedResponse(cmd, obj);
            }
        }

        public void UpdateDeleteResponse(string tickID, int pBal)
        {
            if (iGame != null)
            {
                iGame.UpdateDeleteResponse(tickID, pBal);
            }
        }

        public void UpdateRebetResponse(Sfs2X.Entities.Data.ISFSArray seatsChipsArr, int bal, int betInplay)
        {
        }

        public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay)
        {

        }

        public void UpdateBetArrResponse(Sfs2X.Entities.Data.ISFSArray bets, int betInplay, int bal)
        {

        }

        public void UpdateRandomBetResponse(Sfs2X.Entities.Data.ISFSArray betsArray, int bal, int betInplay)
        {

        }

        public void UpdatePaySlipResponse(string cmd, Sfs2X.Entities.Data.SFSObject obj)
        {

        }

        public void UpdateBetResponse(int bal, int betInplay)
        {
            if (iGame != null)
            {
                iGame.UpdateBetResponse(bal, betInplay);
            }
        }

        public void UpdateBetNotSavedResponse()
        {
            if (iGame != null)
            {
                iGame.UpdateBetNotSavedResponse();
            }
        }

        public void UpdateStopBettingResponse()
        {
            if (iGame != null)
            {
                iGame.UpdateStopBettingResponse();
            }
        }

        /// <summary>
        /// Writes the login fields and rememberMe as JSON under Application.identifier, but only
        /// when a non-empty value is already stored. Otherwise it stores empty defaults, and the
        /// entered data is not kept. LoadUserDetails writes those defaults at start-up, so when
        /// OnLoginSuccess later calls this, the first branch is normally taken.
        /// </summary>
        public void SaveUserDetails()
        {
            string userData = PlayerPrefs.GetString(Application.identifier);
            if (userData != string.Empty)
            {
                LitJson.JsonData loadData = LitJson.JsonMapper.ToObject(userData);

                //OverWrite the New Data
                string _userName = loginPanel.userNameField.text;
                bool _rememberMe = rememberMe;
                // The password is kept only for remember-me, which refills it at the next start.
                string _passWord = _rememberMe ? loginPanel.passwordField.text : string.Empty;

                var saveObj = new UserLoginDetails(_userName, _passWord, _rememberMe);
                string saveData = LitJson.JsonMapper.ToJson(saveObj);

                Debug.Log("Saving Data : " + _userName);

                PlayerPrefs.SetString(Application.identifier, saveData);
            }
            else
            {
                UserLoginDetails _savedData = new UserLoginDetails(string.Empty, string.Empty, false);
                string saveData = LitJson.JsonMapper.ToJson(_savedData);
                PlayerPrefs.SetString(Application.identifier, saveData);
            }
        }

        /// <summary>
        /// Handles three start-up cases. A missing key and an empty stored string both get empty
        /// defaults written. Otherwise the saved JSON is parsed, and the fields are refilled only
        /// when rememberMe is true and cleared when it is false. The print preference is read only
        /// when the main key already existed.
        /// </summary>
        public void LoadUserDetails()
        {
            Debug.Log("loading user data");
            if (PlayerPrefs.HasKey(Application.identifier))
            {
                string loadData = PlayerPrefs.GetString(Application.identifier);
                if (loadData != string.Empty)
                {
                    LitJson.JsonData savedData = LitJson.JsonMapper.ToObject(loadData);

                    string _userName = (string)savedData["userName"];
                    string _passWord = (string)savedData["passWord"];
                    // The stored JSON must carry userName, passWord and rememberMe keys. The
                    // rememberMe value also sets the field that SaveUserDetails writes back.
                    rememberMe = (bool)savedData["rememberMe"];

                    //reassign to login inputfields
                    if (rememberMe)
                    {
                        loginPanel.userNameField.text = _userName;
                        loginPanel.passwordField.text = _passWord;
                        loginPanel.rememberToggle.isOn = true;
                    }
                    else
                    {
                        loginPanel.userNameField.text = string.Empty;
                        loginPanel.passwordField.text = string.Empty;
                        loginPanel.rememberToggle.isOn = false;
                    }
                }
                else
                {
                    UserLoginDetails _savedData = new UserLoginDetails(string.Empty, string.Empty, false);
                    string saveData = LitJson.JsonMapper.ToJson(_savedData);
                    PlayerPrefs.SetString(Application.identifier, saveData);
                }

                // The print preference lives under the identifier plus P: 0 turns ticket printing
                // off and any other value turns it on. If the key is absent, it is created as 1
                // and printing is enabled without touching the toggle.
                if (PlayerPrefs.HasKey(Application.identifier + "P"))
                {
                    if (PlayerPrefs.GetInt(Application.identifier + "P") == 0)
                    {
                        header.claimPopup.printToggle.isOn = false;
                        GameController.Instance.printTicket = false;
                    }
                    else
                    {
                        header.claimPopup.printToggle.isOn = true;
                        GameController.Instance.printTicket = true;
                    }
                }
                else
                {
                    PlayerPrefs.SetInt(Application.identifier + "P", 1);
                    GameController.Instance.printTicket = true;
                }
            }
            else
            {
                var _savedData = new UserLoginDetails(string.Empty, string.Empty, false);
                string saveData = LitJson.JsonMapper.ToJson(_savedData);
                PlayerPrefs.SetString(Application.identifier, saveData);
            }
            Debug.Log("loading user data endded");
        }
    }
}
