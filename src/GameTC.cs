/*
 * Runs the client side of a round-based number betting board in Unity. It builds 10 single, 100
 * double and 1000 triple seat buttons and records chips per seat in seatBetDict, debiting balance
 * and crediting inPlay locally. When Bet is pressed it sends the whole board to a SmartFoxServer
 * extension. ChangeState drives the round through INITIATED, COUNTDOWN, STOP_BETTING, SPINNING and
 * SHOWING_RESULT, while the StartCountdown coroutine lowers gameTime once a second. Server replies
 * enter through the Update...Response methods: init and reset start a round, a lucky-number reply
 * waits for the timer to reach zero before the wheel spins, and ticket replies adjust the balance
 * and may print tickets fetched over HTTP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Aptitude;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using LitJson;
using System.Globalization;

[RequireComponent(typeof(AudioManager_TC))]
public class GameTC : MonoBehaviour, GameUtil.GameCentre {
    /// <summary>
    /// Current round state. ChangeState and StopGame are its only writers. The countdown loop,
    /// PlayMusic and every Send...Request method read it, and chip placement is accepted only while
    /// it is COUNTDOWN.
    /// </summary>
    private GameUtil.GameState gameState;
    /// <summary>
    /// Looked up with GetComponent on each access rather than cached. The RequireComponent
    /// attribute on the class makes Unity add an AudioManager_TC next to this component, so the
    /// lookup has something to find.
    /// </summary>
    internal AudioManager_TC audioManager { get { return GetComponent<AudioManager_TC>(); } }

    [Header("Wheel Components")]
    public WheelController_TC wheelController;

    [Header("Button Components")]
    public GameObject singleBetPrefab;
    public GameObject doubleBetPrefab;
    public GameObject tripleBetPrefab;
    [Space]
    public Transform singleBtnContainer;
    public Transform doubleBtnContainer;
    public TabsManager_TC tripleTabManager;
    [Space]
    public Sprite redImg;
    public Sprite redSelectedImg;
    [Space]
    public Sprite greenImg;
    public Sprite greenSelectedImg;
    [Space]
    public Sprite winNumImg;
    [Space]
    [Header("Buttons")]
    public Button clearBtn;
    public Button repeatBtn;
    public Button doubleBtn;
    public Button infoBtn;
    public Button betBtn;
    [Space]
    public Sprite btnEnableSprite;
    [Space]
    public Button[] leftRandomButton;
    public Button[] rightRandomButton;
    [Space]
    [Header("Bet Chips")]
    public BetChipController_TC betChipsController;
    [Space]
    [Header("Timer Components")]
    [Range(0, 180)] public float gameTime;
    /// <summary>
    /// Cast to int, which truncates toward zero: 7.9 becomes 7.
    /// </summary>
    public int gameTimeR { get { return (int)gameTime; } }
    public int gameTimeLimit;
    /// <summary>
    /// gameID is set by InitGame and used in the ticket REST query and to pick rows in
    /// PrintTickets. spinID is replaced on each init and reset response.
    /// </summary>
    public string gameName, gameID, spinID;
    public string drawTime;
    public string gameNameR { get { return gameName; } }
    /// <summary>
    /// LoadData compares history ticket ids against this field when it prints a BETSAVED ticket.
    /// </summary>
    public string ticketID;
    [Space]
    public Color normalTimeColor;
    public Color lastChanceTimeColor;
    public Color noBetTimeColor;
    public Text timerTxt;
    [Space]
    public Text inplayTxt;
    public Text winTxt;
    public Text balanceTxt;
    public Text drawTimeTxt;
    public Text roomIDTxt;
    [Space]
    [Header("StatusMsg")]
    public Text statusMsgTxt;
    public Animator statusBlinker;
    [Space]
    public ScoreCard_TC scoreCard;
    [Space]
    public GameObject buttonBlocker;

    [Space]
    [Header("Info Components")]
    public Transform infoLayer;
    public Windialog_TC winDialog;
    public InfoPanel_TC infoPanel;

    /// <summary>
    /// These seven info objects are created by InitSlotInfo under infoLayer rather than under this
    /// GameObject, which is why OnDestroy destroys them explicitly.
    /// </summary>
    public GameObject betSlotInfoUI { get; private set; }
    /// <summary>
    /// Static, so each InitSlotInfo call replaces the single shared object that every GameTC
    /// instance sees.
    /// </summary>
    public static GameObject totalPlayInfoUI { get; private set; }
    public GameObject betSlotInfoRUI { get; private set; }
    public static GameObject totalPlayInfoRUI { get; set; }
    public GameObject winSingleBetSlotInfoUI { get; private set; }
    public GameObject winDoubleBetSlotInfoUI { get; private set; }
    public GameObject winTripleBetSlotInfoRUI { get; private set; }

    /// <summary>
    /// Reads and writes go straight to GameController.Instance.playerBalance. Chip placement on
    /// this board debits it at once, before any server reply, and refunds credit it back.
    /// </summary>
    public int balance {
        get { return GameController.Instance.playerBalance; }
        set { GameController.Instance.playerBalance = value; }
    }

    [Space]
    public GameObject betSlotInfoPrefab;
    public GameObject totalPlayInfoPrefab;
    public GameObject betSlotInfoRPrefab;
    public GameObject totalPlayInfoRPrefab;
    [Space]
    public GameObject insuffBalanceBox;
    public GameObject insuffBalanceBoxR;
    [HideInInspector]
    public GameObject section1WinPS;
    [HideInInspector]
    public GameObject section2WinPS;
    [HideInInspector]
    public GameObject section3WinPS;
    [Space]
    public GameObject winParticlePrefab;

    [Space]
    private readonly object lock_ = new object();

    /// <summary>
    /// Chips this client has on the board this round, by its own count. It rises with each local
    /// placement, falls on undo and refund, and is set to 0 when bets are submitted or saved.
    /// Responses that carry a server balance subtract it before storing that balance.
    /// </summary>
    int inPlay;
    public bool playerBonus;
    /// <summary>
    /// Passed with bonusValue to the wheel's StartSpin. The init response forces bonusValue to 1
    /// when bonus mode is off; the lucky and bonus responses store the server value as sent.
    /// </summary>
    public bool bonusSpin;
    public int bonusValue;
    /// <summary>
    /// Keyed 0, 1, 2 … in the order of the server's history list. The init response also places the
    /// wheel on the lucky number of entry 0.
    /// </summary>
    Dictionary<int, GameUtil.SpinHistory> spinHistoryDict = new Dictionary<int, GameUtil.SpinHistory>();

    [Space]
    internal static List<Button_TC> betButtons = new List<Button_TC>();
    /// <summary>
    /// Maps a seat string to the chips on it this round: "7" is a single, "07" a double and "407" a
    /// triple. The key's length selects both the section and which per-seat limit applies.
    /// </summary>
    public Dictionary<string, int> seatBetDict = new Dictionary<string, int>();
    /// <summary>
    /// Snapshot of seatBetDict taken when bets are sent or a new round is reset. Repeat
    /// (SendRebetRequest) puts these bets back on the board.
    /// </summary>
    public Dictionary<string, int> previousBetDict = new Dictionary<string, int>();

    /// <summary>
    /// Win data is stored by StartLuckyDraw and WaitForGameOver before the spin and read by the
    /// SHOWING_RESULT case after it.
    /// </summary>
    GameUtil.TotalWinAmount winTotal;
    int totalWinAmount;
    string winNumer;

    /// <summary>
    /// Per-seat chip maximums for the single, double and triple sections, set by the init response.
    /// A seat's total above its limit throws MaxLimitReachedException or is skipped.
    /// </summary>
    int singleBetLimit, doubleBetLimit, tripleBetLimit;

    /// <summary>
    /// Handle to the pending result wait, so a second lucky-number response can stop the first one
    /// before it starts the wheel.
    /// </summary>
    IEnumerator waitForGame;

    IEnumerator countdownTimerCo;
    /// <summary>
    /// Ticket ids for an all-claim print job, in print order. PrintAllTickets passes each id's
    /// position as the print index.
    /// </summary>
    public List<int> allClaimTickets = new List<int>();

    /// <summary>
    /// section2Slots holds "00" to "99", filled by InitSec2BetSlots, and random bets on the double
    /// section draw from a copy of it.
    /// </summary>
    [HideInInspector]
    List<string> section2Slots = new List<string>();
    /// <summary>
    /// section3Slots holds "000" to "999" in order, so a tab's block starts at tab × 100: tab 4
    /// covers indices 400 to 499, which are seats "400" to "499".
    /// </summary>
    [HideInInspector]
    List<string> section3Slots = new List<string>();

    #region StateMachine functions
    /// <summary>
    /// Sets gameState before running the entry actions, so helpers called from a case already see
    /// the new state. A state with no case here, such as STOP_COUNTDOWN, only records the state;
    /// the StartCountdown loop then ends at its next check.
    /// </summary>
    void ChangeState(GameUtil.GameState gameS) {
        gameState = gameS;

        switch (gameS) {
            case GameUtil.GameState.INITIATED:
                // Each INITIATED call instantiates three new particle objects and keeps them
                // hidden until a win is shown.
                section1WinPS = Instantiate(winParticlePrefab);
                section2WinPS = Instantiate(winParticlePrefab);
                section3WinPS = Instantiate(winParticlePrefab);

                section1WinPS.SetActive(false);
                section2WinPS.SetActive(false);
                section3WinPS.SetActive(false);

                // Emptied before InitButtonPanels rebuilds the seat buttons.
                betButtons.Clear();

                // Audio is unmuted for StopWheelSpin here and muted again at the end of this case.
                // Separately, PlayMusic stays silent while the state is INITIATED.
                audioManager.Mute(false);
                audioManager.StopWheelSpin();

                infoPanel.EnablePanel(false);

                // A second init (after a reconnect) replaces the listeners instead of adding more.
                clearBtn.onClick.RemoveAllListeners();
                doubleBtn.onClick.RemoveAllListeners();
                repeatBtn.onClick.RemoveAllListeners();
                infoBtn.onClick.RemoveAllListeners();
                betBtn.onClick.RemoveAllListeners();
                clearBtn.onClick.AddListener(() => { OnClearBtnClick(); PlayMusic(GameUtil.Music.UNDO); });
                doubleBtn.onClick.AddListener(() => { OnDoubleBtnClick(); PlayMusic(GameUtil.Music.BUTTON); });
                repeatBtn.onClick.AddListener(() => { OnRepeatBtnClick(); PlayMusic(GameUtil.Music.BUTTON); });
                infoBtn.onClick.AddListener(() => { OnInfoBtnClick(); PlayMusic(GameUtil.Music.BUTTON); });
                // The Bet button plays its sound before acting, unlike the other four.
                // OnBetBtnClick sends the board and then clears it without a refund.
                betBtn.onClick.AddListener(() => { PlayMusic(GameUtil.Music.BUTTON); OnBetBtnClick(); });

                // All five action buttons start non-interactable. COUNTDOWN re-enables only Info;
                // Clear, Double and Repeat are turned on by later code paths.
                EnableGameButtons(GameUtil.ButtonType.BET, false);
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);

                // Double and Repeat share one slot: true shows Double and hides Repeat.
                SwitchDoubleBtn(true);

                // Rebuilds every seat button from the prefabs, destroying the previous ones first.
                wheelController.Reset();
                InitButtonPanels();

                // The blocker stays up until the COUNTDOWN state lowers it.
                EnableBlocker(true);
                scoreCard.Reset();
                betChipsController.ResetChips();
                betChipsController.SelectChip(0);
                // Creates a fresh set of info objects under infoLayer on each init.
                InitSlotInfo();
                UpdateInPlayChips(0);
                UpdateWinChips(0);
                EnableWinLabel(false);

                winDialog.DisablePanel();

                UpdateBalance(balance);
                UpdateStatusMsg(string.Empty);

                audioManager.Mute(true);
                break;
            case GameUtil.GameState.COUNTDOWN:
                // SendClearRequest runs after gameState is already COUNTDOWN, so its state guard
                // passes. It refunds inPlay into balance and empties seatBetDict, giving each
                // round an empty board.
                PlayMusic(GameUtil.Music.PLACE_BETS);

                SendClearRequest(false);
                infoPanel.EnablePanel(false);
                // ResetBetButtons clears the seat buttons and also re-enables Info, the same as
                // the next line does.
                ResetBetButtons();
                EnableBlocker(false);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);

                UpdateStatusMsg(Constants_TC.PLACE_YOUR_CHIPS);
                break;

            case GameUtil.GameState.STOP_BETTING:
                PlayMusic(GameUtil.Music.NO_MORE_BET);

                // The blocker and the disabled input fields stop input on the board. Separately,
                // the Send...Request methods ignore calls outside COUNTDOWN.
                EnableBlocker(true);
                infoPanel.EnablePanel(false);
                DisableInputFields();

                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                EnableGameButtons(GameUtil.ButtonType.BET, false);

                UpdateStatusMsg(Constants_TC.NO_MORE_PLAY);
                break;

            case GameUtil.GameState.SPINNING:
                wheelController.highlight.ResetResult();
                break;

            case GameUtil.GameState.SHOWING_RESULT:
                EnableWinLabel(true);
                scoreCard.ShowSpinHistory(spinHistoryDict);
                // winNumer must have at least three characters. For "472" the triple seat is
                // "472", the double is "72" (two characters from index 1) and the single is "2"
                // (one character from index 2).
                string tripleWinSeat = winNumer, doubleWinSeat = winNumer.Substring(1, 2), singleWinSeat = winNumer.Substring(2, 1);

                // Transform.Find works here because InitSingleButtons and InitDoubleButtons name
                // every button after its seat.
                GameObject doubleWinGameObj = doubleBtnContainer.transform.Find(doubleWinSeat).gameObject;
                GameObject singleWinGameObj = singleBtnContainer.transform.Find(singleWinSeat).gameObject;
                // Info panels for single and double wins sit 20 units right and 40 up from the
                // seat. The triple case below uses -20, placing its panel to the left.
                Vector3 infoPos = new Vector3(20, 40, 0);
                if (winTotal.singleWin > 0) {
                    string seat = singleWinGameObj.GetComponent<Button_TC>().seat;
                    // The amount shown is whatever seatBetDict holds for the seat at this moment,
                    // or 0 when the seat has no entry.
                    int inPlayBet = seatBetDict.ContainsKey(seat) ? seatBetDict[seat] : 0;

                    singleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                    // The info panel appears only when betPriceMap has an entry for the seat's
                    // length (1, 2 or 3). The seat sprite and the particles are set either way.
                    if (GameController.Instance.betPriceMap.ContainsKey(seat.Length)) {
                        winSingleBetSlotInfoUI.SetActive(true);
                        winSingleBetSlotInfoUI.transform.position = singleWinGameObj.transform.position + infoPos;

                        winSingleBetSlotInfoUI.transform.Find("NumberTxt").GetComponent<Text>().text = seat;
                        winSingleBetSlotInfoUI.transform.Find("PlayForTxt").GetComponent<Text>().text = inPlayBet.ToString();
                        winSingleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.singleWin.ToString();
                    }
                    PlayWinPS(singleWinGameObj.transform, 1);
                }
                else {
                    singleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                }
                if (winTotal.doubleWin > 0) {
                    string seat = doubleWinGameObj.GetComponent<Button_TC>().seat;
                    int inPlayBet = seatBetDict.ContainsKey(seat) ? seatBetDict[seat] : 0;
                    doubleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                    if (GameController.Instance.betPriceMap.ContainsKey(seat.Length)) {
                        winDoubleBetSlotInfoUI.SetActive(true);
                        winDoubleBetSlotInfoUI.transform.position = doubleWinGameObj.transform.position + infoPos;

                        winDoubleBetSlotInfoUI.transform.Find("NumberTxt").GetComponent<Text>().text = seat;
                        winDoubleBetSlotInfoUI.transform.Find("PlayForTxt").GetComponent<Text>().text = inPlayBet.ToString();
                        winDoubleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.doubleWin.ToString();
                    }
                    PlayWinPS(doubleWinGameObj.transform, 2);
                }
                else {
                    doubleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                }
                // The first digit picks the tab: "472" opens tab 4. TabClicked switches to it
                // before the seat is looked up inside that tab by its full name.
                int tripleBetTab = Convert.ToInt32(tripleWinSeat.Substring(0, 1));
                tripleTabManager.TabClicked(tripleBetTab);
                GameObject tab = tripleTabManager.GetTabById(tripleBetTab);
                GameObject tripleWinGameObj = tab.transform.Find(tripleWinSeat).gameObject;
                GameController gameController = GameController.Instance;
                if (winTotal.tripleWin > 0) {
                    infoPos = new Vector3(-20, 40, 0);
                    string seat = tripleWinGameObj.GetComponent<Button_TC>().seat;
                    tripleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                    if (gameController.betPriceMap.ContainsKey(seat.Length)) {
                        winTripleBetSlotInfoRUI.SetActive(true);
                        winTripleBetSlotInfoRUI.transform.position = tripleWinGameObj.transform.position + infoPos;

                        winTripleBetSlotInfoRUI.transform.Find("NumberTxt").GetComponent<Text>().text = seat;
                        winTripleBetSlotInfoRUI.transform.Find("PlayForTxt").GetComponent<Text>().text = "0";
                        winTripleBetSlotInfoRUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.tripleWin.ToString();
                    }
                    PlayWinPS(tripleWinGameObj.transform, 3);

                }
                else {
                    tripleWinGameObj.GetComponent<Image>().sprite = winNumImg;
                }

                // The win message, win sound and win dialog are used only when totalWinAmount is
                // above zero. Otherwise only the seat sprites and any nonzero section info panels
                // change.
                if (totalWinAmount > 0) {
                    UpdateStatusMsg(Constants_TC.YOU_WIN);
                    PlayMusic(GameUtil.Music.WIN);
                    winDialog.SetWinData(totalWinAmount, winTotal);
                }

                // The close-game button and Info become usable once the result is on screen.
                UIManager.Instance.header.EnableCloseGameBtn(true);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                break;
        }
    }

    /// <summary>
    /// Runs DisableInputField on every button currently in the shared betButtons list.
    /// </summary>
    internal void DisableInputFields() {
        foreach (var button in betButtons) {
            button.DisableInputField();
        }
    }
    #endregion

    void EnableBlocker(bool enable) {
        buttonBlocker.SetActive(enable);
    }

    #region Init functions
    /// <summary>
    /// Entry point for a game session. It records the id and runs the INITIATED setup, while server
    /// data arrives later through UpdateInitResponse, which moves the board to COUNTDOWN or
    /// STOP_BETTING.
    /// </summary>
    public void InitGame(string gID) {
        gameID = gID;
        ChangeState(GameUtil.GameState.INITIATED);
    }

    /// <summary>
    /// The left random buttons bet on section 2 (doubles) and the right ones on section 3
    /// (triples); these numbers are the section values GenRandomBet expects.
    /// </summary>
    void InitButtonPanels() {
        InitSingleButtons();
        InitDoubleButtons();
        InitTripleButtons();
        InitRandomBetUI(leftRandomButton, 2);
        InitRandomBetUI(rightRandomButton, 3);
        InitSec2BetSlots();
        InitSec3BetSlots();
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so childCount and GetChild indices
    /// stay stable while this loop runs over the old buttons.
    /// </summary>
    void InitSingleButtons() {
        for (int i = 0; i < singleBtnContainer.childCount; i++) {
            Destroy(singleBtnContainer.GetChild(i).gameObject);
        }
        for (int i = 0; i < 10; i++) {
            GameObject temp = Instantiate(singleBetPrefab, singleBtnContainer);
            // Even digits get the red sprite and redBtn flag, odd ones green: "0" is red and "1"
            // is green.
            if (i % 2 == 0) {
                temp.GetComponent<Image>().sprite = redImg;
                temp.GetComponent<Button_TC>().redBtn = true;
            }
            else {
                temp.GetComponent<Image>().sprite = greenImg;
            }
            temp.name = i.ToString();
            temp.GetComponent<Button_TC>().seat = i.ToString();
            temp.GetComponent<Button_TC>().Reset();
            temp.GetComponent<Button_TC>().InitButton();
        }
    }
    void InitDoubleButtons() {
        for (int i = 0; i < doubleBtnContainer.childCount; i++) {
            Destroy(doubleBtnContainer.GetChild(i).gameObject);
        }
        // currentRow flips every 10 seats, which gives a checkerboard. At i = 0 it becomes "red",
        // so the else branch colours "00" green and "01" red. At i = 10 it flips back, so "10" is
        // red and "11" is green.
        string currentRow = string.Empty;
        for (int i = 0; i < 100; i++) {
            GameObject temp = Instantiate(doubleBetPrefab, doubleBtnContainer);
            if (i % 10 == 0) {
                currentRow = currentRow == string.Empty ? "red" : string.Empty;
            }

            if (currentRow == string.Empty) {
                if (i % 2 == 0) {
                    temp.GetComponent<Button_TC>().redBtn = true;
                    temp.GetComponent<Image>().sprite = redImg;
                }
                else {
                    temp.GetComponent<Button_TC>().redBtn = false;
                    temp.GetComponent<Image>().sprite = greenImg;
                }
            }
            else {
                if (i % 2 == 0) {
                    temp.GetComponent<Button_TC>().redBtn = false;
                    temp.GetComponent<Image>().sprite = greenImg;
                }
                else {
                    temp.GetComponent<Button_TC>().redBtn = true;
                    temp.GetComponent<Image>().sprite = redImg;
                }
            }

            // The "00" format makes the object name match the seat key in seatBetDict, which
            // Find-based lookups rely on.
            temp.name = i.ToString("00");
            temp.GetComponent<Button_TC>().seat = i.ToString("00");
            temp.GetComponent<Button_TC>().Reset();
            temp.GetComponent<Button_TC>().InitButton();
        }
    }

    /// <summary>
    /// Builds 100 buttons on each of the 10 tabs with the same checkerboard as the doubles.
    /// currentRow is reset per tab, so every tab starts with its x00 seat green. Tab 4, i = 72
    /// gives seat "472".
    /// </summary>
    void InitTripleButtons() {
        tripleTabManager.ResetTabs();
        for (int j = 0; j < 10; j++) {
            string currentRow = string.Empty;
            for (int i = 0; i < 100; i++) {
                string num = (i + (j * 100)).ToString("D3");
                GameObject temp = Instantiate(tripleBetPrefab, tripleTabManager.tabs[j].transform);
                if (i % 10 == 0) {
                    currentRow = currentRow == string.Empty ? "red" : string.Empty;
                }
                if (currentRow == string.Empty) {
                    if (i % 2 == 0) {
                        temp.GetComponent<Button_TC>().redBtn = true;
                        temp.GetComponent<Image>().sprite = redImg;
                    }
                    else {
                        temp.GetComponent<Button_TC>().redBtn = false;
                        temp.GetComponent<Image>().sprite = greenImg;
                    }
                }
                else {
                    if (i % 2 == 0) {
                        temp.GetComponent<Button_TC>().redBtn = false;
                        temp.GetComponent<Image>().sprite = greenImg;
                    }
                    else {
                        temp.GetComponent<Button_TC>().redBtn = true;
                        temp.GetComponent<Image>().sprite = redImg;
                    }
                }

                temp.name = num;
                temp.GetComponent<Button_TC>().seat = num;
                temp.GetComponent<Button_TC>().Reset();
                temp.GetComponent<Button_TC>().InitButton();
            }
        }
    }

    /// <summary>
    /// SetParent keeps each object's world transform by default, so the local scale is reset to 1
    /// after parenting to infoLayer.
    /// </summary>
    public void InitSlotInfo() {
        betSlotInfoUI = Instantiate(betSlotInfoPrefab);
        betSlotInfoUI.SetActive(false);
        betSlotInfoUI.transform.SetParent(infoLayer.transform);
        betSlotInfoUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        winSingleBetSlotInfoUI = Instantiate(betSlotInfoPrefab);
        winSingleBetSlotInfoUI.SetActive(false);
        winSingleBetSlotInfoUI.transform.SetParent(infoLayer.transform);
        winSingleBetSlotInfoUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        winDoubleBetSlotInfoUI = Instantiate(betSlotInfoPrefab);
        winDoubleBetSlotInfoUI.SetActive(false);
        winDoubleBetSlotInfoUI.transform.SetParent(infoLayer.transform);
        winDoubleBetSlotInfoUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        winTripleBetSlotInfoRUI = Instantiate(betSlotInfoRPrefab);
        winTripleBetSlotInfoRUI.SetActive(false);
        winTripleBetSlotInfoRUI.transform.SetParent(infoLayer.transform);
        winTripleBetSlotInfoRUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        totalPlayInfoUI = Instantiate(totalPlayInfoPrefab);
        totalPlayInfoUI.SetActive(false);
        totalPlayInfoUI.transform.SetParent(infoLayer.transform);
        totalPlayInfoUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        betSlotInfoRUI = Instantiate(betSlotInfoRPrefab);
        betSlotInfoRUI.SetActive(false);
        betSlotInfoRUI.transform.SetParent(infoLayer.transform);
        betSlotInfoRUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        totalPlayInfoRUI = Instantiate(totalPlayInfoRPrefab);
        totalPlayInfoRUI.SetActive(false);
        totalPlayInfoRUI.transform.SetParent(infoLayer.transform);
        totalPlayInfoRUI.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

    }

    /// <summary>
    /// Index 1, 2 or 3 picks the single, double or triple particle object, and any other value does
    /// nothing. The object is moved to the seat's world position, parented to this GameObject, and
    /// has its scale reset.
    /// </summary>
    public void PlayWinPS(Transform parent, int index) {
        switch (index) {
            case 1:
                section1WinPS.SetActive(true);
                section1WinPS.transform.position = parent.transform.position;
                section1WinPS.transform.parent = this.transform;
                section1WinPS.transform.localScale = new Vector3(1, 1, 1);
                break;

            case 2:
                section2WinPS.SetActive(true);
                section2WinPS.transform.position = parent.transform.position;
                section2WinPS.transform.parent = this.transform;
                section2WinPS.transform.localScale = new Vector3(1, 1, 1);
                break;

            case 3:
                section3WinPS.SetActive(true);
                section3WinPS.transform.position = parent.transform.position;

                section3WinPS.transform.parent = this.transform;
                section3WinPS.transform.localScale = new Vector3(1, 1, 1);
                break;
        }
    }

    /// <summary>
    /// A three-character seat is found inside the tab named by its first digit. Shorter seats use
    /// GameObject.Find, which searches only active objects by name and returns the first match.
    /// </summary>
    public GameObject GetSeatBySeatNo(string seatNo) {
        if (seatNo.Length == 3) {
            int tabNo = Convert.ToInt32(seatNo.Substring(0, 1));
            GameObject tab = tripleTabManager.GetTabById(tabNo);
            GameObject seat = tab.transform.Find(seatNo).gameObject;
            return seat;
        }
        else {
            return GameObject.Find(seatNo);
        }
    }

    /// <summary>
    /// randButton is a fresh local in each iteration, so every listener keeps its own button.
    /// totalButtons is read from it at click time, not when the listener is added.
    /// </summary>
    void InitRandomBetUI(Button[] randButtons, int section) {
        for (int i = 0; i < randButtons.Length; i++) {
            Button randButton = randButtons[i];
            randButtons[i].onClick.AddListener(() => { PlayMusic(GameUtil.Music.BUTTON); RandBet(section, randButton.GetComponent<RandomButton_TC>().totalButtons, randButton); });
        }

    }
    /// <summary>
    /// FULL shows no message. PARTIAL and NONE both show NOT_ENOUGH_POINTS, because PARTIAL sets
    /// both flags and NONE leaves hasFullSection false.
    /// </summary>
    public void RandBet(int section, int randomChip, Button button) {
        GameUtil.RandomBet randResult = GenRandomBet(section, randomChip, OnError);
        bool hasFullSection = false;
        bool hasPartialSection = false;
        switch (randResult) {
            case GameUtil.RandomBet.FULL:
                hasFullSection = true;
                break;

            case GameUtil.RandomBet.PARTIAL:
                hasFullSection = true;
                hasPartialSection = true;
                break;

            case GameUtil.RandomBet.NONE:
                hasFullSection = false;
                break;
        }

        if (!hasFullSection || hasPartialSection) {
            UpdateStatusMsg(Constants_TC.NOT_ENOUGH_POINTS);
        }
    }
    /// <summary>
    /// Validation throws when not even one chip fits. The method then takes the section's 100
    /// seats, adds up the chips already on them, draws `chip` distinct seats, and adds a seat to
    /// the request while the running total fits balance plus those chips. Example: chip 10, balance
    /// 25, 10 already on the section and 5 drawn seats give running totals 10, 20, 30, 40, 50
    /// against 35, so three seats are sent and the result is PARTIAL.
    /// </summary>
    public GameUtil.RandomBet GenRandomBet(int section, int chip, Action<Exception> onError) {
        int bet = 0;
        ISFSArray array = new SFSArray();
        int seatChips = 0;
        int funds = 0;
        try {
            ValidateRandBet(section, chip);
            List<string> seatList = null;
            List<string> selectedSeatList = new List<string>();
            int indexStart = 0, indexEnd = 0;
            if (section == 2) {
                indexStart = 0;
                indexEnd = section2Slots.Count;
                seatList = new List<string>(section2Slots);
            }
            else if (section == 3) {
                // Section 3 is limited to the open triple tab: tab 3 copies
                // section3Slots[300..399].
                indexStart = tripleTabManager.currentTab * 100;
                indexEnd = (tripleTabManager.currentTab + 1) * 100;
                seatList = new List<string>();
                for (int i = indexStart; i < indexEnd; i++) {
                    seatList.Add(section3Slots[i]);
                }
            }
            List<string> prevBetSeatList = new List<string>();
            foreach (string seat in seatList) {
                if (seatBetDict.ContainsKey(seat)) {
                    seatChips += seatBetDict[seat];
                    prevBetSeatList.Add(seat);
                }
            }
            // Each drawn seat is removed from seatList, so no seat is picked twice in one draw.
            for (int i = 0; i < chip; i++) {
                int index = UnityEngine.Random.Range(0, seatList.Count);
                string randSeat = seatList[index];
                selectedSeatList.Add(randSeat);
                seatList.Remove(randSeat);
            }
            foreach (string seat in selectedSeatList) {
                // Every drawn seat is offered the currently selected chip value.
                bet += betChipsController.curSelectedChip;
                if (bet <= balance + seatChips) {
                    SFSObject betObject = new SFSObject();
                    betObject.PutText("seat", seat);
                    betObject.PutInt("bet", betChipsController.curSelectedChip);
                    array.AddSFSObject(betObject);
                }
            }
            // funds is set only after the loop, so an exception earlier leaves it at 0.
            funds = balance + seatChips;
            // SendRandomBetRequest replaces the section's existing chips with this array and
            // refunds them as prevRandBets.
            SendRandomBetRequest(section, array, tripleTabManager.currentTab, seatChips, prevBetSeatList);

        }
        catch (Exception e) {
            onError(e);
        }
        // The result is judged on the full running total against the funds before the seats were
        // paid. FULL means every drawn seat fit, PARTIAL means some were sent, and NONE means none
        // were. If an exception left bet at 0, this reports FULL.
        if (bet <= funds) {
            return GameUtil.RandomBet.FULL;
        }
        else {
            if (array.Count > 0) {
                return GameUtil.RandomBet.PARTIAL;
            }
            else {
                return GameUtil.RandomBet.NONE;
            }
        }
    }
    /// <summary>
    /// Refilled on every init. The random-bet code treats it as the full "00" to "99" range from
    /// index 0.
    /// </summary>
    void InitSec2BetSlots() {
        section2Slots.Clear();
        for (int i = 0; i < 100; i++) {
            section2Slots.Add(i.ToString("D2"));
        }
    }
    /// <summary>
    /// Index i holds i written with three digits, so the block for tab t starts at t × 100.
    /// </summary>
    void InitSec3BetSlots() {
        section3Slots.Clear();
        for (int i = 0; i < 1000; i++) {
            section3Slots.Add(i.ToString("D3"));
        }
    }

    /// <summary>
    /// MaxLimitReachedException shows the max-limit text. Every other exception, including an
    /// indexing error, is reported as NOT_ENOUGH_POINTS in both the status line and a popup.
    /// </summary>
    public void OnError(Exception e) {
        if (e is GameUtil.MaxLimitReachedException) {
            UpdateStatusMsg(Constants_TC.MAX_LIMIT_REACHED);
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_TC.MAX_LIMIT_REACHED);
        }
        else {
            UpdateStatusMsg(Constants_TC.NOT_ENOUGH_POINTS);
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_TC.NOT_ENOUGH_POINTS);

        }
    }


    /// <summary>
    /// Sets only the button's interactable flag; the button's visibility is handled by
    /// SwitchDoubleBtn.
    /// </summary>
    public void EnableGameButtons(GameUtil.ButtonType buttonType, bool enable) {
        switch (buttonType) {
            case GameUtil.ButtonType.BET:
                betBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.CLEAR:
                clearBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.REPEAT:
                repeatBtn.interactable = enable;
                break;

            case GameUtil.ButtonType.DOUBLE:
                doubleBtn.interactable = enable;
                break;

            case GameUtil.ButtonType.INFO:
                infoBtn.interactable = enable;
                break;
        }
    }
    /// <summary>
    /// Exactly one of Double and Repeat is active after this call.
    /// </summary>
    public void SwitchDoubleBtn(bool showDouble) {
        if (showDouble) {
            doubleBtn.gameObject.SetActive(true);
            repeatBtn.gameObject.SetActive(false);
        }
        else {
            doubleBtn.gameObject.SetActive(false);
            repeatBtn.gameObject.SetActive(true);
        }
    }
    void OnClearBtnClick() {
        SendClearRequest();
    }
    void OnDoubleBtnClick() {
        SendDoubleRequest(OnError);
    }
    void OnRepeatBtnClick() {
        SendRebetRequest(OnError);
    }
    void OnInfoBtnClick() {
        infoPanel.EnablePanel(true);
    }
    /// <summary>
    /// The chips were already debited as they were placed, so the clear after sending uses betClr =
    /// true: it zeroes inPlay without a refund.
    /// </summary>
    void OnBetBtnClick() {
        SendAllBetRequest();
        SendClearRequest(true);
    }

    void UpdateInPlayChips(int data) {
        inplayTxt.text = data.ToString();
    }
    void UpdateWinChips(int data) {
        winTxt.text = data.ToString();
    }
    void UpdateNextSpinTxt(string data) {
        if (drawTimeTxt) {
            drawTimeTxt.text = data;
        }
    }
    void EnableWinLabel(bool enable) {
        winTxt.enabled = enable;
    }
    /// <summary>
    /// Writes the local balance label when one is assigned, and passes the value to UIManager
    /// either way.
    /// </summary>
    void UpdateBalance(int data) {
        if (balanceTxt) {
            balanceTxt.text = data.ToString();
        }
        UIManager.Instance.UpdateBalance(data);
    }

    /// <summary>
    /// Inserts "TC" at the middle of the id: "12345" has middle 2 and becomes "12TC345". A
    /// one-character id gets "TC" appended ("7" becomes "7TC"), and an empty id becomes "TC".
    /// </summary>
    public void UpdateRoomID(string roomid) {
        if (roomid.Length >= 2) {
            int middle = roomid.Length / 2;
            string head = roomid.Substring(0, middle);
            string tail = roomid.Substring(middle, roomid.Length - middle);
            roomid = head + "TC" + tail;
        }
        else {
            roomid += "TC";
        }

        roomIDTxt.text = roomid;
    }
    /// <summary>
    /// An empty message hides the blinker and leaves the old text in place; any other message
    /// replaces the text and starts the blink animation.
    /// </summary>
    public void UpdateStatusMsg(string msg) {
        if (msg != string.Empty) {
            statusMsgTxt.text = msg;
            Blink(true);
        }
        else {
            Blink(false);
        }
    }
    public void Blink(bool enable) {
        if (enable) {
            statusBlinker.gameObject.SetActive(true);
            statusBlinker.Play("StatusBlinker");
        }
        else {
            statusBlinker.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Polls once per frame until gameTime reaches 0, so a result that arrives during the countdown
    /// is held back until the timer ends. winNumer must be set before StartLuckyDraw because the
    /// SHOWING_RESULT case reads it once the spin ends.
    /// </summary>
    IEnumerator WaitForGameOver(string lucky, int winAmount, GameUtil.TotalWinAmount totalWin, bool hasWin, int balance) {
        while (gameTime > 0) {
            yield return null;
        }
        if (hasWin) {
            UpdateWinChips(winAmount);
        }
        else {
            winTxt.text = string.Empty;
        }
        winNumer = lucky;
        StartLuckyDraw(lucky, winAmount, totalWin);
    }



    /// <summary>
    /// Stores the totals for the SHOWING_RESULT case, enters SPINNING and starts the wheel with the
    /// current bonus settings. SpinComplete then moves on to SHOWING_RESULT.
    /// </summary>
    void StartLuckyDraw(string winNum, int winAmount, GameUtil.TotalWinAmount totalW) {
        winTotal = totalW;
        totalWinAmount = winAmount;
        ChangeState(GameUtil.GameState.SPINNING);
        wheelController.StartSpin(winNum, bonusSpin, bonusValue);
    }

    internal void SpinComplete() {
        ChangeState(GameUtil.GameState.SHOWING_RESULT);
    }

    /// <summary>
    /// Sound is suppressed while the state is INITIATED.
    /// </summary>
    public void PlayMusic(GameUtil.Music music) {
        if (gameState != GameUtil.GameState.INITIATED)
            audioManager.PlayMusic(music);
    }
    #endregion

    public void UpdateAdjustPointResponse(int data) {
        // The server has deducted the amount. When the balance covers it, it is simply deducted;
        // otherwise the board is cleared first, which returns the chips in play to balance, and
        // then the amount is deducted.
        if (balance >= data) {
            balance -= data;
            
        }
        else {
            // SendClearRequest acts only during COUNTDOWN. In any other state this branch shows
            // the popup and deducts without clearing the board.
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT,"Insufficient Balance..\nContact admin.");
            SendClearRequest();
            balance -= data;
        }
        UpdateBalance(balance);
        UnityEngine.Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been deducted from your balance.");
    }

    /// <summary>
    /// Credits the server's transfer amount to the shared balance and reports it in the status
    /// line.
    /// </summary>
    public void UpdateTransferPointResponse(int data) {
        balance += data;
        UpdateBalance(balance);
        UnityEngine.Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been added to your balance.");
    }

    /// <summary>
    /// The balance parameter shadows the property. UpdateBalance here shows the server's figure but
    /// does not write it to GameController, and the inplay value is shown without being stored in
    /// the inPlay field.
    /// </summary>
    public void UpdateInitResponse(int balance, int inplay, string roomID, int gTime, string rules, int singleBetL, int doubleBetL, int tripleBetL,
            bool powerSpinM, int powerSpinV, List<GameUtil.SpinHistory> spinHistory, bool gameStarted, string sID, string dTime) {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        singleBetLimit = singleBetL;
        doubleBetLimit = doubleBetL;
        tripleBetLimit = tripleBetL;
        gameTime = gTime;

        // Rebuilds spinHistoryDict from the server list. The wheel is placed on the lucky number
        // of the list's first entry.
        int i = 0;
        spinHistoryDict.Clear();
        foreach (GameUtil.SpinHistory obj in spinHistory) {
            string luckyNum = obj.luckyNo;
            spinHistoryDict.Add(i, obj);
            if (i == 0) {
                wheelController.SetWinPos(luckyNum);
            }
            i++;
        }
        scoreCard.ShowSpinHistory(spinHistoryDict);

        // Five seconds or less skips betting: gTime 4 goes straight to STOP_BETTING, and the
        // countdown still runs to 0 because its loop also accepts that state. Longer times enter
        // COUNTDOWN, which clears the board.
        if (gameTime <= 5) {
            ChangeState(GameUtil.GameState.STOP_BETTING);
        }
        else {
            ChangeState(GameUtil.GameState.COUNTDOWN);
        }


        UpdateBalance(balance);
        UpdateRoomID(roomID);
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        UpdateInPlayChips(inplay);
        bonusSpin = powerSpinM;
        // With bonus mode off, the multiplier passed to the wheel is 1 whatever the server sent.
        bonusValue = bonusSpin ? powerSpinV : 1;
        UpdateBalance(balance);

        countdownTimerCo = StartCountdown();
        StartCoroutine(countdownTimerCo);
    }

    public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount,
            GameUtil.TotalWinAmount totalWinValue, List<GameUtil.SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV) {
        bonusSpin = powerSpinM;
        bonusValue = powerSpinV;
        // A win brings the server's balance, which still holds the chips left on the board.
        if (hasWin)
            balance = bal - inPlay;
        // The history is replaced now but only drawn on the score card in the SHOWING_RESULT case.
        UpdateSpinHistory(spinHistory);
        // Stopping the previous wait means only the latest lucky-number reply starts the wheel.
        if (waitForGame != null)
            StopCoroutine(waitForGame);
        waitForGame = WaitForGameOver(luckyNumber, winAmount, totalWinValue, hasWin, bal);
        StartCoroutine(waitForGame);
    }

    public void UpdateCheckNetworkResponse(string cmd, SFSObject obj) {

    }

    public void UpdateBettingResponse(ISFSObject dt, int bal, int betInplay) {

    }

    public void UpdateDoubleResponse(int bal, int betInplay, ISFSArray seatsChipsDoubeArr) {

    }

    /// <summary>
    /// Shows the server's balance and in-play figures, then clears the board, the spin history, the
    /// tabs and the chip selection through ClearGame.
    /// </summary>
    public void UpdateClearResponse(int bal, int betInplay) {
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
        ClearGame();
    }

    public void UpdateStopResponse(string cmd, SFSObject obj) {

    }

    /// <summary>
    /// Stored for the next StartLuckyDraw call.
    /// </summary>
    public void UpdateBonusResponse(bool powerMode, int powerValue) {
        bonusSpin = powerMode;
        bonusValue = powerValue;
    }

    /// <summary>
    /// Starts a new round. The current bets are copied into previousBetDict before
    /// ChangeState(COUNTDOWN), because that state's entry clears seatBetDict through
    /// SendClearRequest. The countdown is created here but started at the end, after the state is
    /// COUNTDOWN, so its loop condition holds on the first check.
    /// </summary>
    public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string dTime) {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        if (countdownTimerCo != null)
            StopCoroutine(countdownTimerCo);

        countdownTimerCo = StartCountdown();
        UpdateBalance(balance);

        // A round with bets shows Repeat instead of Double and keeps those bets for it.
        if (seatBetDict.Count > 0) {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            SwitchDoubleBtn(false);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> entry in seatBetDict) {
                previousBetDict.Add(entry.Key, entry.Value);
            }
        }
        ResetBetButtons();
        // Hides the info panels left over from the previous result.
        winSingleBetSlotInfoUI.SetActive(false);
        winDoubleBetSlotInfoUI.SetActive(false);
        winTripleBetSlotInfoRUI.SetActive(false);

        tripleTabManager.ResetTabs();
        UpdateRoomID(roomID);
        gameTime = gTime;
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        GameController.Instance.lagProcessed = false;
        ChangeState(GameUtil.GameState.COUNTDOWN);

        UpdateBonusResponse(powerM, powerV);
        wheelController.ShowBonusOnReset();

        seatBetDict.Clear();
        // Shows inPlay, which is 0 by this point because the COUNTDOWN entry's clear has reset it.
        UpdateInPlayChips(inPlay);
        StopCoroutine(countdownTimerCo);
        StartCoroutine(countdownTimerCo);
    }

    public void UpdateHistoryResponse(string cmd, SFSObject obj) {

    }

    /// <summary>
    /// A ticket id of "0" means the save failed. The balance and ticketID parameters shadow the
    /// fields: the server balance is shown without being stored, and the ticketID field is not
    /// changed. The board's chips are then treated as submitted, so seatBetDict is emptied and
    /// inPlay becomes 0 without a refund.
    /// </summary>
    public void UpdateBetSavedResponse(GameUtil.GameHistory ticketData, int balance, string ticketID, string nextSpinHis) {

        if (ticketID == "0") {
            UpdateStatusMsg(Constants_TC.TICKET_SAVED_FAILED);
        }
        else {
            UpdateStatusMsg(Constants_TC.TICKET_SAVED);
            if (GameController.Instance.printTicket) {
                UIManager.Instance.printJob.CreateData(ticketData, GameUtil.PrintType.BETSAVED);
            }
        }
        UpdateBalance(balance);
        seatBetDict.Clear();
        inPlay = 0;
        UpdateInPlayChips(inPlay);
    }

    /// <summary>
    /// "0" means the claim was rejected. Otherwise the balance is set to the server's value minus
    /// the chips still on the board, and the claimed ticket is printed from GameController's
    /// history when both print flags are set. An open info panel has its history refreshed.
    /// </summary>
    public void UpdateClaimTicketResponse(string ticketID, int bal) {
        if (ticketID == "0") {
            UpdateStatusMsg(Constants_TC.INVALID_CLAIM);
        }
        else {
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_TC.TICKET_CLAIMED);
            if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket) {
                foreach (GameUtil.GameHistory obj in GameController.Instance.gameHistory) {
                    if (obj.ticketId.ToString() == ticketID) {
                        UIManager.Instance.printJob.CreateData(obj, GameUtil.PrintType.CLAIM, 0);
                    }
                }
            }
            if (infoPanel.gameObject.activeSelf) {
                infoPanel.OnHistoryClicked(true);
            }
        }
    }

    /// <summary>
    /// Only reports the setting in the status line.
    /// </summary>
    public void UpdateAutoClaimResponse(bool autoClaim) {
        if (autoClaim) {
            UpdateStatusMsg("AUTO CLAIM ENABLED");
        }
        else {
            UpdateStatusMsg("AUTO CLAIM DISABLED");
        }
    }

    /// <summary>
    /// Printing goes through PrintTicketsREST, which reloads GameController's history over HTTP
    /// before printing the tickets listed in allClaimTickets.
    /// </summary>
    public void UpdateClaimTodayTicketResponse(int bal) {
        if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket) {
            PrintTicketsREST(GameUtil.PrintType.ALL_CLAIM);
        }
        balance = bal - inPlay;
        UpdateBalance(balance);
        UpdateStatusMsg(Constants_TC.ALL_TICKETS_CLAIMED);
        if (infoPanel.gameObject.activeSelf) {
            infoPanel.OnHistoryClicked(true);
        }
    }

    public void UpdateNotClaimedResponse(string cmd, SFSObject obj) {

    }

    /// <summary>
    /// "0" means the cancel failed. On success the balance is refreshed the same way as a claim, an
    /// open history view is refreshed, and the cancelled ticket is printed when both print flags
    /// allow it.
    /// </summary>
    public void UpdateDeleteResponse(string tid, int bal) {
        if (tid == "0") {
            UpdateStatusMsg(Constants_TC.TICKET_CANCEL_FAILED);
        }
        else {
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_TC.TICKET_CANCELED);

            if (infoPanel.gameObject.activeSelf) {
                infoPanel.OnHistoryClicked(true);
            }

            if (GameController.Instance.printTicket && GameController.Instance.printCancelTicket) {
                foreach (GameUtil.GameHistory obj in GameController.Instance.gameHistory) {
                    if (obj.ticketId.ToString() == tid) {
                        UIManager.Instance.printJob.CreateData(obj, GameUtil.PrintType.CANCEL, 0);
                    }
                }
            }
        }
        UnityEngine.Debug.Log(balance);
        UnityEngine.Debug.Log(tid + " delete ticket");
    }

    /// <summary>
    /// Remove followed by Add overwrites a seat's chips with the server's value and works whether
    /// or not the seat already had an entry.
    /// </summary>
    public void UpdateRebetResponse(ISFSArray seatsChipsArr, int bal, int betInplay) {
        if (seatsChipsArr != null && seatsChipsArr.Count > 0) {
            foreach (SFSObject seatChip in seatsChipsArr) {
                String seatNo = seatChip.GetText("seat");
                int chip = seatChip.GetInt("bet");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);

    }

    public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay) {
    }

    /// <summary>
    /// Applies the server's per-seat totals the same way as a rebet, then refreshes the group info
    /// panels.
    /// </summary>
    public void UpdateBetArrResponse(ISFSArray bets, int betInplay, int bal) {
        if (bets != null && bets.Count > 0) {
            foreach (SFSObject entry in bets) {
                int chip = entry.GetInt("bet");
                string seatNo = entry.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);

        GroupBtn_TC.RefreshInfoUI();
    }

    /// <summary>
    /// A chip value of 0 removes the seat from seatBetDict; only positive values are put back. With
    /// no seats left, Clear and Double are disabled.
    /// </summary>
    public void UpdateClrMbResponse(ISFSArray undobets, int bal, int betInplay) {
        if (undobets != null && undobets.Count > 0) {
            foreach (SFSObject entry in undobets) {
                int chip = entry.GetInt("bet");
                string seatNo = entry.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);

                if (chip > 0) {
                    seatBetDict.Add(seatNo, chip);
                }
            }
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);

        GroupBtn_TC.RefreshInfoUI();

        if (seatBetDict.Count <= 0) {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    /// <summary>
    /// Writes each seat's server total onto the board and into seatBetDict, then shows the server's
    /// balance and in-play figures.
    /// </summary>
    public void UpdateRandomBetResponse(ISFSArray randomBets, int bal, int betInplay) {
        if (randomBets != null && randomBets.Count > 0) {
            foreach (SFSObject entry in randomBets) {
                int chip = entry.GetInt("bet");
                string seatNo = entry.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    public void UpdatePaySlipResponse(string cmd, SFSObject obj) {

    }
    /// <summary>
    /// When the server reports nothing in play, the board is cleared with a refund of the local
    /// inPlay, provided the state is COUNTDOWN.
    /// </summary>
    public void UpdateBetResponse(int bal, int betInplay) {
        if (betInplay <= 0) {
            SendClearRequest();
        }
    }

    public void UpdateBetNotSavedResponse() {
    }

    /// <summary>
    /// Only raises the blocker; the state is not changed here.
    /// </summary>
    public void UpdateStopBettingResponse() {
        EnableBlocker(true);
    }

    #region Custom Functions

    /// <summary>
    /// Waits one second before each decrement, and the loop ends when gameTime reaches 0 or the
    /// state leaves COUNTDOWN or STOP_BETTING. From 30: after 25 steps the time is 5 and betting
    /// stops, and after 5 more it is 0.
    /// </summary>
    public IEnumerator StartCountdown() {
        while (gameTime > 0 && (gameState == GameUtil.GameState.COUNTDOWN || gameState == GameUtil.GameState.STOP_BETTING)) {
            yield return new WaitForSeconds(1);
            UpdateGameTimer(1, false);

            // gameTime starts from a whole number and drops one second per step, so the float hits
            // 5 exactly. The switch to STOP_BETTING happens once, at that step.
            if (gameTime == 5) {
                ChangeState(GameUtil.GameState.STOP_BETTING);
            }

            // At 0 the state becomes STOP_COUNTDOWN, which has no entry actions. WaitForGameOver,
            // watching gameTime, is what moves on to the spin.
            if (gameTime <= 0) {
                ChangeState(GameUtil.GameState.STOP_COUNTDOWN);
            }
        }
    }

    /// <summary>
    /// Clamps at 0, so subtracting 3 from 2 gives 0, not -1. With hide set, the label is not
    /// refreshed.
    /// </summary>
    public void UpdateGameTimer(int seconds, bool hide) {
        lock (lock_) {
            gameTime -= seconds;
            if (gameTime < 0)
                gameTime = 0;
            if (!hide)
                UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        }
    }
    /// <summary>
    /// MIN_SEC splits the seconds: 125 gives 2 minutes and 5 seconds, shown as "02:05". The colour
    /// is normal above 15, last-chance from just above 5 up to 15, and no-bet at 5 or below: 15 is
    /// last-chance and 5 is no-bet.
    /// </summary>
    void UpdateTimer(float secs, GameUtil.TimeFormat timeFormat) {
        switch (timeFormat) {
            case GameUtil.TimeFormat.MIN_SEC:
                float mins = Mathf.Floor(secs / 60);
                float remainderSecs = secs - mins * 60;
                timerTxt.text = mins.ToString("00") + ":" + remainderSecs.ToString("00");
                break;
            case GameUtil.TimeFormat.SEC:
                timerTxt.text = secs.ToString("00");
                break;
        }

        if (secs <= 15 && secs > 5) {
            timerTxt.color = lastChanceTimeColor;
        }
        else if (secs <= 5) {
            timerTxt.color = noBetTimeColor;
        }
        else if (secs > 15) {
            timerTxt.color = normalTimeColor;
        }
    }

    /// <summary>
    /// fromDate is the whole milliseconds from the Unix epoch to the start of today's local date.
    /// It is sent as both fromDate and toDate, so the query covers a single day. The time parameter
    /// is the current UTC time with milliseconds, formatted with the invariant culture.
    /// </summary>
    void PrintTicketsREST(GameUtil.PrintType pType) {
        DateTime epochStart = new DateTime(1970, 1, 1);
        DateTime startOfToday = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan epochTimeSpan = startOfToday - epochStart;
        string fromDate = epochTimeSpan.TotalMilliseconds.ToString("####");
        string timeGmt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameID + "&fromDate=" + fromDate + "&toDate=" + fromDate + "&time=" + timeGmt;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www, pType));
    }

    /// <summary>
    /// LoadData calls this only after isDone is true, so the fallback text is not reached from
    /// there.
    /// </summary>
    string jsonData(WWW url) {
        if (url.isDone) {
            return url.text;
        } else return "not loaded";
    }

    /// <summary>
    /// Yields one frame at a time until the request finishes, then replaces GameController's whole
    /// gameHistory with the rows from the response.
    /// </summary>
    IEnumerator LoadData(WWW url, GameUtil.PrintType pType) {
        while (!url.isDone) { yield return null; }

        string data = jsonData(url);
        JsonData rootData = JsonMapper.ToObject(data);
        GameController.Instance.gameHistory.Clear();
        for (int i = 0; i < rootData.Count; i++) {
            // The explicit casts throw if the JSON field holds a different type; points and prizes
            // are read whole or fractional.
            int tId = (int)rootData[i]["ticketId"];
            int pCs = (int)rootData[i]["playedChips"];
            int wCs = (int)rootData[i]["winChips"];
            bool claimedd = (bool)rootData[i]["claimed"];
            int gameIdd = (int)rootData[i]["gameId"];
            // stokezPoints is read as a double when the JSON holds one and as an int otherwise;
            // both end up in the double comm.
            double comm = rootData[i]["stokezPoints"].IsDouble ? (double)rootData[i]["stokezPoints"] : (int)rootData[i]["stokezPoints"];
            string LN = (string)rootData[i]["luckyNo"];
            int PSV = (int)rootData[i]["bonusSpinVal"];
            string ticketTime = (string)rootData[i]["ticketTime"];
            bool canceled = (bool)rootData[i]["cancelled"];
            bool hasBonus = (bool)rootData[i]["bonusSpin"];

            //Seperate seats
            List<GameUtil.Bets> singleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> doubleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> tripleBets = new List<GameUtil.Bets>();
            List<GameUtil.GroupBets> groupBets = new List<GameUtil.GroupBets>();

            string gameId = gameIdd.ToString();
            // The same split is used for ticket game ids, with "TC" as the marker: 4567 becomes
            // "45TC67".
            int middle = gameId.Length / 2;
            string head = gameId.Substring(0, middle);
            string tail = gameId.Substring(middle, gameId.Length - middle);
            gameId = head + "TC" + tail;
            // Bets are split by seat length into single, double and triple lists; a seat of any
            // other length is dropped.
            for (int j = 0; j < rootData[i]["bets"].Count; j++) {
                String seatNo = (string)rootData[i]["bets"][j]["seatNo"];
                int chips = (int)rootData[i]["bets"][j]["chips"];
                double prize = rootData[i]["bets"][j]["prize"].IsDouble ? (double)rootData[i]["bets"][j]["prize"] : (int)rootData[i]["bets"][j]["prize"];
                GameUtil.Bets bet = new GameUtil.Bets(seatNo, chips, prize);
                if (seatNo.Length == 1) {
                    singleBets.Add(bet);
                }
                else if (seatNo.Length == 2) {
                    doubleBets.Add(bet);
                }
                else if (seatNo.Length == 3) {
                    tripleBets.Add(bet);
                }
            }
            // Within one list every seat has the same number of digits, so string order matches
            // numeric order: "07" sorts before "12".
            singleBets.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y) {
                return x.seatNo.CompareTo(y.seatNo);
            });
            doubleBets.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y) {
                return x.seatNo.CompareTo(y.seatNo);
            });
            tripleBets.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y) {
                return x.seatNo.CompareTo(y.seatNo);
            });

            for (int j = 0; j < rootData[i]["groupBets"].Count; j++) {
                String group = (string)rootData[i]["groupBets"][j]["group"];
                String seatNo = (string)rootData[i]["groupBets"][j]["seatNo"];
                int chips = (int)rootData[i]["groupBets"][j]["chips"];
                double prize = rootData[i]["groupBets"][j]["prize"].IsDouble ? (double)rootData[i]["groupBets"][j]["prize"] : (int)rootData[i]["groupBets"][j]["prize"];
                GameUtil.GroupBets groupBet = new GameUtil.GroupBets(group, seatNo, chips, prize);
                groupBets.Add(groupBet);
            }
            // drawTime comes from this component's field for every row, not from the JSON.
            GameUtil.GameHistory gHistory = new GameUtil.GameHistory(pCs, wCs, gameId, claimedd, tId, singleBets, doubleBets, tripleBets, LN, PSV, drawTime, ticketTime, canceled, comm, groupBets);
            GameController.Instance.gameHistory.Add(gHistory);
        }

        // Nothing prints unless printTicket is set. BETSAVED prints the row whose id matches the
        // ticketID field, AUTO_CLAIM prints every row of this game, and ALL_CLAIM follows the
        // order of allClaimTickets.
        if (GameController.Instance.printTicket) {
            if (pType == GameUtil.PrintType.BETSAVED) {
                foreach (GameUtil.GameHistory obj in GameController.Instance.gameHistory) {
                    if (obj.ticketId.ToString() == ticketID) {
                        UIManager.Instance.printJob.CreateData(obj, pType);
                    }
                }
            }
            else if (pType == GameUtil.PrintType.AUTO_CLAIM) {
                PrintTickets(pType);
            }
            else if (pType == GameUtil.PrintType.ALL_CLAIM) {
                PrintAllTickets(pType);
            }
        }
    }

    /// <summary>
    /// The print index counts only matching rows: 0, 1, 2 … in history order.
    /// </summary>
    void PrintTickets(GameUtil.PrintType pType) {
        int index = 0;
        foreach (GameUtil.GameHistory obj in GameController.Instance.gameHistory) {
            if (obj.gameId == gameID) {
                UIManager.Instance.printJob.CreateData(obj, pType, index);
                index++;
            }
        }
    }

    /// <summary>
    /// The index is the ticket's position in allClaimTickets. An id missing from the history prints
    /// nothing, but its index is still used up.
    /// </summary>
    void PrintAllTickets(GameUtil.PrintType pType) {
        for (int i = 0; i < allClaimTickets.Count; i++) {
            foreach (GameUtil.GameHistory obj in GameController.Instance.gameHistory) {
                if (obj.ticketId == allClaimTickets[i]) {
                    UIManager.Instance.printJob.CreateData(obj, pType, i);
                }
            }
        }
    }
    public void SendClaimRequest(string data) {
        long ticketNo;
        if (long.TryParse(data, out ticketNo)) {
            UnityEngine.Debug.Log("Ticket claim request sent");
            SFSObject claimData = new SFSObject();
            // The ticket text must be numeric; anything else is an invalid claim.
            claimData.PutLong("ticket_id", ticketNo);
            // The command name is carried inside the payload as well as in the extension request
            // name.
            claimData.PutUtfString("cmd", "claim_ticket");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", claimData);
        }
        else {
            UpdateStatusMsg(Constants_TC.INVALID_CLAIM);
        }
    }
    /// <summary>
    /// The snapshot for Repeat is taken only when the board has bets. An empty board still sends a
    /// request with an empty bets array, and the chips were already debited locally as they were
    /// placed.
    /// </summary>
    public void SendAllBetRequest() {
        if (seatBetDict.Count > 0) {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> entry in seatBetDict) {
                previousBetDict.Add(entry.Key, entry.Value);
            }
        }
        ISFSArray array = new SFSArray();
        foreach (KeyValuePair<string, int> entry in seatBetDict) {
            ISFSObject bet = new SFSObject();
            bet.PutText("seat", entry.Key);
            bet.PutInt("bet", entry.Value);

            array.AddSFSObject(bet);
        }
        ISFSObject betRequest = new SFSObject();
        betRequest.PutSFSArray("bets", array);
        betRequest.PutUtfString("cmd", "bet");

        SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", betRequest);
    }
    /// <summary>
    /// Hides the win label before changing a seat. A triple seat is found inside its tab, while
    /// others use GameObject.Find, which finds only active objects.
    /// </summary>
    void UpdateChipsOnSeat(string seatNo, int chip) {
        EnableWinLabel(false);
        Button_TC seat;
        int seatLength = seatNo.Length;
        if (seatLength == 3) {
            int tabNo = Convert.ToInt32(seatNo.Substring(0, 1));
            GameObject tab = tripleTabManager.GetTabById(tabNo);
            seat = tab.transform.Find(seatNo).GetComponent<Button_TC>();
            seat.ValueUpdates(chip);
        }
        else if (GameObject.Find(seatNo).GetComponent<Button_TC>()) {
            seat = GameObject.Find(seatNo).GetComponent<Button_TC>();
            seat.ValueUpdates(chip);
        }
    }

    /// <summary>
    /// Adds the selected chip to the seat. Example: chip 10 on seat "45" holding 20 with a double
    /// limit of 50 passes the checks (10 within balance, 30 within 50), so the seat becomes 30,
    /// balance falls by 10 and inPlay rises by 10.
    /// </summary>
    public void SendBetRequest(string seat, Action<Exception> onError) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            try {
                int currentBet = betChipsController.curSelectedChip;
                ValidateSingleBet(currentBet, seat);
                inPlay += currentBet;
                balance -= currentBet;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                int currentSeatBet = 0;
                if (seatBetDict.ContainsKey(seat)) {
                    currentSeatBet = seatBetDict[seat];
                }
                currentSeatBet += currentBet;
                seatBetDict[seat] = currentSeatBet;
                UpdateChipsOnSeat(seat, currentSeatBet);
            }
            catch (Exception e) {
                UnityEngine.Debug.Log(e.ToString());
                onError(e);
            }
        }
    }

    /// <summary>
    /// Sets the seat to an exact total. Only the change is checked against balance, while the limit
    /// check adds the old amount back. From 20 to 50, 30 is checked and the net balance change is
    /// +20 then -50, or -30.
    /// </summary>
    public void SendBetRequest(string seat, int currentBet, Action<Exception> onError) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            try {
                ValidateSingleBet(currentBet - (seatBetDict.ContainsKey(seat) ? seatBetDict[seat] : 0), seat);
                if (seatBetDict.ContainsKey(seat)) {
                    inPlay -= seatBetDict[seat];
                    balance += seatBetDict[seat];
                }
                inPlay += currentBet;
                balance -= currentBet;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                seatBetDict[seat] = currentBet;
                UpdateChipsOnSeat(seat, currentBet);
            }
            catch (Exception e) {
                UnityEngine.Debug.Log(e.ToString());
                onError(e);
            }
        }
    }

    /// <summary>
    /// With row set, name gives the tens digit: DOUBLE row "3" covers "30" to "39". Otherwise name
    /// is the units digit: column "3" covers "03", "13" … "93". TRIPLE adds tab × 100, so tab 4 row
    /// "7" covers "470" to "479". Validation runs first, so a failure places no chips.
    /// </summary>
    public void SendBetArrayRequest(GroupBtn_TC.Section section, bool row, int tab, string name, Action<Exception> onError) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            try {
                int totalChips = 0, bet = betChipsController.curSelectedChip;
                string seat = null;
                ValidateMultiBet(section, row, tab, name);
                for (int i = 0; i < 10; i++) {
                    seat = null;
                    if (row) {
                        switch (section) {
                            case GroupBtn_TC.Section.DOUBLE:
                                seat = (i + (Convert.ToInt32(name) * 10)).ToString("D2");
                                break;
                            case GroupBtn_TC.Section.TRIPLE:
                                int tabValue = (tab == 0) ? 0 : tab * 100;
                                seat = (tabValue + (i + (Convert.ToInt32(name) * 10))).ToString("D3");
                                break;
                        }
                    }
                    else {
                        switch (section) {
                            case GroupBtn_TC.Section.DOUBLE:
                                seat = ((i * 10) + Convert.ToInt32(name)).ToString("D2");
                                break;
                            case GroupBtn_TC.Section.TRIPLE:
                                int tabValue = (tab == 0) ? 0 : tab * 100;
                                seat = (tabValue + ((i * 10) + Convert.ToInt32(name))).ToString("D3");
                                break;
                        }
                    }
                    bet = betChipsController.curSelectedChip;
                    if (seatBetDict.ContainsKey(seat)) {
                        bet += seatBetDict[seat];
                    }
                    UpdateChipsOnSeat(seat, bet);
                    seatBetDict[seat] = bet;
                    // The total debit is ten times the chip, counted as the chips are added to
                    // each seat.
                    totalChips += betChipsController.curSelectedChip;
                }
                balance -= totalChips;
                inPlay += totalChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                GroupBtn_TC.RefreshInfoUI();
            }
            catch (Exception e) {
                UnityEngine.Debug.Log(e.ToString());
                onError(e);
            }
        }
    }

    /// <summary>
    /// Replaces a section's random bets. The chips already on the drawn section (prevRandBets) are
    /// refunded first. Each new seat is then checked against its section limit: a seat over the
    /// limit is skipped and MAX_LIMIT_REACHED is shown once at the end.
    /// </summary>
    public void SendRandomBetRequest(int section, ISFSArray betArray, int tripleBetTabIndex, int prevRandBets, List<string> prevBetSeatList) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            if (betArray.Count > 0) {
                foreach (string seat in prevBetSeatList) {
                    seatBetDict.Remove(seat);
                    UpdateChipsOnSeat(seat, 0);
                }
            }
            balance += prevRandBets;
            inPlay -= prevRandBets;
            int totalBet = 0;
            bool maxLimitReached = false;

            if (betArray != null && betArray.Count > 0) {
                foreach (SFSObject entry in betArray) {
                    bool skip = false;
                    int chip = entry.GetInt("bet");
                    string seatNo = entry.GetText("seat");

                    switch (seatNo.Length) {
                        case 1:
                            if (chip > singleBetLimit) {
                                skip = true;
                            }
                            break;
                        case 2:
                            if (chip > doubleBetLimit) {
                                skip = true;
                            }
                            break;
                        case 3:
                            if (chip > tripleBetLimit) {
                                skip = true;
                            }
                            break;
                    }
                    if (!skip) {
                        seatBetDict[seatNo] = chip;
                        UpdateChipsOnSeat(seatNo, chip);
                        totalBet += chip;
                    }
                    else {
                        maxLimitReached = skip;
                    }
                }
            }

            balance -= totalBet;
            inPlay += totalBet;
            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);
            if (maxLimitReached) {
                UpdateStatusMsg(Constants_TC.MAX_LIMIT_REACHED);
            }

        }
    }

    /// <summary>
    /// Goes through seatBetDict in enumeration order, adding each seat's chips to a running total,
    /// and doubles a seat only while that total stays within balance. Example: balance 50 with
    /// three seats of 20 gives totals 20, 40, 60, so two seats become 40, 40 is debited, and
    /// NOT_ENOUGH_POINTS is shown because 60 &gt; 50.
    /// </summary>
    public void SendDoubleRequest(Action<Exception> onError) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            try {
                ValidateDoubleBet();
                int chipsRequired = 0;
                List<string> doubleBetseatNos = new List<string>();
                foreach (KeyValuePair<string, int> entry in seatBetDict) {
                    chipsRequired += entry.Value;
                    if (chipsRequired <= balance) {
                        doubleBetseatNos.Add(entry.Key);
                    }
                }
                UnityEngine.Debug.Log("chipsRequired after: " + chipsRequired);
                int totalDoubled = 0;
                bool maxLimitReached = false;
                foreach (string seat in doubleBetseatNos) {
                    bool skip = false;
                    int currentSeatBet = 0;
                    if (seatBetDict.ContainsKey(seat)) {
                        currentSeatBet = seatBetDict[seat];
                    }
                    // A doubled seat above its section limit is skipped and leaves
                    // MAX_LIMIT_REACHED for the end.
                    int doubledChips = currentSeatBet * 2;
                    UnityEngine.Debug.Log("doubledChips: " + doubledChips + ",tripleBetLimit: " + tripleBetLimit);
                    switch (seat.Length) {
                        case 1:
                            skip = doubledChips > singleBetLimit;
                            break;
                        case 2:
                            skip = doubledChips > doubleBetLimit;
                            break;
                        case 3:
                            if (doubledChips > tripleBetLimit) {
                                skip = true;
                            }
                            break;
                    }
                    if (!skip) {
                        UpdateChipsOnSeat(seat, doubledChips);
                        seatBetDict[seat] = doubledChips;
                        totalDoubled += currentSeatBet;
                    }
                    else {
                        maxLimitReached = skip;
                    }
                }
                UnityEngine.Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);

                if (chipsRequired > balance) {
                    UpdateStatusMsg(Constants_TC.NOT_ENOUGH_POINTS);
                }

                if (maxLimitReached) {
                    UpdateStatusMsg(Constants_TC.MAX_LIMIT_REACHED);
                }
                balance -= totalDoubled;
                inPlay += totalDoubled;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
            }
            catch (Exception e) {
                onError(e);
            }
        }
    }
    /// <summary>
    /// Refunds the chips now on the board, then places previousBetDict. Example: 30 on the board,
    /// 50 before and balance 100 give 130 after the refund, then 80 with inPlay 50. Repeat is
    /// disabled afterwards.
    /// </summary>
    public void SendRebetRequest(Action<Exception> onError) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            try {
                ValidateRebet();
                int totalPrevBet = 0;
                int rebetTotal = 0;
                List<string> removeChipsSeats = new List<string>();
                foreach (KeyValuePair<string, int> entry in seatBetDict) {
                    totalPrevBet += entry.Value;
                    removeChipsSeats.Add(entry.Key);
                }
                foreach (string seat in removeChipsSeats) {
                    seatBetDict[seat] = 0;
                    UpdateChipsOnSeat(seat, 0);
                }

                balance += totalPrevBet;
                inPlay -= totalPrevBet;
                seatBetDict.Clear();
                foreach (KeyValuePair<string, int> entry in previousBetDict) {
                    int value = entry.Value;
                    string seatNo = entry.Key;
                    UpdateChipsOnSeat(seatNo, value);
                    seatBetDict[seatNo] = value;
                    rebetTotal += value;
                }
                balance -= rebetTotal;
                inPlay += rebetTotal;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
            }
            catch (Exception e) {
                onError(e);
            }
        }
    }

    /// <summary>
    /// Only the new chips are checked against balance. The seat's existing chips are then added for
    /// the limit check: 10 more on a seat holding 45, with a limit of 50, throws
    /// MaxLimitReachedException. A seat of any other length has no limit.
    /// </summary>
    void ValidateSingleBet(int bet, string seat) {
        int seatBet = bet;
        if (seatBet > balance) throw new GameUtil.NotEnoughCoinsException();
        if (seatBetDict.ContainsKey(seat)) {
            seatBet += seatBetDict[seat];
        }
        switch (seat.Length) {
            case 1:
                if (seatBet > singleBetLimit)
                    throw new GameUtil.MaxLimitReachedException();
                break;
            case 2:
                if (seatBet > doubleBetLimit)
                    throw new GameUtil.MaxLimitReachedException();
                break;
            case 3:
                if (seatBet > tripleBetLimit)
                    throw new GameUtil.MaxLimitReachedException();
                break;
        }
    }

    /// <summary>
    /// Draws its own seats in the same way as GenRandomBet and counts how many chips fit within
    /// balance plus the chips already on the section. Example: chip 10, balance 5 and nothing on
    /// the section gives 0 and throws NotEnoughCoinsException.
    /// </summary>
    public void ValidateRandBet(int section, int randBetChip) {
        List<string> seatList = null;
        List<string> selectedSeatList = new List<string>();
        int indexStart = 0, indexEnd = 0;
        if (section == 2) {
            indexStart = 0;
            indexEnd = section2Slots.Count;
            seatList = new List<string>(section2Slots);
        }
        else if (section == 3) {
            indexStart = tripleTabManager.currentTab * 100;
            indexEnd = (tripleTabManager.currentTab + 1) * 100;
            seatList = new List<string>();
            for (int i = indexStart; i < indexEnd; i++) {
                seatList.Add(section3Slots[i]);
            }
        }

        int prevSeatBet = 0;
        foreach (string seat in seatList) {
            if (seatBetDict.ContainsKey(seat)) {
                prevSeatBet += seatBetDict[seat];
            }
        }
        for (int i = 0; i < randBetChip; i++) {
            int index = UnityEngine.Random.Range(0, seatList.Count);
            string randSeat = seatList[index];
            selectedSeatList.Add(randSeat);
            seatList.Remove(randSeat);
        }
        int bet = 0, balCount = 0;
        foreach (string seat in selectedSeatList) {
            bet += betChipsController.curSelectedChip;
            if (bet <= balance + prevSeatBet) {
                balCount++;
            }
        }
        if (balCount <= 0) {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    /// <summary>
    /// First checks ten chips together against balance, then each of the ten seats (worked out as
    /// in SendBetArrayRequest) through ValidateSingleBet, rethrowing the first failure.
    /// </summary>
    public void ValidateMultiBet(GroupBtn_TC.Section section, bool row, int tab, string seatName) {
        int totalChip = betChipsController.curSelectedChip * 10;
        string seat = null;
        if (totalChip > balance) throw new GameUtil.NotEnoughCoinsException();
        for (int i = 0; i < 10; i++) {
            int bet = betChipsController.curSelectedChip;
            seat = null;
            if (row) {
                switch (section) {
                    case GroupBtn_TC.Section.DOUBLE:
                        seat = (i + (Convert.ToInt32(seatName) * 10)).ToString("D2");
                        break;
                    case GroupBtn_TC.Section.TRIPLE:
                        int tabValue = (tab == 0) ? 0 : tab * 100;
                        seat = (tabValue + (i + (Convert.ToInt32(seatName) * 10))).ToString("D3");
                        break;
                }
            }
            else {
                switch (section) {
                    case GroupBtn_TC.Section.DOUBLE:
                        seat = ((i * 10) + Convert.ToInt32(seatName)).ToString("D2");
                        break;
                    case GroupBtn_TC.Section.TRIPLE:
                        int tabValue = (tab == 0) ? 0 : tab * 100;
                        seat = (tabValue + ((i * 10) + Convert.ToInt32(seatName))).ToString("D3");
                        break;
                }
            }
            try {
                ValidateSingleBet(bet, seat);
            }
            catch (Exception e) {
                UnityEngine.Debug.Log(e.ToString());
                throw e;
            }
        }
    }

    /// <summary>
    /// Throws when the board is empty or the first seat in enumeration order already costs more
    /// than the balance, which means no seat could be doubled.
    /// </summary>
    public void ValidateDoubleBet() {
        int chipsRequired = 0;
        List<string> seatNosList = new List<string>();
        foreach (KeyValuePair<string, int> entry in seatBetDict) {
            chipsRequired += entry.Value;
            if (chipsRequired <= balance) {
                seatNosList.Add(entry.Key);
            }
        }
        if (seatNosList.Count <= 0)
            throw new GameUtil.NotEnoughCoinsException();
    }
    /// <summary>
    /// Example: previous bets 50, 30 now on the board and balance 15 gives 50 &gt; 45, so the rebet
    /// is refused.
    /// </summary>
    public void ValidateRebet() {
        int totalBalance = 0;
        foreach (KeyValuePair<string, int> entry in seatBetDict) {
            totalBalance += entry.Value;
        }
        int rebetTotal = 0;
        foreach (KeyValuePair<string, int> entry in previousBetDict) {
            rebetTotal += entry.Value;
        }
        // Chips now on the board are refunded first, so they count toward the previous total.
        if (rebetTotal > balance + totalBalance)
            throw new GameUtil.NotEnoughCoinsException();
    }

    /// <summary>
    /// Does nothing outside COUNTDOWN. betClr = true is for chips that have just been submitted, so
    /// inPlay is zeroed without a refund, while false returns inPlay to balance. Repeat is then
    /// enabled and shown only when previousBetDict has bets; otherwise Double is shown.
    /// </summary>
    public void SendClearRequest(bool betClr = false) {
        if (gameState == GameUtil.GameState.COUNTDOWN) {
            if (betClr) {
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }
            else {
                balance += inPlay;
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }
            tripleTabManager.ResetTabs();
            seatBetDict.Clear();
            foreach (Button_TC button in betButtons) {
                button.Clear();
            }
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            EnableGameButtons(GameUtil.ButtonType.REPEAT, previousBetDict.Count > 0);
            SwitchDoubleBtn(previousBetDict.Count <= 0);
        }
    }

    /// <summary>
    /// Always moves lastBet between inPlay and balance. When lastBet is positive, the seat must
    /// already be in seatBetDict, and its lowered total is passed to the button.
    /// </summary>
    public void SendClearSingleBetRequest(int lastBet, string seat) {
        balance += lastBet;
        inPlay -= lastBet;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);
        if (lastBet > 0) {
            int newBet = seatBetDict[seat];
            newBet -= lastBet;
            seatBetDict[seat] = newBet;
            OnUndo(seat, newBet);
        }
    }
    /// <summary>
    /// Finds the seat button the same way as UpdateChipsOnSeat and hands it the seat's new total.
    /// </summary>
    void OnUndo(string seat, int netChips) {
        if (seat.Length == 3) {
            int tabNo = Convert.ToInt32(seat.Substring(0, 1));
            GameObject tab = tripleTabManager.GetTabById(tabNo);
            Button_TC seatButton = tab.transform.Find(seat).GetComponent<Button_TC>();
            seatButton.OnUndo(netChips);
        }
        else if (GameObject.Find(seat).GetComponent<Button_TC>()) {
            Button_TC seatButton = GameObject.Find(seat).GetComponent<Button_TC>();
            seatButton.OnUndo(netChips);
        }
    }

    #region GroupUndo
    public void SendUndoGroupBetRequest(Dictionary<string, int> betArray) {
        int seatTotal, betSum = 0;
        if (betArray != null && betArray.Count > 0) {
            foreach (KeyValuePair<string, int> entry in betArray) {
                int chip = entry.Value;
                string seatNo = entry.Key;
                betSum += chip;
                // Every seat in the undo set must already be in seatBetDict, or the indexer
                // throws. A seat undone to 0 leaves the dictionary.
                seatTotal = seatBetDict[seatNo];
                seatTotal -= chip;
                seatBetDict[seatNo] = seatTotal;
                if (seatTotal == 0)
                    seatBetDict.Remove(seatNo);
                OnUndo(seatNo, seatTotal);
            }
        }
        // The sum of all undone chips goes back to balance in one step. Clear and Double are
        // disabled once no seat has chips.
        balance += betSum;
        inPlay -= betSum;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);
        GroupBtn_TC.RefreshInfoUI();
        if (seatBetDict.Count <= 0) {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }
    }
    #endregion

    /// <summary>
    /// Rebuilds the dictionary with keys 0, 1, 2 … in list order.
    /// </summary>
    void UpdateSpinHistory(List<GameUtil.SpinHistory> spinHistory) {
        spinHistoryDict.Clear();
        int index = 0;
        foreach (GameUtil.SpinHistory data in spinHistory) {
            spinHistoryDict.Add(index, data);
            index++;
        }
    }

    /// <summary>
    /// Sets the state directly, skipping ChangeState's entry actions. The countdown loop ends at
    /// its next check because STOP_COUNTDOWN is neither of its states.
    /// </summary>
    public void StopGame() {
        gameState = GameUtil.GameState.STOP_COUNTDOWN;
    }

    /// <summary>
    /// Returns the board to its start view: tab 0 open, no bets recorded, buttons cleared and the
    /// first chip selected.
    /// </summary>
    public void ClearGame() {
        ClearSpinHistory();
        tripleTabManager.ResetTabs();
        tripleTabManager.TabClicked(0);
        seatBetDict.Clear();
        ResetBetButtons();
        betChipsController.ResetChips();
        betChipsController.SelectChip(0);
    }

    public void ClearSpinHistory() {
        scoreCard.Reset();
        spinHistoryDict.Clear();
    }

    /// <summary>
    /// The chips are read from seatBetDict after each button is cleared. Clear and Double are
    /// disabled only when the total is 0, and this method does not enable them otherwise. Info is
    /// enabled in both cases.
    /// </summary>
    public void ResetBetButtons() {
        int seatsBet = 0;
        foreach (Button_TC button in betButtons) {
            button.Clear();
            if (seatBetDict.ContainsKey(button.seat)) {
                seatsBet += seatBetDict[button.seat];
            }
        }

        if (seatsBet <= 0) {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }
        EnableGameButtons(GameUtil.ButtonType.INFO, true);
    }
    #endregion

    /// <summary>
    /// The info objects live under infoLayer rather than under this GameObject, so they are
    /// destroyed here along with it.
    /// </summary>
    private void OnDestroy() {
        Destroy(betSlotInfoUI);
        Destroy(winSingleBetSlotInfoUI);
        Destroy(winDoubleBetSlotInfoUI);
        Destroy(winTripleBetSlotInfoRUI);

        Destroy(totalPlayInfoUI);
        Destroy(betSlotInfoRUI);
        Destroy(totalPlayInfoRUI);
    }
}
