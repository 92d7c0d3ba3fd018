/*
 * Runs the client side of one betting round for a game with ten Andar seats (A0–A9), ten Bahar
 * seats (B0–B9) and a hundred two-digit seats (00–99). ChangeState moves the UI through INITIATED,
 * COUNTDOWN, STOP_BETTING, SPINNING and SHOWING_RESULT, while the StartCountdown coroutine takes
 * one second off gameTime per tick. Bets are staged locally in seatBetDict, and balance and inPlay
 * change at once when a bet is placed. The staged bets reach the server as one array only when the
 * bet button is pressed. Server answers come in through the Update...Response methods. After a
 * lucky-number answer, WaitForGameOver holds until the timer reaches zero, then spins the wheel,
 * and SpinComplete shows the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using LitJson;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Aptitude;


/// <summary>
/// The attribute makes Unity add an AudioManager_DC_AB to the same GameObject, so the audioManager
/// getter below always has a component to return.
/// </summary>
[RequireComponent(typeof(AudioManager_DC_AB))]
public class GameDC_AB : MonoBehaviour, GameUtil.GameCentre
{
    /// <summary>
    /// Calls GetComponent on every access and caches nothing, so keep it out of per-frame loops.
    /// </summary>
    internal AudioManager_DC_AB audioManager
    {
        get { return GetComponent<AudioManager_DC_AB>(); }
    }

    /// <summary>
    /// Written by ChangeState and, without any UI side effects, by StopGame. PlayMusic stays silent
    /// while this is INITIATED. Every bet, clear, double, triple and rebet method does nothing
    /// unless this is COUNTDOWN.
    /// </summary>
    GameUtil.GameState gameState;

    [Header("Wheel Components")]
    public WheelController_DC_AB wheelController;
    
    [Header("Button Components")]

    public Sprite andarImg;
    public Sprite baharImg;
    public Sprite redImg;
    public Sprite greenImg;
    public Sprite redSelectedImg;
    public Sprite greenSelectedImg;
    public Sprite andarSelectedImg;
    public Sprite baharSelectedImg;
    public Sprite wonImg;
    public Sprite myNumberWonImg;

    [Space]
    public GameObject andarBetSlotPrefab;
    public GameObject baharBetSlotPrefab;
    public GameObject doubleBetSlotPrefabR;
    public GameObject doubleBetSlotPrefabG;

    [Space]
    public GameObject andarBetContainer;
    public GameObject baharBetContainer;
    public GameObject doubleBetContainer;
    [Space]
    
    [Header("Buttons")]
    public Button clearBtn;
    public Button repeatBtn;
    public Button doubleBtn;
    public Button infoBtn;
    public Button tripleUpBtn;
    public Button betBtn;

    [Space]
    public Sprite btnEnableSprite;
    [Space]
    public Button[] leftRandomButton;
    [Space]
    [Header("Bet Chips")]
    public BetChipController_DC_AB betChipsController;

    

    [Space]
    [Header("Timer Components")]

    [Range(0, 180)]
    public float gameTime;
    public int gameTimeLimit;
    /// <summary>
    /// Truncates toward zero, so 7.9 seconds reads as 7.
    /// </summary>
    public int gameTimeR
    {
        get { return (int)gameTime; }
    }

    public string gameName;
    public string gameNameR
    {
        get { return gameName; }
    }

    /// <summary>
    /// Set by InitGame. It goes into the print-history query and is matched against ticket.gameId
    /// in PrintTickets.
    /// </summary>
    public string gameID;
    /// <summary>
    /// Replaced by each init and reset response.
    /// </summary>
    public string spinID;
    /// <summary>
    /// Copied into every GameHistory built in LoadData.
    /// </summary>
    public string drawTime;
    /// <summary>
    /// LoadData compares it with ticket IDs for BETSAVED prints. UpdateBetSavedResponse has a
    /// parameter of the same name, which hides this field there.
    /// </summary>
    public string ticketID;

    [Space]
    public Color normalTimeColor;
    public Color lastChanceTimeColor;
    public Color noBetTimeColor;

    public Text timerTxt;
    public Image timerProgressBg;

    [Space]
    public Text inplayTxt;
    public Text winTxt;
    public Text balanceTxt;
    public Text roomIDTxt;
    public Text drawTimeTxt;

    [Space]
    [Header("StatusMsg")]
    public Text statusMsgTxt;
    public Animator statusBlinker;

    [Space]
    public ScoreCard_DC_AB scoreCard;

    public GameObject winFrameAnim;

   

    [Space]
    public GameObject buttonBlocker;

    [Space]
    [Header("Info Components")]
    public Transform infoLayer;
    public Windialog_DC_AB winDialog;
    public InfoPanel_DC_AB infoPanel;

    [Space]
    public GameObject betSlotInfoPrefab;
    public GameObject totalPlayInfoPrefab;
    public GameObject betSlotInfoRPrefab;
    public GameObject totalPlayInfoRPrefab;
    [Space]
    public GameObject insuffBalanceBox;
    public GameObject insuffBalanceBoxR;
    /// <summary>
    /// The two particle objects below are shown and moved by PlayWinPS (index 1 or 2).
    /// </summary>
    [HideInInspector]
    public GameObject section1WinPS;
    [HideInInspector]
    public GameObject section2WinPS;

    /// <summary>
    /// The six info panels here are built by InitSlotInfo under infoLayer and are destroyed
    /// explicitly in OnDestroy.
    /// </summary>
    public GameObject betSlotInfoUI
    {
        get;
        private set;
    }

    /// <summary>
    /// Static, so every instance shares it. The last InitSlotInfo to run decides which object it
    /// holds.
    /// </summary>
    public static GameObject totalPlayInfoUI
    {
        get;
        private set;
    }

    public GameObject betSlotInfoRUI
    {
        get;
        private set;
    }

    /// <summary>
    /// Unlike its siblings, this static property has a public setter, so other code can swap the
    /// panel object.
    /// </summary>
    public static GameObject totalPlayInfoRUI
    {
        get;
        set;
    }

    public GameObject winSingleBetSlotInfoUI
    {
        get;
        private set;
    }

    public GameObject winDoubleBetSlotInfoUI
    {
        get;
        private set;
    }

    /// <summary>
    /// Total chips staged on the board this round. Placing bets raises it and refunds lower it. A
    /// submit, a saved ticket or a clear sets it to 0.
    /// </summary>
    private int inPlay;
    /// <summary>
    /// Reads and writes GameController.Instance.playerBalance, so every change here alters the
    /// shared player balance. UpdateBalance only redraws it.
    /// </summary>
    public int balance
    {
        get
        {
            return GameController.Instance.playerBalance;
        }

        set
        {
            GameController.Instance.playerBalance = value;
        }
    }

    /// <summary>
    /// bonusSpin and bonusValue come from the init, lucky, bonus and reset responses. bonusValue is
    /// a payout multiplier and also the divisor when SHOWING_RESULT works out the stake from a win.
    /// </summary>
    public bool playerBonus;
    public bool bonusSpin;
    public int bonusValue;

    /// <summary>
    /// The per-section win breakdown stored by StartLuckyDraw and read once the spin completes.
    /// </summary>
    private GameUtil.TotalWinAmount winTotal;
   
    

    /// <summary>
    /// The total win stored by StartLuckyDraw. SHOWING_RESULT treats any value above 0 as a win.
    /// </summary>
    private int totalWinAmount;
    /// <summary>
    /// The two-character lucky number. Its first digit selects the Bahar seat, its second the Andar
    /// seat, and the whole string selects the grid cell.
    /// </summary>
    private string winNumer;

    #region Private
    /// <summary>
    /// Per-seat caps from the init response. Single seats are checked against the first and
    /// two-digit seats against the second.
    /// </summary>
    private int singleBetLimit;
    private int doubleBetLimit;
    #endregion

    /// <summary>
    /// Handles kept so a running coroutine can be stopped before a new one takes its place.
    /// </summary>
    private IEnumerator waitForGame;
    private IEnumerator countdownTimerCo;

    [Space]
    readonly object lock_ = new object();
    /// <summary>
    /// Keyed by position (0, 1, 2…) in the server's history list. Entry 0 sets the wheel's resting
    /// position at init.
    /// </summary>
    Dictionary<int, GameUtil.SpinHistory> spinHistoryDict = new Dictionary<int, GameUtil.SpinHistory>();
    [Space]
    internal static List<Button_DC_AB> betButtons = new List<Button_DC_AB>();
    /// <summary>
    /// Seat name to total chips staged this round, for example "A3" → 20 or "42" → 10. Entries are
    /// removed when they drop to 0, and the round is replaced wholesale on submit or rebet.
    /// </summary>
    public Dictionary<string, int> seatBetDict = new Dictionary<string, int>();
    /// <summary>
    /// A copy of the last submitted board, kept so Repeat can lay it down again. Its presence is
    /// what enables the Repeat button.
    /// </summary>
    public Dictionary<string, int> previousBetDict = new Dictionary<string, int>();
    [HideInInspector]
    private List<string> section2Slots = new List<string>();
    /// <summary>
    /// Ticket IDs for a claim-all print. A ticket's position in this list becomes its print index.
    /// </summary>
    public List<int> allClaimTickets = new List<int>();
   
    

    /// <summary>
    /// The state is assigned before the switch, so methods called from a case already see the new
    /// state. STOP_COUNTDOWN has no case: it only changes the state, which ends StartCountdown's
    /// loop.
    /// </summary>
    void ChangeState(GameUtil.GameState gameS)
    {
        this.gameState = gameS;

        switch (gameS)
        {
            // Builds a fresh table. Sounds are unmuted only for the cleanup at the start, and
            // PlayMusic is suppressed while in this state anyway.
            case GameUtil.GameState.INITIATED:
                audioManager.Mute(false);
                audioManager.StopWheelSpin();
                infoPanel.EnablePanel(false);
                betButtons.Clear();
                // A second init (after a reconnect) replaces the listeners instead of adding more.
                clearBtn.onClick.RemoveAllListeners();
                doubleBtn.onClick.RemoveAllListeners();
                repeatBtn.onClick.RemoveAllListeners();
                infoBtn.onClick.RemoveAllListeners();
                tripleUpBtn.onClick.RemoveAllListeners();
                betBtn.onClick.RemoveAllListeners();
                // Clear plays the UNDO sound after acting. The other buttons play BUTTON or
                // INFO_BTN.
                clearBtn.onClick.AddListener(() =>
                {
                    OnClearBtnClick();
                    PlayMusic(GameUtil.Music.UNDO);
                });
                doubleBtn.onClick.AddListener(() =>
                {
                    OnDoubleBtnClick();
                    PlayMusic(GameUtil.Music.BUTTON);
                });
                repeatBtn.onClick.AddListener(() =>
                {
                    OnRepeatBtnClick();
                    PlayMusic(GameUtil.Music.BUTTON);
                });
                infoBtn.onClick.AddListener(() =>
                {
                    OnInfoBtnClick();
                    PlayMusic(GameUtil.Music.INFO_BTN);
                });
                tripleUpBtn.onClick.AddListener(() =>
                {
                    OnTripleBtnClick();
                    PlayMusic(GameUtil.Music.BUTTON);
                });
                // The sound comes before the submit here, because OnBetBtnClick clears the board
                // as part of sending.
                betBtn.onClick.AddListener(() =>
                {

                    PlayMusic(GameUtil.Music.BUTTON);
                    OnBetBtnClick();
                });

                // Every action button stays off until COUNTDOWN enables INFO and bets start
                // enabling the rest.
                EnableGameButtons(GameUtil.ButtonType.BET, false);
                HideWinFrame();
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                EnableGameButtons(GameUtil.ButtonType.TRIPLE, false);

                // Rebuilds all three seat panels and the info panels, then resets chips and labels
                // to a round-zero display.
                wheelController.Reset();
                InitButtonPanels();
                EnableBlocker(true);
                scoreCard.Reset();
                betChipsController.ResetChips();
                betChipsController.SelectChip(0);
                InitSlotInfo();
                UpdateInPlayChips(0);
                UpdateWinChips(0);
                EnableWinLabel(false);
                winDialog.DisablePanel();
                UpdateBalance(balance);
                UpdateStatusMsg(string.Empty);
                // The audio manager is left muted when this case ends.
                audioManager.Mute(true);
                break;
            // Betting opens here.
            case GameUtil.GameState.COUNTDOWN:
                PlayMusic(GameUtil.Music.PLACE_BETS);
                // Runs after gameState is already COUNTDOWN, so the clear passes its state guard:
                // any staged inPlay goes back to balance and seatBetDict is emptied.
                SendClearRequest();
                EnableArrayBtn(GroupBtn_DC_AB.ButtonStateG.ENABLE);
                infoPanel.EnablePanel(false);
                ResetBetButtons();
                EnableBlocker(false);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                UpdateStatusMsg(Constants_DC_AB.PLACE_YOUR_CHIPS);
                break;
            // Closes betting: blocker on, seat inputs and group buttons off, and every action
            // button disabled except the ones already off.
            case GameUtil.GameState.STOP_BETTING:
                PlayMusic(GameUtil.Music.NO_MORE_BET);
                infoPanel.EnablePanel(false);
                EnableBlocker(true);
                DisableInputFields();
                EnableArrayBtn(GroupBtn_DC_AB.ButtonStateG.DISABLE);
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                EnableGameButtons(GameUtil.ButtonType.TRIPLE, false);
                UpdateStatusMsg(Constants_DC_AB.NO_MORE_PLAY);
                break;
            // Only clears the wheel highlight. The spin itself is started by StartLuckyDraw right
            // after this call.
            case GameUtil.GameState.SPINNING:
                wheelController.highlight.ResetResult();
                break;
            // Reached from SpinComplete. It reads winNumer, winTotal and totalWinAmount, which
            // StartLuckyDraw stored earlier.
            case GameUtil.GameState.SHOWING_RESULT:
                EnableWinLabel(true);
                scoreCard.ShowSpinHistory(spinHistoryDict);
                // For winNumer "47": andar is "7" and bahar is "4", so the lookups below find A7,
                // B4 and 47. A string shorter than two characters makes Substring throw.
                string andar = winNumer.Substring(1, 1);
                string bahar = winNumer.Substring(0, 1);
                string doubleBet = winNumer;
                GameObject objDouble = doubleBetContainer.transform.Find(doubleBet).gameObject;
                GameObject objAndar = andarBetContainer.transform.Find("A" + andar).gameObject;
                GameObject objBahar = baharBetContainer.transform.Find("B" + bahar).gameObject;
                // Offset added to the winning seat's world position so the info panel sits beside
                // it.
                Vector3 infoPos = new Vector3(20, 50, 0);

                if (winTotal.andarWin > 0)
                {
                    objAndar.GetComponent<Animator>().enabled = true;
                    objAndar.GetComponent<Animator>().StopPlayback();
                    objAndar.GetComponent<Animator>().Play("Win");
                    string playNoA = objAndar.GetComponent<Button_DC_AB>().seat;
                    // Integer division back to the stake: an Andar win of 180 with bonusValue 2
                    // gives 180 / 9 / 2 = 10.
                    int playForA = winTotal.andarWin / 9 / bonusValue;
                    if (GameController.Instance.betPriceMap.ContainsKey(playNoA.Length))
                    {
                        // Andar and Bahar share winSingleBetSlotInfoUI. When both sections win,
                        // the Bahar values, written second, are the ones left on screen.
                        winSingleBetSlotInfoUI.SetActive(true);
                        winSingleBetSlotInfoUI.transform.position = objAndar.transform.position + infoPos;
                        winSingleBetSlotInfoUI.transform.Find("NumberTxt").GetComponent<Text>().text = playNoA;
                        winSingleBetSlotInfoUI.transform.Find("PlayForTxt").GetComponent<Text>().text = playForA.ToString();
                        winSingleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.andarWin.ToString();
                    }   
                }
                else
                {
                    // A losing section still marks the drawn seat, using the "Lucky" animation
                    // instead of "Win".
                    objAndar.GetComponent<Animator>().enabled = true;
                    objAndar.GetComponent<Animator>().Play("Lucky");
                }

                if (winTotal.baharWin > 0)
                {
                    string playNoB = objBahar.GetComponent<Button_DC_AB>().seat;
                    // Same reverse calculation as for Andar: a Bahar win of 90 with bonusValue 1
                    // gives 90 / 9 / 1 = 10 chips played.
                    int playForB = winTotal.baharWin/9 / bonusValue;
                    objBahar.GetComponent<Animator>().enabled = true;
                    objBahar.GetComponent<Animator>().StopPlayback();
                    objBahar.GetComponent<Animator>().Play("Win");
                    if (GameController.Instance.betPriceMap.ContainsKey(playNoB.Length))
                    {
                        winSingleBetSlotInfoUI.SetActive(true);
                        winSingleBetSlotInfoUI.transform.position = objBahar.transform.position + infoPos;
                        winSingleBetSlotInfoUI.transform.Find("NumberTxt").GetComponent<Text>().text = playNoB;
                        winSingleBetSlotInfoUI.transform.Find("PlayForTxt").GetComponent<Text>().text = playForB.ToString();
                        winSingleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.baharWin.ToString();
                    }
                }
                else
                {
                    objBahar.GetComponent<Animator>().enabled = true;
                    objBahar.GetComponent<Animator>().Play("Lucky");
                }


                if(winTotal.doubleWin > 0)
                {
                    string playNoD = objDouble.GetComponent<Button_DC_AB>().seat;
                    // Grid seats divide by 90: a double win of 1800 with bonusValue 1 gives 20
                    // chips played.
                    int playForD = winTotal.doubleWin/90 / bonusValue;
                    objDouble.GetComponent<Animator>().enabled = true;
                    objDouble.GetComponent<Animator>().StopPlayback();
                    objDouble.GetComponent<Animator>().Play("Win");
                    // The nested first child is a winner marker. It is switched on here and off in
                    // the losing branch, so markers from earlier rounds are reset.
                    objDouble.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    objDouble.transform.GetChild(1).GetComponent<Text>().color = Color.black;

                    if (GameController.Instance.betPriceMap.ContainsKey(playNoD.Length))
                    {
                        winDoubleBetSlotInfoUI.SetActive(true);
                        winDoubleBetSlotInfoUI.transform.position = objDouble.transform.position + infoPos;
                        winDoubleBetSlotInfoUI.transform.Find("NumberTxt").GetComponent<Text>().text = playNoD;
                        winDoubleBetSlotInfoUI.transform.Find("PlayForTxt").GetComponent<Text>().text = playForD.ToString();
                        winDoubleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text = winTotal.doubleWin.ToString();

                    }
                }
                else
                {
                    objDouble.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                    objDouble.transform.GetChild(1).GetComponent<Text>().color = Color.black;
                    objDouble.GetComponent<Animator>().enabled = true;
                    objDouble.GetComponent<Animator>().Play("Lucky");
                }

                

                // The frame, dialog and win sound are driven by the overall total, separately from
                // the per-section panels above.
                if (totalWinAmount > 0)
                {
                    EnableWinFrame();
                    EnableWinLabel(true);
                    wheelController.ShowWinAnim(true);
                    UpdateStatusMsg(Constants_DC_AB.YOU_WIN);

                    PlayMusic(GameUtil.Music.WIN);
                    winDialog.SetWinData(totalWinAmount, winTotal);
                }
                else
                {
                    UpdateStatusMsg(Constants_DC_AB.GOOD_LUCK_NEXT);
                    wheelController.ShowWinAnim(false);
                }

                // The table is unlocked for browsing: the blocker is hidden, the header's
                // close-game button is enabled and Info turns back on.
                buttonBlocker.gameObject.SetActive(false);
                Aptitude.UIManager.Instance.header.GetComponent<Header>().EnableCloseGameBtn(true);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                break;
        }
    }

    /// <summary>
    /// Hides itself again after four seconds.
    /// </summary>
    void EnableWinFrame()
    {
        winFrameAnim.SetActive(true);
        // Invoke looks the method up by its string name, so renaming HideWinFrame would make this
        // call silently do nothing.
        Invoke("HideWinFrame", 4f);
    }

    void HideWinFrame()
    {
        winFrameAnim.SetActive(false);
    }

    #region ButtonState
    /// <summary>
    /// Searches the scene on each call and reaches only active GroupBtn_DC_AB objects.
    /// </summary>
    public void EnableArrayBtn(GroupBtn_DC_AB.ButtonStateG state)
    {
        GroupBtn_DC_AB[] allObject = UnityEngine.Object.FindObjectsOfType<GroupBtn_DC_AB>();

        foreach (GroupBtn_DC_AB arrayBtn in allObject)
        {
            arrayBtn.UpdateState(state);
        }
    }

    /// <summary>
    /// Locks the per-seat input field on every seat registered in betButtons.
    /// </summary>
    internal void DisableInputFields()
    {
        foreach (Button_DC_AB seatButton in betButtons)
        {
            seatButton.DisableInputField();
        }
    }
    #endregion

    void EnableBlocker(bool enable)
    {
        buttonBlocker.SetActive(enable);
    }

    /// <summary>
    /// Entry point: stores the game ID, then rebuilds the table through the INITIATED state.
    /// </summary>
    public void InitGame(string gID)
    {
        this.gameID = gID;
        ChangeState(GameUtil.GameState.INITIATED);
    }

    /// <summary>
    /// Builds the three seat panels, then wires the random-bet buttons as section 2, then fills the
    /// pool those buttons draw from.
    /// </summary>
    void InitButtonPanels()
    {
        InitAndarBetContainer();
        InitBaharBetContainer();
        InitDoubleBetContainer();
        InitRandomBetUI(leftRandomButton, 2);
        InitSec2BetSlots();
    }

    /// <summary>
    /// Rebuilds the ten Andar seats from scratch.
    /// </summary>
    public void InitAndarBetContainer()
    {
        foreach (Transform child in andarBetContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so until then the old children sit
            // beside the new ones under the same names.
            Destroy(child.gameObject);
        }

        // Prefab child layout, also used by the Bahar and grid builders: child 0 is a hidden
        // marker, child 1 the seat number, and child 2 the chip amount, which starts blank.
        for (int i = 0; i < 10; i++)
        {
            GameObject aImg = Instantiate(andarBetSlotPrefab);
            aImg.transform.SetParent(andarBetContainer.transform);
            aImg.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            aImg.GetComponent<Button_DC_AB>().buttonSection = Button_DC_AB.ButtonSection.ANDAR;
            aImg.GetComponent<Button_DC_AB>().InitButton();
            aImg.GetComponent<Button_DC_AB>().DisableInputField();
            aImg.GetComponent<Image>().sprite = andarImg;
            aImg.GetComponent<Animator>().enabled = false;  
            // The Animator stays off until SHOWING_RESULT turns it on to play "Win" or "Lucky".
            aImg.transform.GetChild(0).gameObject.SetActive(false);
            aImg.transform.GetChild(1).GetComponent<Text>().text = i.ToString();
            aImg.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
            // The GameObject name and the seat string must match, because UpdateChipsOnSeat and
            // OnUndo find seats with GameObject.Find(seat).
            aImg.name = "A" + i.ToString();
            aImg.GetComponent<Button_DC_AB>().seat = "A" + i.ToString();
        }
    }

    /// <summary>
    /// Same construction as the Andar panel, using the B prefix and the Bahar sprite.
    /// </summary>
    public void InitBaharBetContainer()
    {
        foreach (Transform child in baharBetContainer.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject aImg = Instantiate(baharBetSlotPrefab);
            aImg.transform.SetParent(baharBetContainer.transform);
            aImg.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            aImg.GetComponent<Button_DC_AB>().buttonSection = Button_DC_AB.ButtonSection.BAHAR;
            aImg.GetComponent<Button_DC_AB>().InitButton();
            aImg.GetComponent<Button_DC_AB>().DisableInputField();
            aImg.GetComponent<Image>().sprite = baharImg;
            aImg.GetComponent<Animator>().enabled = false;
            aImg.transform.GetChild(0).gameObject.SetActive(false);
            aImg.transform.GetChild(1).GetComponent<Text>().text = i.ToString();
            aImg.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
            aImg.name = "B" + i.ToString();
            aImg.GetComponent<Button_DC_AB>().seat = "B" + i.ToString();

        }
    }

    /// <summary>
    /// Builds the 100 grid seats 00–99 in a checkerboard of red and green.
    /// </summary>
    public void InitDoubleBetContainer()
    {
        foreach (Transform child in doubleBetContainer.transform)
        {
            Destroy(child.gameObject);

        }
        // The flag flips at every multiple of ten. It is "red" for 0–9, 20–29 and so on, and empty
        // for 10–19, 30–39 and so on.
        string strColor = string.Empty;

        for (int i = 0; i < 100; i++)
        {

            // The flag picks which parity is red. With "red" set, even cells are green (00 green,
            // 01 red). With it empty, even cells are red (10 red, 11 green).
            if (i % 10 == 0)
                strColor = strColor == string.Empty ? "red" : string.Empty;

            GameObject bet = null;

            if (strColor == string.Empty)
            {
                if (i % 2 == 0)
                {
                    // Only red cells set redBtn. Green cells keep the prefab's default.
                    bet = Instantiate(doubleBetSlotPrefabR);
                    bet.GetComponent<Button_DC_AB>().redBtn = true;
                    bet.GetComponent<Image>().sprite = redImg;
                    bet.transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 0, 255, 255);
                }

                else
                {
                    bet = Instantiate(doubleBetSlotPrefabG);
                    bet.GetComponent<Image>().sprite = greenImg;
                     bet.transform.GetChild(1).GetComponent<Text>().color = new Color32(50, 200, 50, 255);
                }
            }
            else
            {
                if (i % 2 == 0)
                {
                    bet = Instantiate(doubleBetSlotPrefabG);
                    bet.GetComponent<Image>().sprite = greenImg;
                    bet.transform.GetChild(1).GetComponent<Text>().color = new Color32(50, 200, 50, 255);
                }

                else
                {
                    bet = Instantiate(doubleBetSlotPrefabR);
                    bet.GetComponent<Button_DC_AB>().redBtn = true;
                    bet.GetComponent<Image>().sprite = redImg;
                    bet.transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 0, 255, 255);
                }
            }

            bet.transform.SetParent(doubleBetContainer.transform);
            bet.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            bet.GetComponent<Button_DC_AB>().buttonSection = Button_DC_AB.ButtonSection.DOUBLE;
            bet.GetComponent<Button_DC_AB>().InitButton();
            bet.GetComponent<Button_DC_AB>().DisableInputField();
            bet.transform.GetChild(0).gameObject.SetActive(false);
            bet.transform.GetChild(1).GetComponent<Text>().text = i.ToString();
            bet.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
            bet.transform.GetChild(1).GetComponent<Outline>().enabled = true;
            // The D2 format gives two-digit names such as "07", which match winNumer and the seats
            // built in the Bahar and row/column code.
            bet.name = i.ToString("D2");
            bet.GetComponent<Button_DC_AB>().seat = i.ToString("D2");
        }
    }

    /// <summary>
    /// Creates six info panels from their prefabs, each inactive, under infoLayer and at unit
    /// scale.
    /// </summary>
    public void InitSlotInfo()
    {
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

        // The two totalPlayInfo panels are written to static properties, which any other instance
        // also sees.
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
    /// Index 1 uses section1WinPS, index 2 uses section2WinPS, and any other index does nothing.
    /// </summary>
    public void PlayWinPS(Transform parent, int index)
    {
        switch (index)
        {
            case 1:
                section1WinPS.SetActive(true);
                section1WinPS.transform.position = parent.transform.position;
                // The object is moved onto parent's position first and reparented afterwards.
                // Assigning transform.parent keeps its world position, and the scale is reset
                // after the move.
                section1WinPS.transform.parent = this.transform;
                section1WinPS.transform.localScale = new Vector3(1, 1, 1);
                break;
            case 2:
                section2WinPS.SetActive(true);
                section2WinPS.transform.position = parent.transform.position;
                section2WinPS.transform.parent = this.transform;
                section2WinPS.transform.localScale = new Vector3(1, 1, 1);
                break;
        }
    }

    /// <summary>
    /// GameObject.Find matches active objects only and returns the first one found with that name.
    /// </summary>
    public GameObject GetSeatBySeatNo(string seatNo)
    {
        return GameObject.Find(seatNo);
    }

    
    #region RandomBet
    /// <summary>
    /// Every button in the array calls RandBet with the given section and its own
    /// RandomButton_DC_AB count.
    /// </summary>
    void InitRandomBetUI(Button[] randButtons, int section)
    {
        for (int i = 0; i < randButtons.Length; i++)
        {
            // The per-iteration local gives each lambda its own button. Capturing i directly would
            // leave every listener with its final value.
            Button button = randButtons[i];
            randButtons[i].onClick.AddListener(() =>
            {
                PlayMusic(GameUtil.Music.BUTTON);
                
                RandBet(section, button.GetComponent<RandomButton_DC_AB>().totalButtons, button);
            });
        }
    }

    

    /// <summary>
    /// Turns GenRandomBet's result into a status message. Exceptions are reported through OnError
    /// inside GenRandomBet.
    /// </summary>
    public void RandBet(int section, int randomChip, Button button)
    {
        GameUtil.RandomBet randB = GenRandomBet(section, randomChip, OnError);
        bool show = false;
        bool partial = false;
        switch (randB)
        {
            case GameUtil.RandomBet.FULL:
                show = true;
                break;
            case GameUtil.RandomBet.PARTIAL:
                show = true;
                partial = true;
                break;
            case GameUtil.RandomBet.NONE:
                show = false;
                break;
        }
        // PARTIAL and NONE both show the not-enough-points message. FULL shows nothing here.
        if (!show || partial)
        {
            UpdateStatusMsg(Constants_DC_AB.NOT_ENOUGH_POINTS);
        }
    }

	/// <summary>
	/// Validates, then draws chip distinct seats from a copy of section2Slots. Each seat is priced
	/// at the selected chip, and seats are kept while the running total fits balance plus the
	/// stakes already in this section, because those stakes are refunded. Example: 5 seats at 10
	/// each with balance 30 and nothing staged gives totals 10, 20, 30, 40 and 50, so three bets
	/// are built, the total of 50 exceeds 30 and the result is PARTIAL.
	/// </summary>
	public GameUtil.RandomBet GenRandomBet(int section, int chip, Action<Exception> onError)
    {
        int singleBetAmount = 0;
        // Holds only the affordable bets, which SendRandomBetRequest then applies.
        ISFSArray bets = new SFSArray();
        int prevRandBets = 0;
        int funds = 0;
        try
        {
            // Throws NotEnoughCoinsException when not even one seat is affordable. funds and
            // singleBetAmount then stay 0, so FULL is returned after OnError has shown its
            // message.
            ValidateRandBet(section, chip);
            List<string> section2BetSlots = null;
            List<string> randomSection2BetSlots = new List<string>();
            int noOfSection2Slots = 0;

            // Only section 2 fills the list. The random buttons are wired with section 2.
            if (section == 2)
            {
                noOfSection2Slots = section2Slots.Count;
                section2BetSlots = new List<string>(section2Slots);
            }

            // Seats in this section that already hold chips. SendRandomBetRequest wipes them and
            // refunds their total before the new random bets go down.
            List<string> slotsWithPlayedChips = new List<string>();
            foreach (string seat in section2BetSlots)
            {
                if (seatBetDict.ContainsKey(seat))
                {
                    prevRandBets += seatBetDict[seat];
                    slotsWithPlayedChips.Add(seat);
                }
            }

            // Random.Range with int bounds excludes the maximum, and each picked seat is removed,
            // so no seat is drawn twice. Asking for more seats than the pool holds ends in an
            // index exception, which the catch below handles.
            for (int i = 0; i < chip; i++)
            {
                int idx = UnityEngine.Random.Range(0, section2BetSlots.Count);
                string seat = section2BetSlots[idx];
                randomSection2BetSlots.Add(seat);
                section2BetSlots.Remove(seat);
            }

            // The running total grows by one chip per seat whether or not that seat fits, so once
            // a seat is unaffordable every later one is too.
            foreach (string seat in randomSection2BetSlots)
            {
                singleBetAmount += betChipsController.curSelectedChip;
                if (singleBetAmount <= (balance + prevRandBets))
                {
                    SFSObject bet = new SFSObject();
                    bet.PutText("seat", seat);
                    bet.PutInt("bet", betChipsController.curSelectedChip);
                    bets.AddSFSObject(bet);
                }
            }

            // Recorded after the bets are built. The returned result compares the full total
            // against this figure.
            funds = balance + prevRandBets;
            SendRandomBetRequest(section, bets, prevRandBets, slotsWithPlayedChips); 
        }
        catch (Exception e)
        {
            onError(e);
        }

        // The outcome is judged on the total for all picked seats against the funds before they
        // were paid. FULL means every seat was affordable, and PARTIAL means some bets were built
        // but not all.
        if (singleBetAmount <= funds)
        {
            return GameUtil.RandomBet.FULL;
        }
        else if (bets.Count > 0)
        {
            return GameUtil.RandomBet.PARTIAL;
        }


        return GameUtil.RandomBet.NONE;
    }
    #endregion

    /// <summary>
    /// Appends "00" through "99" to section2Slots, using the same D2 naming as the grid seats.
    /// </summary>
    private void InitSec2BetSlots()
    {
        
        for (int i = 0; i < 100; i++)
        {
           section2Slots.Add(i.ToString("D2"));
        }
    }

    /// <summary>
    /// Only MaxLimitReachedException gets its own message. Every other exception, including lookup
    /// or parse failures, is shown as not enough points.
    /// </summary>
    public void OnError(Exception e)
    {
        if (e is GameUtil.MaxLimitReachedException)
        {
            UpdateStatusMsg(Constants_DC_AB.MAX_LIMIT_REACHED);
            Aptitude.UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_DC_AB.MAX_LIMIT_REACHED);
        }
        else
        {
            UpdateStatusMsg(Constants_DC_AB.NOT_ENOUGH_POINTS);
            Aptitude.UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_DC_AB.NOT_ENOUGH_POINTS);
        }
    }

    /// <summary>
    /// Enabling also swaps in the enabled sprite. Disabling only clears interactable and leaves the
    /// current sprite.
    /// </summary>
    public void EnableGameButtons(GameUtil.ButtonType buttonType, bool enable)
    {
        switch (buttonType)
        {
            case GameUtil.ButtonType.BET:
                if (enable)
                    betBtn.GetComponent<Image>().sprite = btnEnableSprite;
                betBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.CLEAR:
                if (enable)
                    clearBtn.GetComponent<Image>().sprite = btnEnableSprite;
                clearBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.REPEAT:
                if(enable)
                    repeatBtn.GetComponent<Image>().sprite = btnEnableSprite;
                repeatBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.DOUBLE:
                if(enable)
                    doubleBtn.GetComponent<Image>().sprite = btnEnableSprite;
                doubleBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.TRIPLE:
                if(enable)
                    tripleUpBtn.GetComponent<Image>().sprite = btnEnableSprite;
                tripleUpBtn.interactable = enable;
                break;
            case GameUtil.ButtonType.INFO:
                if (enable)
                    infoBtn.GetComponent<Image>().sprite = btnEnableSprite;                    
                infoBtn.interactable = enable;
                break;
        }
    }

    /// <summary>
    /// The clear refunds inPlay to balance only during COUNTDOWN.
    /// </summary>
    void OnClearBtnClick()
    {
        SendClearRequest();
    }

    void OnDoubleBtnClick()
    {
        SendDoubleRequest(OnError);
    }

    void OnRepeatBtnClick()
    {
        SendRebetRequest(OnError);
    }

    void OnInfoBtnClick()
    {
        infoPanel.EnablePanel(true);
    }

    /// <summary>
    /// Sends every staged bet, then clears the board with betClr true. That zeroes inPlay without
    /// refunding it, because those chips now belong to the submitted bet.
    /// </summary>
    void OnBetBtnClick()
    {
        SendAllBetRequest();
        SendClearRequest(true);
    }
    public void OnTripleBtnClick()
    {
        SendTripleRequest(OnError);
    }


    /// <summary>
    /// Display only. The inPlay field is not touched.
    /// </summary>
    void UpdateInPlayChips(int data)
    {
        inplayTxt.text = data.ToString();
    }
    
    void UpdateWinChips(int data)
    {
        winTxt.text = data.ToString();
    }
    /// <summary>
    /// Unity's bool conversion skips the write when the text component is missing or destroyed.
    /// </summary>
    void UpdateNextSpinTxt(string data)
    {
        if (drawTimeTxt)
        {
            drawTimeTxt.text = data;
        }
    }

    /// <summary>
    /// Hides or shows the win text. UpdateChipsOnSeat hides it whenever a seat changes.
    /// </summary>
    void EnableWinLabel(bool enable)
    {
        winTxt.enabled = enable;
    }

    /// <summary>
    /// Updates the local label if it exists and always forwards the value to UIManager for the
    /// header.
    /// </summary>
    void UpdateBalance(int data)
    {
        if (balanceTxt)
        {
            balanceTxt.text = data.ToString();
        }

        Aptitude.UIManager.Instance.UpdateBalance(data);
    }

    /// <summary>
    /// Inserts "AB" at the middle of the ID: "1234" becomes "12AB34" and "12345" becomes "12AB345"
    /// (middle is 5 / 2 = 2).
    /// </summary>
    public void UpdateRoomID(string roomid)
    {
        if (roomid.Length >= 2)
        {
            int middle = roomid.Length / 2;
            string head = roomid.Substring(0, middle);
            string tail = roomid.Substring(middle, roomid.Length - middle);
            roomid = head + "AB" + tail;

        }
        else
        {
            // IDs shorter than two characters get "AB" appended, so "7" becomes "7AB" and an empty
            // ID becomes just "AB".
            roomid += "AB";
        }

        if (roomIDTxt)
        {
            roomIDTxt.text = roomid;
        }
    }

    /// <summary>
    /// An empty message hides the blinker and leaves the old text in place underneath.
    /// </summary>
    public void UpdateStatusMsg(string msg)
    {
        if (msg != string.Empty)
        {
            statusMsgTxt.text = msg;
            Blink(true);
        }
        else
        {
            Blink(false);
        }
    }

    /// <summary>
    /// Activating the object before Play is needed, because an Animator on an inactive object does
    /// not play.
    /// </summary>
    public void Blink(bool enable)
    {
        if (enable)
        {
            statusBlinker.gameObject.SetActive(true);
            statusBlinker.Play("StatusBlinker");
        }
        else
        {
            statusBlinker.gameObject.SetActive(false);
        }
    }

    #region LuckyWin
    /// <summary>
    /// Checks once per frame until the countdown reaches zero, so a result that arrives early still
    /// waits for the timer before the wheel spins.
    /// </summary>
    IEnumerator WaitForGameOver(string lucky, int winAmount, GameUtil.TotalWinAmount totalWin, bool hasWin, int balance)
    {

        // Nothing but StartCountdown lowers gameTime. If that coroutine stops while time is left,
        // this loop keeps waiting.
        while (gameTime > 0)
        {
            yield return null;
        }
        if (hasWin)
        {
            UpdateWinChips(winAmount);
        }
        else
        {
            winTxt.text = string.Empty;
        }
        // Must be set before StartLuckyDraw, because SHOWING_RESULT reads winNumer once the spin
        // completes.
        winNumer = lucky;
        StartLuckyDraw(lucky, winAmount, totalWin);
    }

    /// <summary>
    /// Stores the win figures for SHOWING_RESULT, enters SPINNING to clear the highlight, and then
    /// asks the wheel to land on winNum.
    /// </summary>
    private void StartLuckyDraw(string winNum, int winAmount, GameUtil.TotalWinAmount totalW)
    {
        winTotal = totalW;
        totalWinAmount = winAmount;
        ChangeState(GameUtil.GameState.SPINNING);
        wheelController.StartSpin(winNum, bonusSpin, bonusValue);
    }

    /// <summary>
    /// Called when the wheel finishes, and moves the table to SHOWING_RESULT.
    /// </summary>
    internal void SpinComplete()
    {
        ChangeState(GameUtil.GameState.SHOWING_RESULT);
    }
    #endregion
  
    #region Music
    /// <summary>
    /// Every sound request passes through here, so nothing plays while the table is being built.
    /// </summary>
    public void PlayMusic(GameUtil.Music music)
    {
        if (gameState != GameUtil.GameState.INITIATED)
        {
            audioManager.PlayMusic(music);
        }
    }
    #endregion
  
    #region requests_response_methods  
    /// <summary>
    /// The server has already deducted the amount. This method mirrors the deduction locally and
    /// reports it.
    /// </summary>
    public void UpdateAdjustPointResponse(int data)
    {
        // The server has deducted the amount. If balance alone covers it, it is taken directly.
        // Otherwise it is taken after the pending bets are cleared back into balance.
        if (balance >= data)
        {
            balance -= data;
        }
        else
        {
            // SendClearRequest refunds staged chips only in COUNTDOWN. Example: balance 50, inPlay
            // 30, a deduction of 70 during countdown gives 80 after the refund, then 10.
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, "Insufficient Balance..\nContact admin.");
            SendClearRequest();
            balance -= data;
        }
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been deducted from your balance.");
    }

    /// <summary>
    /// Adds the transferred amount to the shared balance, then redraws it and reports it.
    /// </summary>
    public void UpdateTransferPointResponse(int data)
    {
        balance += data;
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been added to your balance.");
    }
   

    /// <summary>
    /// The balance parameter hides the property here. UpdateBalance shows the server's figure and
    /// passes it to UIManager, but playerBalance itself is not written in this method.
    /// </summary>
    public void UpdateInitResponse(int balance, int inplay, string roomID, int gTime, string rules, int singleBetL, int doubleBetL, int tripleBetL, bool powerSpinM, int powerSpinV, List<GameUtil.SpinHistory> spinHistory, bool gameStarted, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        // Only the single and double limits are kept. The triple limit and the rules text are not
        // stored.
        this.singleBetLimit = singleBetL;
        this.doubleBetLimit = doubleBetL;
        this.gameTime = gTime;
        int i = 0;
        // History is rebuilt from scratch, keyed 0, 1, 2… in the server's order.
        spinHistoryDict.Clear();
        foreach (GameUtil.SpinHistory single in spinHistory)
        {
            string lucky = single.luckyNo;
            spinHistoryDict.Add(i, single);

            // Entry 0, the first in the server's list, sets where the wheel rests at join.
            if (i == 0)
            {
                wheelController.SetWinPos(lucky);
            }

            i++;
        }
        scoreCard.ShowSpinHistory(spinHistoryDict);

        // A player who joins with 5 seconds or less left goes straight to STOP_BETTING. Otherwise
        // COUNTDOWN clears and opens the board.
        if (gameTime <= 5)
        {
            ChangeState(GameUtil.GameState.STOP_BETTING);
        }
        else
        {
            ChangeState(GameUtil.GameState.COUNTDOWN);
        }

        // Shows the server's balance, again through the parameter that hides the property.
        UpdateBalance(balance);
        UpdateRoomID(roomID);
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        UpdateInPlayChips(inplay);
        bonusSpin = powerSpinM;
        // Without power spin the multiplier is 1, which keeps the divisions in SHOWING_RESULT
        // valid.
        bonusValue = bonusSpin ? powerSpinV : 1;
        UpdateBalance(balance);
        // Started after the state change so the coroutine's loop condition sees COUNTDOWN or
        // STOP_BETTING. With gameTime at 0 the loop never runs.
        countdownTimerCo = StartCountdown();
        StartCoroutine(countdownTimerCo);
    }

    /// <summary>
    /// Stores the bonus, fixes up the balance on a win, replaces the spin history, and starts a
    /// single WaitForGameOver for this result.
    /// </summary>
    public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, GameUtil.TotalWinAmount totalWinValue, List<GameUtil.SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV)
    {
        bonusSpin = powerSpinM;
        // A bonus value of 0 is mapped to 1, so the win-to-stake divisions in SHOWING_RESULT never
        // divide by zero.
        bonusValue = powerSpinV == 0 ? 1 : powerSpinV;
        // A win brings the server's balance, which still holds the chips left on the board.
        if (hasWin)
        {
            balance = bal - inPlay;
        }
		UpdateSpinHistory(spinHistory);
		// A repeated lucky response replaces the pending wait instead of stacking a second spin.
		if(waitForGame != null)
        {
            StopCoroutine(waitForGame);
        }
        waitForGame = WaitForGameOver(luckyNumber, winAmount, totalWinValue, hasWin, bal);
        StartCoroutine(waitForGame);
    }

    public void UpdateCheckNetworkResponse(string cmd, SFSObject obj)
    {
    }

    public void UpdateBettingResponse(ISFSObject dt, int bal, int betInplay)
    {
    }

    public void UpdateDoubleResponse(int bal, int betInplay, ISFSArray seatsChipsDoubeArr)
    {
    }

    /// <summary>
    /// Takes the server's balance and in-play figures, then wipes history, stakes, seat views and
    /// chip selection.
    /// </summary>
    public void UpdateClearResponse(int bal, int betInplay)
    {
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
        ClearGame();
    }

    public void UpdateStopResponse(string cmd, SFSObject obj)
    {
    }

    /// <summary>
    /// Stores powerValue as given. Unlike UpdateLuckyResponse, it does not map 0 to 1.
    /// </summary>
    public void UpdateBonusResponse(bool powerMode, int powerValue)
    {
        bonusSpin = powerMode;
        bonusValue = powerValue;
    }

    /// <summary>
    /// Starts a new round. It stops the old countdown, saves the finished board for Repeat, resets
    /// views and the timer, enters COUNTDOWN, and only then runs the new countdown coroutine.
    /// </summary>
    public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        // A new enumerator is required because a finished or stopped one cannot be restarted.
        if (countdownTimerCo != null)
        {
            StopCoroutine(countdownTimerCo);
        }
        countdownTimerCo = StartCountdown();
        UpdateBalance(balance);
        // The snapshot is taken before ChangeState(COUNTDOWN) and the Clear below empty
        // seatBetDict. Taken later, Repeat would have nothing to lay down.
        if (seatBetDict.Count > 0)
        {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> entry in seatBetDict)
            {
                previousBetDict.Add(entry.Key, entry.Value);
            }
        }
        // Clears every seat view. CLEAR and DOUBLE are switched off only if no stakes remain in
        // seatBetDict.
        ResetBetButtons();
        winSingleBetSlotInfoUI.SetActive(false);
        winDoubleBetSlotInfoUI.SetActive(false);
        UpdateRoomID(roomID);
        gameTime = gTime;

        if (gameTime > 0)
        {
        }
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        // Clears GameController's lagProcessed flag at the start of each round.
        GameController.Instance.lagProcessed = false;
        // Entering COUNTDOWN runs SendClearRequest, which refunds any inPlay still held and
        // empties seatBetDict.
        ChangeState(GameUtil.GameState.COUNTDOWN);
        UpdateBonusResponse(powerM, powerV);
        wheelController.ShowBonusOnReset();
        // Any stakes still in the dictionary are dropped here.
        seatBetDict.Clear();
        UpdateInPlayChips(this.inPlay);
        // Stopping an enumerator that has not started is harmless. The fresh one then starts with
        // the state already COUNTDOWN.
        StopCoroutine(countdownTimerCo);
        StartCoroutine(countdownTimerCo);
    }

    public void UpdateHistoryResponse(string cmd, SFSObject obj)
    {
    }

    /// <summary>
    /// A ticket ID of "0" means the save failed. Either way, the server balance is shown and the
    /// staged board is emptied with inPlay set to 0.
    /// </summary>
    public void UpdateBetSavedResponse(GameUtil.GameHistory ticketData, int balance, string ticketID, string nextSpinHis)
    {
        // Compares the parameter, not the field of the same name, which is left unchanged.
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_DC_AB.TICKET_SAVED_FAILED);
        }
        else
        {
            UpdateStatusMsg(Constants_DC_AB.TICKET_SAVED);
            if (GameController.Instance.printTicket)
            {
                UIManager.Instance.printJob.CreateData(ticketData, GameUtil.PrintType.BETSAVED, 0);
            }

        }

        // This is the balance parameter, so the display changes but playerBalance is not written.
        UpdateBalance(balance);
        seatBetDict.Clear();
        inPlay = 0;
        UpdateInPlayChips(inPlay);
    }

    /// <summary>
    /// "0" marks an invalid claim. On success the balance is updated, matching tickets are printed
    /// if printing is on, and an open history panel is refreshed.
    /// </summary>
    public void UpdateClaimTicketResponse(string ticketID, int bal)
    {
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_DC_AB.INVALID_CLAIM);
        }
        else
        {
            // Staged chips are taken out of the server's figure: bal 500 with inPlay 40 stores
            // 460.
            balance = bal - inPlay;
            UpdateBalance(balance);

            UpdateStatusMsg(Constants_DC_AB.TICKET_CLAIMED);
            
            // Prints every history entry whose ticketId text equals the claimed ID. The history
            // comes from GameController.gameHistory, which LoadData fills.
            if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
            {
                foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                {
                    if (ticket.ticketId.ToString() == ticketID)
                    {
                        UIManager.Instance.printJob.CreateData(ticket, GameUtil.PrintType.CLAIM, 0);
                    }
                }
            }
            
            // An open info panel reloads its history so the claimed ticket shows its new status.
            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.GetComponent<InfoPanel_DC_AB>().OnHistoryClicked(true);
            }

        }
    }

    /// <summary>
    /// Only reports the new auto-claim setting. No state is stored here.
    /// </summary>
    public void UpdateAutoClaimResponse(bool autoClaim)
    {
        if (autoClaim)
        {
            UpdateStatusMsg("AUTO CLAIM ENABLED");
        }
        else
        {
            UpdateStatusMsg("AUTO CLAIM DISABLED");
        }
    }

    /// <summary>
    /// Unlike single claims, claim-all printing first fetches fresh history over HTTP. LoadData
    /// then prints the tickets listed in allClaimTickets.
    /// </summary>
    public void UpdateClaimTodayTicketResponse(int bal)
    {
        // The fetch starts only when both print flags are on. The balance update below runs in any
        // case.
        if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
        {
            PrintTicketsREST(GameUtil.PrintType.ALL_CLAIM);
        }
        // The same bal - inPlay adjustment as in the other ticket responses, so staged chips stay
        // off the shown balance.
        balance = bal - inPlay;
        UpdateBalance(balance);
        UpdateStatusMsg(Constants_DC_AB.ALL_TICKETS_CLAIMED);
        
        if (infoPanel.gameObject.activeSelf)
        {
            infoPanel.OnHistoryClicked(true);
        }
    }

    public void UpdateNotClaimedResponse(string cmd, SFSObject obj)
    {
    }

    /// <summary>
    /// "0" means the cancel failed. Otherwise the refunded balance is applied and matching tickets
    /// are printed with the CANCEL type.
    /// </summary>
    public void UpdateDeleteResponse(string tid, int bal)
    {
        if (tid == "0")
        {
            UpdateStatusMsg(Constants_DC_AB.TICKET_CANCEL_FAILED);
        }
        else
        {
            // Staged chips are kept out of the refunded balance, as in the claim responses.
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_DC_AB.TICKET_CANCELED);
            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.GetComponent<InfoPanel_DC_AB>().OnHistoryClicked(true);
            }
            
            // Needs both printTicket and printCancelTicket, and prints every history entry whose
            // ID text equals tid.
            if (GameController.Instance.printTicket && GameController.Instance.printCancelTicket)
            {
                foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                {
                    if (ticket.ticketId.ToString() == tid)
                    {
                        UIManager.Instance.printJob.CreateData(ticket, GameUtil.PrintType.CANCEL, 0);
                    }
                }
            }            

        }
        Debug.Log(balance);
        Debug.Log(tid + " delete ticket");
    }

    /// <summary>
    /// Applies the server's per-seat totals to the board, then shows the server's balance and
    /// in-play figures.
    /// </summary>
    public void UpdateRebetResponse(ISFSArray seatsChipsArr, int bal, int betInplay)
    {
        if (seatsChipsArr != null && seatsChipsArr.Count > 0)
        {
            foreach (SFSObject item in seatsChipsArr)
            {
                string card = item.GetText("seat");
                int chip = item.GetInt("bet");
                UpdateChipsOnSeat(card, chip);
                // Remove then Add replaces the entry without a duplicate-key exception. An indexer
                // assignment would do the same.
                seatBetDict.Remove(card);
                seatBetDict.Add(card, chip);
            }
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);

    }

    public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay)
    {
    }

    /// <summary>
    /// Like the rebet response, it then refreshes the group-button info panels.
    /// </summary>
    public void UpdateBetArrResponse(ISFSArray bets, int betInplay, int bal)
    {
        if (bets != null && bets.Count > 0)
        {
            foreach (SFSObject item in bets)
            {
                int chip = item.GetInt("bet");
                string seat = item.GetText("seat");
                UpdateChipsOnSeat(seat, chip);
                seatBetDict.Remove(seat);
                seatBetDict.Add(seat, chip);
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
        // Static call, so every group button updates its totals from the new board.
        GroupBtn_DC_AB.RefreshInfoUI();
    }

    /// <summary>
    /// Each item carries the seat's remaining total after undo. A total of 0 leaves the seat out of
    /// the dictionary.
    /// </summary>
    public void UpdateClrMbResponse(ISFSArray undobets, int bal, int betInplay)
    {
        if (undobets != null && undobets.Count > 0)
        {
            foreach (SFSObject item in undobets)
            {
                int chip = item.GetInt("bet");
                string seat = item.GetText("seat");
                UpdateChipsOnSeat(seat, chip);
                seatBetDict.Remove(seat);
                // Zero entries are never stored, so seatBetDict.Count below counts only seats that
                // still hold chips.
                if (chip > 0)
                {
                    seatBetDict.Add(seat, chip);
                }
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
        GroupBtn_DC_AB.RefreshInfoUI();
        // With the board empty there is nothing to clear or double.
        if (seatBetDict.Count <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);            
        }

        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    /// <summary>
    /// Same replace-per-seat pattern for the server's random bets, followed by the server's
    /// figures.
    /// </summary>
    public void UpdateRandomBetResponse(ISFSArray randomBets, int bal, int betInplay)
    {
        if (randomBets != null && randomBets.Count > 0)
        {
            foreach (SFSObject item in randomBets)
            {
                int chip = item.GetInt("bet");
                string seat = item.GetText("seat");
                UpdateChipsOnSeat(seat, chip);
                seatBetDict.Remove(seat);
                seatBetDict.Add(seat, chip);
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    public void UpdatePaySlipResponse(string cmd, SFSObject obj)
    {
    }

    /// <summary>
    /// If the server reports nothing in play, the board is cleared, which refunds any local inPlay
    /// during COUNTDOWN.
    /// </summary>
    public void UpdateBetResponse(int bal, int betInplay)
    {
        if (betInplay  > 0)
        {

        }
        else
        {
            SendClearRequest();
        }
    }

    public void UpdateBetNotSavedResponse()
    {
    }

    /// <summary>
    /// Locks input at once. The state itself changes through StartCountdown.
    /// </summary>
    public void UpdateStopBettingResponse()
    {
        EnableBlocker(true);
    }
    #endregion

    /// <summary>
    /// Each tick waits first and then takes one second off. Example starting at 8: 7, 6, then 5
    /// enters STOP_BETTING, then 4 through 0, and 0 enters STOP_COUNTDOWN, which ends the loop.
    /// </summary>
    public IEnumerator StartCountdown()
    {
        while (gameTime > 0 && (gameState == GameUtil.GameState.COUNTDOWN || gameState == GameUtil.GameState.STOP_BETTING))
        {
            // The first second passes before any decrement, so the caller must already have drawn
            // the starting time.
            yield return new WaitForSeconds(1f);

            UpdateGameTimer(1, false);

            // Fires only when the time lands exactly on 5, which whole-second steps from a
            // whole-number start always do.
            if (gameTime <= 5 && gameTime == 5)
            {
                ChangeState(GameUtil.GameState.STOP_BETTING);

            }
            // The loop condition then fails, since STOP_COUNTDOWN is neither COUNTDOWN nor
            // STOP_BETTING, and the coroutine ends.
            if (gameTime <= 0)
            {
                ChangeState(GameUtil.GameState.STOP_COUNTDOWN);

            }
        }
    }

    /// <summary>
    /// Subtracts seconds, clamps at 0 and optionally redraws. hide true changes the time without
    /// touching the display.
    /// </summary>
    public void UpdateGameTimer(int seconds, bool hide)
    {
        // Guards the subtraction and clamp as one step against concurrent callers.
        lock (lock_)
        {
            gameTime -= seconds;
            if (gameTime < 0)
            {
                gameTime = 0;
            }
            // The redraw happens inside the lock, so the value shown is the one just stored.
            if (!hide)
                UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        }
    }

    /// <summary>
    /// Formats the time, picks the colour band and sets the progress bar fill.
    /// </summary>
    void UpdateTimer(float secs, GameUtil.TimeFormat timeFormat)
    {
        switch (timeFormat)
        {
            case GameUtil.TimeFormat.MIN_SEC:
                float minutes = Mathf.Floor(secs / 60);
                float seconds = secs - (minutes * 60);
                timerTxt.text = minutes.ToString("00") + ":" + seconds.ToString("00");
                break;
            case GameUtil.TimeFormat.SEC:
                // The "00" format rounds the float, pads to two digits and does not cap: 7 becomes
                // "07" and 120 stays "120".
                timerTxt.text = secs.ToString("00");
                break;
        }

		// Above 5 and up to 15 seconds uses the last-chance colour. 5 seconds or less uses the
		// no-bet colour, matching the STOP_BETTING threshold.
		if (secs <= 15 && secs > 5)
        {
            timerTxt.color = lastChanceTimeColor;
            timerProgressBg.color = lastChanceTimeColor;
        }
        else if (secs <= 5)
        {
            timerTxt.color = noBetTimeColor;
            timerProgressBg.color = noBetTimeColor;
        }
        else if (secs > 15)
        {
            timerTxt.color = normalTimeColor;
            timerProgressBg.color = normalTimeColor;
        }
        // The fill rises as time runs out: 90 s gives 0, 45 s gives 0.5 and 0 s gives 1.
        timerProgressBg.fillAmount = 1 - (secs / 90);
        
    }   

    /// <summary>
    /// Builds a GET query with the user name, gameID, today's date and the current UTC time, then
    /// hands the request to LoadData.
    /// </summary>
    void PrintTicketsREST(GameUtil.PrintType pType)
    {
        // Local midnight today as milliseconds since 1970. The same value is sent as both the from
        // and to date, selecting one day.
        DateTime epochStart = new DateTime(1970, 1, 1);
        DateTime todayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan diff = todayDate - epochStart;
        string todayEpoch = diff.TotalMilliseconds.ToString("####");

        // The invariant culture keeps the timestamp format the same on every device locale.
        string strUTCTime = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
       
        string url = "http://203.0.113.10/game_api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameID + "&fromDate=" + todayEpoch + "&toDate=" + todayEpoch + "&time=" + strUTCTime;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www, pType));
    }

    /// <summary>
    /// Returns the body once the request is done. LoadData only calls it after waiting for
    /// completion.
    /// </summary>
    private string jsonData(WWW url)
    {
        if (url.isDone)
        {
            return url.text;
        }
        else
        {
            return "not loaded";
        }
    }
    /// <summary>
    /// Waits for the response, parses a JSON array of tickets, replaces GameController's history
    /// with it, and prints according to pType.
    /// </summary>
    IEnumerator LoadData(WWW url, GameUtil.PrintType pType)
    {
        while (!url.isDone)
        {
            yield return null;
        }
        string data = jsonData(url);

        JsonData history = JsonMapper.ToObject(data);

        // History is replaced wholesale before parsing, so a parse failure partway through leaves
        // it partly filled.
        GameController.Instance.gameHistory.Clear();
        for (int i = 0; i < history.Count; i++)
        {      
            int tId = (int)history[i]["ticketId"];
            int pCs = (int)history[i]["playedChips"];
            int wCs = (int)history[i]["winChips"];
            bool claimedd = (bool)history[i]["claimed"];
            int gameIdd = (int)history[i]["gameId"];
            // Fractional fields may arrive as an int or a double, so IsDouble picks the matching
            // cast. A direct cast of the wrong kind would throw.
            double comm = history[i]["galrilixPoints"].IsDouble ? (double)history[i]["galrilixPoints"] : (int)history[i]["galrilixPoints"];
            string LN = (string)history[i]["luckyNo"];
            int PSV = (int)history[i]["bonusSpinVal"];
            string dTime = drawTime;
            string ticketTime = (string)history[i]["ticketTime"];
            bool canceled = (bool)history[i]["cancelled"];
            bool hasBonus = (bool)history[i]["bonusSpin"];
            List<GameUtil.Bets> Bets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> BetsRow = new List<GameUtil.Bets>();
            List<GameUtil.Bets> BetsCell = new List<GameUtil.Bets>();
            List<GameUtil.GroupBets> groupBets = new List<GameUtil.GroupBets>();
            // The game ID gets "DC" inserted at its midpoint: 1234 becomes "12DC34".
            string id = gameIdd.ToString();
            int middle = id.Length / 2;
            string head = id.Substring(0, middle);
            string tail = id.Substring(middle, id.Length - middle);
            id = head + "DC" + tail;
            // Bets are split by seat length into three lists, each sorted for printing.
            for (int j = 0; j < history[i]["bets"].Count; j++)
            {
                string seat = (string)history[i]["bets"][j]["seatNo"];          
                int chips = (int)history[i]["bets"][j]["chips"];
                double prize = history[i]["bets"][j]["prize"].IsDouble ? (double)history[i]["bets"][j]["prize"] : (int)history[i]["bets"][j]["prize"];
                GameUtil.Bets bet = new GameUtil.Bets(seat, chips, prize);
                
               
                    // Seats of any other length are left out of every list.
                    if (seat.Length == 1)
                        Bets.Add(bet);
                    else if (seat.Length == 2)
                        BetsRow.Add(bet);
                    else if (seat.Length == 3)
                        BetsCell.Add(bet);
                
            }
            Bets.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y)
            {
                return x.seatNo.Substring(1, 1).CompareTo(y.seatNo.Substring(1, 1));
            });
            BetsRow.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y)
            {               
                    return x.seatNo.CompareTo(y.seatNo);              
            });
            BetsCell.Sort(delegate (GameUtil.Bets x, GameUtil.Bets y)
            {                
                    return x.seatNo.CompareTo(y.seatNo);             
            });
            // Group bets are kept in the order the server sent them.
            for (int j = 0; j < history[i]["groupBets"].Count; j++)
            {            
                string groupType = (string)history[i]["groupBets"][j]["group"];
                string seatNo = (string) history[i]["groupBets"][j]["seatNo"];
                int groupChip = (int)history[i]["groupBets"][j]["chips"];
                double groupPrize = history[i]["groupBets"][j]["prize"].IsDouble ? (double)history[i]["groupBets"][j]["prize"] : (int)history[i]["groupBets"][j]["prize"];
                GameUtil.GroupBets groupBet = new GameUtil.GroupBets(groupType, seatNo, groupChip, groupPrize);
                groupBets.Add(groupBet);             
            }
            GameUtil.GameHistory gh = new GameUtil.GameHistory(pCs, wCs, id, claimedd, tId, Bets,BetsRow,BetsCell, LN, PSV, this.drawTime, ticketTime, canceled, comm, groupBets);
            GameController.Instance.gameHistory.Add(gh);
        }
        // BETSAVED prints the ticket matching the ticketID field. AUTO_CLAIM prints this game's
        // tickets, and ALL_CLAIM prints those listed in allClaimTickets.
        if (GameController.Instance.printTicket)
        {
            if (pType == GameUtil.PrintType.BETSAVED)
            {
                foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                {
                    if (ticket.ticketId.ToString() == ticketID)
                    {
                        UIManager.Instance.printJob.CreateData(ticket, pType, 0);
                    }                    
                }
            }
            else if (pType == GameUtil.PrintType.AUTO_CLAIM)
            {
                PrintTickets(pType);
            }
            else if (pType == GameUtil.PrintType.ALL_CLAIM)
            {
                PrintAllTickets(pType);

            }
        }
    }

    /// <summary>
    /// Prints tickets whose gameId equals this table's gameID.
    /// </summary>
    void PrintTickets(GameUtil.PrintType pType)
    {
        int index = 0;
        foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
        {
            if (ticket.gameId == gameID)
            {
                UIManager.Instance.printJob.CreateData(ticket, pType, index);
                
                // The index counts matches only, so the printed tickets are numbered 0, 1, 2… with
                // no gaps.
                index++;
            }

        }
    }

    /// <summary>
    /// Walks allClaimTickets in order and prints each matching history entry.
    /// </summary>
    void PrintAllTickets(GameUtil.PrintType pType)
    {
        for (int t = 0; t < allClaimTickets.Count; t++)
        {
            foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
            {
                
                if (ticket.ticketId == allClaimTickets[t])
                {
                    // The print index is the ticket's position in allClaimTickets, not a count of
                    // the tickets actually found.
                    UIManager.Instance.printJob.CreateData(ticket, pType, t);
                }

            }
        }
    }

    #region SendRequest

    /// <summary>
    /// Sends a claim for a numeric ticket ID, or shows the invalid-claim message without sending
    /// anything.
    /// </summary>
    public void SendClaimRequest(string data)
    {
        // A long holds IDs larger than an int. TryParse returns false for empty or non-numeric
        // text, which leads to the else branch.
        long ticketNo;
        if (long.TryParse(data, out ticketNo))
        {
            Debug.Log("Ticket claim request sent");
            SFSObject obj = new SFSObject();            
            // Non-numeric text is rejected with the empty string.
            obj.PutLong("ticket_id", ticketNo);
            obj.PutUtfString("cmd", "claim_ticket");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", obj);
        }
        else
        {
            UpdateStatusMsg(Constants_DC_AB.INVALID_CLAIM);
        }
    }

    /// <summary>
    /// Saves the board for Repeat, then sends every staged seat and amount in one "bet" request.
    /// </summary>
    public void SendAllBetRequest()
    {       
        // An empty board leaves the previous snapshot untouched but still sends an empty bets
        // array.
        if (seatBetDict.Count > 0)
        {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> entry in seatBetDict)
            {
                previousBetDict.Add(entry.Key, entry.Value);
            }
        }


        // Sends each seat's total staged chips, not the individual chip clicks.
        ISFSArray btArr = new SFSArray();

        foreach (KeyValuePair<string, int> entry in seatBetDict)
        {
            ISFSObject bt = new SFSObject();
            bt.PutText("seat", entry.Key);
            bt.PutInt("bet", entry.Value);
            btArr.AddSFSObject(bt);            
        }

        ISFSObject dt = new SFSObject();
        dt.PutSFSArray("bets", btArr);
        dt.PutUtfString("cmd", "bet");
       SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", dt);
    }

    /// <summary>
    /// Hides the win label and redraws the seat named seatNo with its total.
    /// </summary>
    void UpdateChipsOnSeat(string seatNo, int chip)
    {

        EnableWinLabel(false);
		// Looks the seat up by name. If no active object has that name, Find returns null and the
		// GetComponent call throws.
		if (GameObject.Find(seatNo).GetComponent<Button_DC_AB>())
		{
			Button_DC_AB seat = GameObject.Find(seatNo).GetComponent<Button_DC_AB>();
            seat.ValueUpdates(chip, false);
        }

    }

    /// <summary>
    /// Adds the selected chip to a seat. Validation runs before any change, so a throw leaves
    /// balance, inPlay and the board as they were.
    /// </summary>
    public void SendBetRequest(string seat, Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                int singleBetAmount = betChipsController.curSelectedChip;
                // Checks the chip against balance and the seat's new total against its limit.
                ValidateSingleBet(singleBetAmount, seat);
                inPlay += singleBetAmount;
                balance -= singleBetAmount;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

                // Example: 20 already on "42" plus a chip of 10 stores and shows 30.
                int chips = 0;
                if (seatBetDict.ContainsKey(seat))
                {
                    chips = seatBetDict[seat];
                }
                chips += betChipsController.curSelectedChip;
                seatBetDict[seat] = chips;
                UpdateChipsOnSeat(seat, chips);
            }
            catch (Exception e)
            {
				Debug.Log(e.ToString() + ">>>> " + e.StackTrace);
                onError(e);
            }
        }
    }
	
	/// <summary>
	/// Sets a seat to an absolute amount instead of adding to it.
	/// </summary>
	public void SendBetRequest(string seat,int currentBet, Action<Exception> onError)
	{
		if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {			
                // Only the increase is validated: 20 already staged with currentBet 50 checks 30.
                ValidateSingleBet(currentBet - (seatBetDict.ContainsKey(seat) ? seatBetDict[seat] : 0), seat);
                // The old stake is refunded and the new one charged, so 20 → 50 costs 30 net.
                if (seatBetDict.ContainsKey(seat))
                {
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
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
	}

    /// <summary>
    /// Adds the selected chip to all ten seats in one row or column of the grid. name is the row or
    /// column digit.
    /// </summary>
    public void SendBetArrayRequest(bool row, string name, Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                int totalCost = 0;
                int chips = betChipsController.curSelectedChip;
                string seat = null;

                // Validates all ten seats before any is touched, so a throw leaves the board
                // unchanged.
                ValidateMultiBet(row, name);
                for (int i = 0; i < 10; i++)
                {
                    seat = null;
                    // For name "3", a row gives seats 30–39 and a column gives 03, 13 … 93.
                    if (row)
                    {
                        seat = (i + (Convert.ToInt32(name) * 10)).ToString("D2");
                    }
                    else
                    {
                        seat = ((i * 10) + Convert.ToInt32(name)).ToString("D2");
                    }

                    chips = betChipsController.curSelectedChip;
                    if (seatBetDict.ContainsKey(seat))
                    {
                        chips += seatBetDict[seat];
                    }

                    UpdateChipsOnSeat(seat, chips);
                    seatBetDict[seat] = chips;
                    // Each seat costs one chip, so the total is 10 × chip, the amount
                    // ValidateMultiBet checked against balance.
                    totalCost += betChipsController.curSelectedChip;
                }
                balance -= totalCost;
                inPlay += totalCost;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                GroupBtn_DC_AB.RefreshInfoUI();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
    }

    /// <summary>
    /// Applies a random bet locally. It wipes and refunds this section's previous stakes, then
    /// stakes each generated seat within its limit.
    /// </summary>
    public void SendRandomBetRequest(int section, ISFSArray betArray, int prevRandBets, List<string> prevBetSeatList)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {                
            // Old seats are wiped only when there are new bets to place.
            if (betArray.Count > 0)
            {
                foreach (string seat in prevBetSeatList)
                {
                    seatBetDict.Remove(seat);
                    UpdateChipsOnSeat(seat, 0);
                }
            }

            ISFSObject data = new SFSObject();
            data.PutSFSArray("bets", betArray);
            data.PutInt("section", section);
            data.PutUtfString("cmd", "randomBet");

            // prevRandBets is refunded here, before the new total is charged below.
            balance += prevRandBets;
            inPlay -= prevRandBets;            

            int totalBet = 0;
            bool maxLimitEpceeded = false;

            if (betArray != null && betArray.Count > 0)
            {
                foreach (SFSObject item in betArray)
                {
                    bool limitCheck = false;
                    int chip = item.GetInt("bet");
                    string seat = item.GetText("seat");

                    // Random seats are all two-digit, so they are checked against doubleBetLimit.
                    // An over-limit seat is skipped and only flagged.
                    switch (seat.Length)
                    {
                        case 1:
                            if (chip > singleBetLimit)
                                limitCheck = true;
                            break;
                        case 2:
                            if (chip > doubleBetLimit)
                                limitCheck = true;
                            break;
                    }
                    
                    if (!limitCheck)
                    {
                        seatBetDict[seat] = chip;
                        UpdateChipsOnSeat(seat, chip);
                        totalBet += chip;
                    }
                    else
                    {
                        // A skipped seat adds nothing to totalBet, so it is not charged.
                        maxLimitEpceeded = limitCheck;
                    }


                    
                }

            }

            balance -= totalBet;
            inPlay += totalBet;
            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);

            if (maxLimitEpceeded)
            {
                UpdateStatusMsg(Constants_DC_AB.MAX_LIMIT_REACHED);
            }
           
        }
    }

    /// <summary>
    /// Doubles staged seats in seatBetDict's enumeration order for as long as the running total of
    /// current stakes stays within balance. Example: balance 50 with stakes 20, 20, 20 gives totals
    /// 20, 40, 60, so two seats double, 40 is charged, and 60 &gt; 50 shows not enough points.
    /// </summary>
    public void SendDoubleRequest(Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateDoubleBet();
                int chipsRequired = 0;
                List<string> seatKey = new List<string>();
                // The doubling cost equals the current stake, so the running sum of stakes is the
                // running cost.
                foreach (KeyValuePair<string, int> entry in seatBetDict)
                {
                    chipsRequired += entry.Value;
                    if (chipsRequired <= balance)
                    {
                        seatKey.Add(entry.Key);
                    }

                }
                Debug.Log("chipsRequired after: " + chipsRequired);
                int totalDoubleChips = 0;
                bool maxLimitEpceeded = false;
                // seatKey is a separate list, which allows seatBetDict to be written while it is
                // walked.
                foreach (string seat in seatKey)
                {
                    bool limitCheck = false;
                    int chips = 0;
                    if (seatBetDict.ContainsKey(seat))
                    {
                        chips = seatBetDict[seat];
                    }

                    int doubledChips = chips * 2;
                    Debug.Log("doubledChips: " + doubledChips);
                    // The limit here depends on seat.Length alone, so a seat such as "A3" is
                    // checked against doubleBetLimit. ValidateSingleBet instead classes it as
                    // single.
                    switch (seat.Length)
                    {
                        case 1:
                            if (doubledChips > singleBetLimit)
                                limitCheck = true;
                            break;
                        case 2:
                            if (doubledChips > doubleBetLimit)
                                limitCheck = true;
                            break;
                    }
                    if (!limitCheck)
                    {
                        UpdateChipsOnSeat(seat, doubledChips);
                        seatBetDict[seat] = doubledChips;
                        // Only the added half is charged: a 20 stake becomes 40 and costs 20.
                        totalDoubleChips += chips;
                    }
                    else
                    {
                        maxLimitEpceeded = limitCheck;
                    }
                }                

                Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);
                // Reports a shortfall when not every seat could be doubled. The affordable ones
                // have still been doubled above.
                if (chipsRequired > balance)
                {
                    UpdateStatusMsg(Constants_DC_AB.NOT_ENOUGH_POINTS);
                }

                if (maxLimitEpceeded)
                {
                    UpdateStatusMsg(Constants_DC_AB.MAX_LIMIT_REACHED);
                }
                balance -= totalDoubleChips;
                inPlay += totalDoubleChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

            }
            catch (Exception e)
            {                
                onError(e);
            }
        }
    }

    /// <summary>
    /// Triples staged seats while the running extra cost, twice each stake, stays within balance.
    /// Example: balance 50 with stakes 10 and 20 gives totals 20, then 60, so only the first seat
    /// becomes 30, at a cost of 20.
    /// </summary>
    public void SendTripleRequest(Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateTripleBet();
                SFSObject dt = new SFSObject();
                dt.PutUtfString("cmd", "triple");
                int chipsRequired = 0;
                List<string> seatKey = new List<string>();
                // Each seat's cost is the two extra stakes needed to reach triple.
                foreach (KeyValuePair<string, int> entry in seatBetDict)
                {
                    chipsRequired += entry.Value * 2;
                    if (chipsRequired <= balance)
                    {
                        seatKey.Add(entry.Key);
                    }

                }
                Debug.Log("chipsRequired after: " + chipsRequired);
                int totalTripledChips = 0;
                bool maxLimitEpceeded = false;
                foreach (string seat in seatKey)
                {
                    bool limitCheck = false;
                    int chips = 0;
                    if (seatBetDict.ContainsKey(seat))
                    {
                        chips = seatBetDict[seat];
                    }

                    // Same limit choice as doubling: seat.Length 1 uses singleBetLimit and length
                    // 2 uses doubleBetLimit.
                    int tripledChips = chips * 3;
                    Debug.Log("tripledChips: " + tripledChips);
                    switch (seat.Length)
                    {
                        case 1:
                            if (tripledChips > singleBetLimit)
                                limitCheck = true;
                            break;
                        case 2:
                            if (tripledChips > doubleBetLimit)
                                limitCheck = true;
                            break;
                    }
                    if (!limitCheck)
                    {
                        UpdateChipsOnSeat(seat, tripledChips);
                        seatBetDict[seat] = tripledChips;
                        // Charges only the added amount, chips × 2, matching the running cost
                        // above.
                        totalTripledChips += chips * 2;
                    }
                    else
                    {
                        maxLimitEpceeded = limitCheck;
                    }
                }


                Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);
                if (chipsRequired > balance)
                {
                    UpdateStatusMsg(Constants_DC_AB.NOT_ENOUGH_POINTS);
                }

                if (maxLimitEpceeded)
                {
                    UpdateStatusMsg(Constants_DC_AB.MAX_LIMIT_REACHED);
                }
                balance -= totalTripledChips;
                inPlay += totalTripledChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

            }
            catch (Exception e)
            {                
                onError(e);
            }
        }
    }

    /// <summary>
    /// Replaces the current board with the last submitted one. It refunds current stakes, lays
    /// previousBetDict and charges its total.
    /// </summary>
    public void SendRebetRequest( Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateRebet();
                int prevChips = 0;
                int rebetChips = 0;
                List<string> seatKey = new List<string>();
                // Collects the keys first so the dictionary can be written afterwards without
                // changing it mid-enumeration.
                foreach (KeyValuePair<string, int> entry in seatBetDict)
                {
                    prevChips += entry.Value;
                    seatKey.Add(entry.Key);
                }
                foreach (string seat in seatKey)
                {
                    seatBetDict[seat] = 0;
                    UpdateChipsOnSeat(seat, 0);
                }
                // Example: 30 staged and 40 previously bet gives balance + 30, then − 40, and
                // inPlay ends at 40.
                balance += prevChips;
                inPlay -= prevChips;

                seatBetDict.Clear();
                // Seats are redrawn one by one. Seats in the current board but not the previous
                // one were already zeroed above.
                foreach (KeyValuePair<string, int> entry in previousBetDict)
                {
                    int prevChip = entry.Value;
                    string seat = entry.Key;
                    UpdateChipsOnSeat(seat, prevChip);
                    seatBetDict[seat] = prevChip;
                    rebetChips += prevChip;
                }
                balance -= rebetChips;
                inPlay += rebetChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                // Repeat can be used once per snapshot. Clears and resets turn it back on while a
                // snapshot exists.
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
            }
            catch (Exception e)
            {                
                onError(e);
            }
        }
    }
    #endregion

    #region ValidateBet
    /// <summary>
    /// Throws NotEnoughCoinsException if the added amount alone exceeds balance. It throws
    /// MaxLimitReachedException if the seat's new total exceeds its limit.
    /// </summary>
    private void ValidateSingleBet(int bet, string seat)
    {
        int totalBetAmount = bet;

        // Only the added bet is compared with balance, because chips already on the seat have been
        // paid for.
        if (totalBetAmount > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
        // Example: 30 staged on "42" plus a bet of 20 gives a total of 50, checked against
        // doubleBetLimit.
        if (seatBetDict.ContainsKey(seat))
        {
            totalBetAmount += seatBetDict[seat];
        }
            // Andar and Bahar seats (A0-A9, B0-B9) are single seats; the numbers 00-99 are double.
            switch (char.IsDigit(seat[0]) ? seat.Length : 1)
            {
                case 1:
                    if (totalBetAmount > singleBetLimit)
                    {
                        throw new GameUtil.MaxLimitReachedException();
                    }
                    break;
                case 2:
                    if (totalBetAmount > doubleBetLimit)
                    {
                        throw new GameUtil.MaxLimitReachedException();
                    }
                    break;
            }


    }    

    /// <summary>
    /// Throws only when not even one of the requested random seats is affordable. It makes its own
    /// random draw, which cannot change the result, since every seat costs the same chip.
    /// </summary>
    public void ValidateRandBet(int section, int randBetChip)
    {
        List<string> section2BetSlots = null;
        List<string> randomSection2BetSlots = new List<string>();
        if (section == 2)
        {
            section2BetSlots = new List<string>(section2Slots);
        }
        int prevRandBets = 0;

        // Stakes already in the section count as funds, because SendRandomBetRequest refunds them
        // before charging.
        foreach (string seat in section2BetSlots)
        {
            if (seatBetDict.ContainsKey(seat))
            {
                prevRandBets += seatBetDict[seat];
            }
        }

        // Kept as a separate draw from GenRandomBet's. Only how many seats are affordable matters
        // here, not which ones.
        for (int i = 0; i < randBetChip; i++)
        {
            int idx = UnityEngine.Random.Range(0, section2BetSlots.Count);
            string seat = section2BetSlots[idx];
            randomSection2BetSlots.Add(seat);
            section2BetSlots.Remove(seat);
        }


        // Example: chip 10 with 25 available lets 2 of 3 seats through, so no exception is thrown.
        int totalBet = 0;
        int totalValidBetSeats = 0;
        foreach (string seat in randomSection2BetSlots)
        {
            totalBet += betChipsController.curSelectedChip;

            if (totalBet <= (balance + prevRandBets))
            {
                totalValidBetSeats++;
            }
        }


        // Zero affordable seats happens when the first chip already exceeds the available funds,
        // or when no seats were drawn.
        if (totalValidBetSeats <= 0)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    /// <summary>
    /// Checks that ten chips fit the balance and that each of the ten row or column seats stays
    /// within its limit.
    /// </summary>
    public void ValidateMultiBet(bool row, string seatName)
    {
       int totalChips = betChipsController.curSelectedChip * 10; 
        
        string seat = null;

        // The balance check covers all ten seats at once, so the per-seat checks below see only
        // the limits.
        if (totalChips > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }

        //validate max limits
        for (int i = 0; i < 10; i++)
        {
            // Uses the same row and column mapping as SendBetArrayRequest, so the seats checked
            // are exactly the seats staked.
            int chips = betChipsController.curSelectedChip;
            seat = null;
            if (row)
            {
                seat = (i + (Convert.ToInt32(seatName) * 10)).ToString("D2");
            }
            else
            {
                seat = ((i * 10) + Convert.ToInt32(seatName)).ToString("D2");
            }

            try
            {
                ValidateSingleBet(chips, seat);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                throw e;
            }
        }
    }

    /// <summary>
    /// Passes when there is at least one staged seat whose running total fits the balance. An empty
    /// board or an unaffordable first seat throws.
    /// </summary>
    public void ValidateDoubleBet()
    {
        int chipsRequired = 0;
        List<string> seatKey = new List<string>();
        foreach (KeyValuePair<string, int> entry in seatBetDict)
        {
            chipsRequired += entry.Value;
            if (chipsRequired <= balance)
            {
                seatKey.Add(entry.Key);
            }

        }

        
        // A running sum that stays within balance always includes the first seat, so this fails
        // only when that first seat is unaffordable or the board is empty.
        if (seatKey.Count <= 0)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }
    /// <summary>
    /// Sums stakes once, not twice, so it can pass where SendTripleRequest then finds no affordable
    /// seat and only shows the shortfall.
    /// </summary>
    public void ValidateTripleBet()
    {
        int chipsRequired = 0;
        List<string> seatKey = new List<string>();
        foreach (KeyValuePair<string, int> entry in seatBetDict)
        {
            chipsRequired += entry.Value;
            if (chipsRequired <= balance)
            {
                seatKey.Add(entry.Key);
            }

        }

        if (seatKey.Count <= 0)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }
    
    /// <summary>
    /// Example: balance 10 with 30 staged and 40 previously bet passes, since 40 ≤ 10 + 30.
    /// </summary>
    public void ValidateRebet()
    {
        int prevChips = 0;
        foreach (KeyValuePair<string, int> entry in seatBetDict)
        {
            prevChips += entry.Value;
        }
        int rebetChips = 0;
        foreach (KeyValuePair<string, int> entry in previousBetDict)
        {
            rebetChips += entry.Value;
        }

        // The stakes now on the board are refunded before the previous round's are laid down.
        if (rebetChips > balance + prevChips)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }

    }
	#endregion

    /// <summary>
    /// Empties the staged board and seat views during COUNTDOWN. betClr true means the bets were
    /// just submitted, so inPlay is dropped without a refund. False refunds inPlay to balance.
    /// </summary>
    public void SendClearRequest(bool betClr = false)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            // After a submit the chips stay deducted, because they now belong to the sent bet.
            if (betClr)
            {
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }
            else
            {
                // A plain clear gives back everything staged: balance 100 with inPlay 30 becomes
                // 130.
                balance += inPlay;
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }
            
            seatBetDict.Clear();
            foreach (Button_DC_AB singleButton in betButtons)
            {
                singleButton.Clear();
            }

            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            // Repeat is offered whenever a previous board is saved.
            if (previousBetDict.Count > 0)
            {
                EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            }
            else
            {
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
            }
        }
    }

    /// <summary>
    /// Undoes the last chip on one seat and refunds it. It has no state check, unlike the other bet
    /// methods.
    /// </summary>
    public void SendClearSingleBetRequest(int lastBet, string seat)
    {

        balance += lastBet;
        inPlay -= lastBet;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);

        // A lastBet of 0 only redraws balance and inPlay. A positive value needs the seat in
        // seatBetDict, or the lookup throws KeyNotFoundException.
        if (lastBet > 0)
        {
            int netChips = seatBetDict[seat];
            netChips -= lastBet;
            seatBetDict[seat] = netChips;
            // Example: 30 staged with an undo of 10 leaves 20. Reaching exactly 0 removes the
            // entry, keeping zero stakes out of the dictionary.
            if (netChips == 0)
                seatBetDict.Remove(seat);
            OnUndo(seat, netChips);
        }

    }

    /// <summary>
    /// Passes the seat's remaining total to its view. The seat is found by object name, like in
    /// UpdateChipsOnSeat.
    /// </summary>
    private void OnUndo(string seat, int netChips)
    {
        if (GameObject.Find(seat).GetComponent<Button_DC_AB>())
        {
            Button_DC_AB seatButton = GameObject.Find(seat).GetComponent<Button_DC_AB>();
            seatButton.OnUndo(netChips);
        }

    }

    /// <summary>
    /// Undoes a group bet given as seat → chips to remove. Each seat is reduced, and the total is
    /// refunded after the loop.
    /// </summary>
    public void SendUndoGroupBetRequest(Dictionary<string, int> betArray)
    {
        int chips;
        int totalChipsUndo = 0;
        if (betArray != null && betArray.Count > 0)
        {
            foreach (KeyValuePair<string, int> entry in betArray)
            {    
                int status = entry.Value;
                string seat = entry.Key;
                totalChipsUndo += status;
                // Every seat must already be staged, or this lookup throws before the refund below
                // runs.
                chips = seatBetDict[seat];
                chips -= status;
                seatBetDict[seat] = chips;
                if (chips == 0)
                    seatBetDict.Remove(seat);
                OnUndo(seat, chips);
            }
        }

        // The refund is applied once for all seats: removing 10 from each of ten seats returns
        // 100.
        balance += totalChipsUndo;
        inPlay -= totalChipsUndo;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);
        GroupBtn_DC_AB.RefreshInfoUI();

        // An empty board turns off Clear and Double, as in the undo response.
        if (seatBetDict.Count <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);

        }
    }

    /// <summary>
    /// Rebuilds the history keyed 0, 1, 2… in list order. Unlike init, it does not move the wheel.
    /// </summary>
    private void UpdateSpinHistory(List<GameUtil.SpinHistory> dt)
    {
        spinHistoryDict.Clear();
        int i = 0;

        foreach (GameUtil.SpinHistory entry in dt)
        {
            spinHistoryDict.Add(i, entry);
            i++;
        }

    }
    /// <summary>
    /// Sets the state directly, without ChangeState, so no UI changes. StartCountdown stops at its
    /// next check, and every send method turns into a no-op.
    /// </summary>
    public void StopGame()
    {
        gameState = GameUtil.GameState.STOP_COUNTDOWN;
    }

    /// <summary>
    /// Wipes history, stakes and seat views, and resets chip selection to index 0, without touching
    /// balance or inPlay.
    /// </summary>
    public void ClearGame()
    {
        ClearSpinHistory();
        seatBetDict.Clear();
        ResetBetButtons();
        betChipsController.ResetChips();
        betChipsController.SelectChip(0);
    }
    /// <summary>
    /// Clears both the score card and the dictionary it is drawn from, keeping the two consistent.
    /// </summary>
    public void ClearSpinHistory()
    {
        scoreCard.Reset();
        spinHistoryDict.Clear();
    }
    
    /// <summary>
    /// Clears every seat view but leaves seatBetDict as it is. The stakes are read only to decide
    /// whether Clear and Double stay enabled.
    /// </summary>
    public void ResetBetButtons()
    {
        int totalPlayed = 0;
        foreach (Button_DC_AB singleButton in betButtons)
        {
            singleButton.Clear();
            if(seatBetDict.ContainsKey(singleButton.seat))
            {
                totalPlayed += seatBetDict[singleButton.seat];
            }
        }
        // Stakes for seats not in betButtons are not counted, so only registered seats keep Clear
        // and Double on.
        if (totalPlayed <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);           
        }
        EnableGameButtons(GameUtil.ButtonType.INFO, true);

    }

    /// <summary>
    /// The info panels are destroyed explicitly, because they were created under infoLayer and not
    /// under this object.
    /// </summary>
    void OnDestroy()
    {
        Destroy(betSlotInfoUI);
        Destroy(winSingleBetSlotInfoUI);
        Destroy(winDoubleBetSlotInfoUI);
        Destroy(totalPlayInfoUI);
        Destroy(betSlotInfoRUI);
        Destroy(totalPlayInfoRUI);
    }
}
