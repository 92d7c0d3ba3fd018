/*
 * Runs one betting table in a Unity scene. It keeps the local bet board (seatBetDict per seat,
 * groupBetDict per row or column), the chips in play and the player balance held on
 * GameController. It also drives the round through GameState. The public Update…Response methods
 * take server results and set the timer, the history and the spin outcome. StartCountdown ticks
 * gameTime once a second and switches to STOP_BETTING at 5, and the lucky-number response waits
 * for zero before spinning the wheel. Every local bet moves chips from balance to inPlay, every
 * clear moves them back, and SendAllBetRequest sends the board as one SmartFoxServer extension
 * request.
 */
using Aptitude;
using Sfs2X.Entities.Data;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameUtil;

namespace SC1
{

    [RequireComponent(typeof(AudioManager_SC))]
    public class GameSC : MonoBehaviour, GameCentre
    {
        [Space()]
        private readonly object lock_ = new object();

        [Header("Wheel Components")]
        public WheelController_SC wheelController;

        [Header("Button Components")]
        public Button_SC[] betButton;
        public GroupBtn_SC[] rowButton;
        public GroupBtn_SC[] columnButton;

        [Space()]
        public GameObject chipVPrefab;
        [Space()]

        public Transform betBtnContainer;

        [Space()]
        public Sprite normalSprite;
        public Sprite betSprite;
        public Sprite winSprite;
        public Sprite betGlowSprite;

        GameState gameState;
        GameDeviceType deviceType;
        GameSpinState gameSpinState;

        /// <summary>
        /// Looked up on every access rather than cached; RequireComponent on the class means the
        /// component is present on the same GameObject.
        /// </summary>
        internal AudioManager_SC audioManager { get { return GetComponent<AudioManager_SC>(); } }

        [Space()]
        [Header("Buttons")]
        public Button clearBtn;
        public Button repeatBtn;
        public Button doubleBtn;
        public Button infoBtn;
        public Button betBtn;

        [Space()]
        public Sprite btnSprite;

        [Space()]
        [Header("Bet Chips")]
        public BetChipController_SC betChipsController;

        [Space()]
        [Header("Timer Components")]

        [Range(0, 180)]
        public float gameTime;
        /// <summary>
        /// Whole seconds, truncated toward zero, so 7.9 reads as 7.
        /// </summary>
        public int gameTimeR { get { return (int)gameTime; } }
        /// <summary>
        /// Denominator of the timer ring fill in UpdateTimer; with 60 here and 15 seconds left the
        /// ring is three-quarters filled.
        /// </summary>
        public int totalGameTime;

        public string gameName;
        public string gameNameR
        {
            get { return gameName; }
        }
        public string gameID;

        [Space()]
        public Color normalTimeColor;
        public Color lastChanceTimeColor;
        public Color noBetTimeColor;

        [Space()]
        public Text timerTxt;
        public Image timerBg;

        [Space()]
        public Text inplayTxt;
        public Text winLabelTxt;
        public Text winTxt;

        public Text balanceTxt;
        public Text roomIDTxt;

        [Space()]
        [Header("StatusMsg")]
        public InstructionPanel_SC instructionPanel;

        /// <summary>
        /// Stored on the GameController singleton, not on this component, so every local deduction
        /// or refund here changes the value other screens read.
        /// </summary>
        public int balance
        {
            get { return GameController.Instance.playerBalance; }
            set { GameController.Instance.playerBalance = value; }
        }
        public bool playerBonus
        {
            get { return GameController.Instance.playerBonus; }
            set { GameController.Instance.playerBonus = value; }
        }

        [Space()]
        public ScoreCard_SC scoreCard;

        /// <summary>
        /// Spin history keyed by position 0, 1, 2… in the order the server list arrives; rebuilt
        /// whole on each init or lucky response, never appended to.
        /// </summary>
        private Dictionary<int, SpinHistory> spinHistoryDict = new Dictionary<int, SpinHistory>();
        /// <summary>
        /// Static, so the seat and group button lists outlive this component and are shared by
        /// every GameSC; the INITIATED state empties both before the buttons are set up again.
        /// </summary>
        [Space()]
        internal static List<Button_SC> betButtons = new List<Button_SC>();
        public static List<GroupBtn_SC> grpBetButtons = new List<GroupBtn_SC>();

        [Space()]
        public GameObject buttonBlocker;

        [Space()]
        [Header("Info Components")]
        public Transform infoLayer;
        public Windialog_SC winDialog;
        public InfoPanel_SC infoPanel;

        /// <summary>
        /// Chips placed on the board and already taken from balance but not yet settled; clears add
        /// it back to balance, and the server-balance responses subtract it so those chips are not
        /// counted twice.
        /// </summary>
        private int inPlay;

        public string spinID;

        /// <summary>
        /// Spliced into the middle of the room id shown on screen and of each ticket's game id in
        /// LoadData.
        /// </summary>
        public string gameIDMark;

        [HideInInspector]
        public string nextSpin;
        [HideInInspector]
        public string nextSpinHis;
        [HideInInspector]
        public string ticketID;

        public GameObject balanceAnim;

        /// <summary>
        /// Seat names a random bet may land on; InitSec1BetSlots fills it with sixteen two-digit
        /// names.
        /// </summary>
        public List<string> section1Slots = new List<string>();

        /// <summary>
        /// Seat name to the total chips on that seat this round; a seat absent from the dictionary
        /// has no bet. Every method that places or removes chips keeps this dictionary, inPlay and
        /// balance in step.
        /// </summary>
        public Dictionary<string, int> seatBetDict = new Dictionary<string, int>();
        /// <summary>
        /// Snapshot of the last submitted board, replayed by the Repeat button through
        /// SendRebetRequest.
        /// </summary>
        public Dictionary<string, int> previousBetDict = new Dictionary<string, int>();
        /// <summary>
        /// Group (row or column button) name to chips; SendAllBetRequest expands each entry into
        /// the seats listed on that group.
        /// </summary>
        public Dictionary<string, int> groupBetDict = new Dictionary<string, int>();
        public Dictionary<string, int> previousGroupBet = new Dictionary<string, int>();

        public bool bonusSpin;
        /// <summary>
        /// Multiplier handed to the wheel with the spin; the init response forces it to 1 when no
        /// bonus spin is active.
        /// </summary>
        public int bonusValue;

        TotalWinAmount winTotal;
        int totalWinAmount;
        string winNumer;

        /// <summary>
        /// Per-seat caps chosen by seat name length (1, 2 or 3 characters) when random and double
        /// bets are applied; set only by the init response.
        /// </summary>
        private int singleBetLimit;
        private int doubleBetLimit;
        private int tripleBetLimit;

        public Text currentTime;
        public Text gameVersion;

        public Button[] randButton;

        /// <summary>
        /// Number of seats each random-bet button picks, matched to randButton by index, so it
        /// needs at least as many entries as there are buttons.
        /// </summary>
        private int[] randomBetValues = new int[] { 4, 6, 8, 10 };

        [Header("Printer Components")]
        public GameObject drawTimePanel;
        public Text drawTime;

        [Space()]
        public Sprite rulesPage;

        /// <summary>
        /// Ticket ids to print after a claim-all; PrintAllTickets uses each id's position here as
        /// its print index.
        /// </summary>
        public List<int> allClaimTickets = new List<int>();

        /// <summary>
        /// Handle to the running WaitForGameOver, kept so a newer lucky-number response can stop
        /// the older wait before starting its own.
        /// </summary>
        private IEnumerator waitForGame;

        /// <summary>
        /// Rewrites the clock every frame as day-month-year plus 12-hour time with an AM/PM marker,
        /// using the device's local time and culture.
        /// </summary>
        private void Update()
        {
            currentTime.text = DateTime.Now.ToString("dd-MM-yyyy") + " " + DateTime.Now.ToString("hh:mm:ss tt");
        }

        /// <summary>
        /// Central state switch. gameState is assigned before the side effects run, so PlayMusic
        /// and the COUNTDOWN checks in the Send methods already see the new state. STOP_COUNTDOWN
        /// and any other state without a case only set the field.
        /// </summary>
        private void ChangeState(GameState gameS)
        {

            gameState = gameS;

            switch (gameS)
            {
                case GameState.INITIATED:

                    // A fresh init starts the spin state machine at SESSION, the same value the
                    // reset and init responses restore.
                    gameSpinState = GameSpinState.SESSION;

                    gameVersion.text = "V " + Application.version;

                    // Only PRINT devices get the explicit Bet button; NORMAL devices send bets
                    // automatically when the stop-betting response arrives.
                    switch (deviceType)
                    {
                        case GameDeviceType.NORMAL:
                            {
                                betBtn.gameObject.SetActive(false);
                            }
                            break;

                        case GameDeviceType.PRINT:
                            {
                                betBtn.gameObject.SetActive(true);
                            }
                            break;

                    }

                    drawTimePanel.SetActive(true);

                    audioManager.StopWheelSpin();

                    infoPanel.EnablePanel(false);

                    // The static button lists are emptied so the panels rebuilt by
                    // InitButtonPanels do not sit beside entries from an earlier init.
                    betButtons.Clear();
                    grpBetButtons.Clear();

                    balanceAnim.SetActive(false);

                    // A second init (after a reconnect) replaces the listeners instead of adding more.
                    clearBtn.onClick.RemoveAllListeners();
                    doubleBtn.onClick.RemoveAllListeners();
                    repeatBtn.onClick.RemoveAllListeners();
                    infoBtn.onClick.RemoveAllListeners();
                    betBtn.onClick.RemoveAllListeners();
                    clearBtn.onClick.AddListener(() =>
                    {
                        OnClearBtnClick();
                        PlayMusic(GameUtil.Music.UNDO);
                    });
                    doubleBtn.onClick.AddListener(() =>
                    {
                        OnDoubleBtnClick();
                        PlayMusic(GameUtil.Music.CHIPS);
                    });
                    repeatBtn.onClick.AddListener(() =>
                    {
                        OnRepeatBtnClick();
                        PlayMusic(GameUtil.Music.CHIPS);
                    });
                    infoBtn.onClick.AddListener(() =>
                    {
                        OnInfoBtnClick();
                        PlayMusic(GameUtil.Music.CHIPS);
                    });
                    betBtn.onClick.AddListener(() =>
                    {
                        OnBetBtnClick();
                        PlayMusic(GameUtil.Music.CHIPS);
                    });

                    // All action buttons start disabled; they are enabled later as bets appear
                    // (Clear/Double), as a previous board exists (Repeat), or when the countdown
                    // begins (Info).
                    EnableGameButtons(GameUtil.ButtonType.INFO, false);
                    EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                    EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                    EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                    EnableGameButtons(GameUtil.ButtonType.BET, false);

                    // Wheel, chip overlays, blocker and seat names are rebuilt before any response
                    // can place chips; the blocker stays up until EnableBettingState lowers it.
                    wheelController.Reset();
                    InitButtonPanels();
                    EnableBlocker(true);
                    InitSec1BetSlots();

                    // Wires the random-bet buttons to section 1 with the pick counts from
                    // randomBetValues.
                    InitRandomBetButton(randButton, randomBetValues, 1);

                    scoreCard.Reset();
                    betChipsController.ResetChips();
                    betChipsController.SelectChip(0);

                    // Both counters show zero and the win label is hidden until a result arrives,
                    // so no leftover figures from an earlier session remain.
                    UpdateInPlayChips(0);
                    UpdateWinChips(0);

                    EnableWinLabel(false);
                    winDialog.DisablePanel();

                    UpdateBalance(balance);

                    break;

                // Entering COUNTDOWN only hides the info panel and re-enables Info; the timer
                // coroutine and betting state are started by the init and reset responses.
                case GameState.COUNTDOWN:
                    {
                        infoPanel.EnablePanel(false);
                        EnableGameButtons(GameUtil.ButtonType.INFO, true);
                    }
                    break;

                case GameState.STOP_BETTING:
                    {
                        // On NORMAL devices the chips still on the board are handed back to
                        // balance and the board is wiped. PRINT devices leave balance and board
                        // untouched, because their chips were already settled when the Bet button
                        // sent the ticket.
                        switch (deviceType)
                        {
                            case GameDeviceType.NORMAL:
                                {
                                    this.balance += inPlay;
                                    seatBetDict.Clear();
                                    inPlay = 0;
                                    UpdateInPlayChips(this.inPlay);
                                    UpdateBalance(this.balance);
                                    Clear();
                                }
                                break;

                            case GameDeviceType.PRINT:
                                {
                                }
                                break;
                        }

                        // From here on the blocker covers the board, the seat buttons are locked
                        // and the money buttons disabled, so no bet can change during the spin.
                        PlayMusic(GameUtil.Music.NO_MORE_BET);

                        infoPanel.EnablePanel(false);
                        EnableBlocker(true);
                        DisablePlay(true);

                        DisableInputFields();

                        SwitchSpritePlayWin(false);
                        EnableGameButtons(GameUtil.ButtonType.INFO, false);

                        EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                        EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                        EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                    }
                    break;

                // Clears the last highlighted result before StartLuckyDraw starts the new spin.
                case GameState.SPINNING:

                    wheelController.highlight.ResetResult();

                    break;

                // Reads winNumer, totalWinAmount and winTotal stored by WaitForGameOver and
                // StartLuckyDraw, so those must be set before the spin ends.
                case GameState.SHOWING_RESULT:
                    {
                        EnableWinLabel(true);

                        scoreCard.ShowSpinHistory(spinHistoryDict);

                        wheelController.highlight.ShowResult(2, winNumer);

                        // The win message, sound, balance animation and win dialog appear only for
                        // a positive win amount; a zero win only refreshes history, highlight and
                        // balance.
                        if (totalWinAmount > 0)
                        {

                            UpdateStatusMsg(Constants_SC.YOU_WIN);

                            SwitchSpritePlayWin(true);

                            PlayMusic(GameUtil.Music.WIN);

                            balanceAnim.SetActive(true);

                            winDialog.SetWinData(totalWinAmount, winTotal);
                        }

                        UpdateBalance(balance);

                        UIManager.Instance.header.EnableCloseGameBtn(true);
                        EnableGameButtons(GameUtil.ButtonType.INFO, true);

                        // Falls straight back into COUNTDOWN inside this call, so after a result
                        // the table is already waiting for the next round's reset response.
                        ChangeState(GameState.COUNTDOWN);
                    }

                    break;
            }
        }
        /// <summary>
        /// Builds the sixteen seat names 00–03, 10–13, 20–23 and 30–33; the D2 format pads single
        /// digits, so 3 becomes 03. The list is appended to, not replaced.
        /// </summary>
        private void InitSec1BetSlots()
        {
            for (int i = 0; i < 4; ++i)
            {
                section1Slots.Add(i.ToString("D2"));
            }

            for (int i = 10; i < 14; ++i)
            {
                section1Slots.Add(i.ToString("D2"));
            }

            for (int i = 20; i < 24; ++i)
            {
                section1Slots.Add(i.ToString("D2"));
            }

            for (int i = 30; i < 34; ++i)
            {
                section1Slots.Add(i.ToString("D2"));
            }
        }
        /// <summary>
        /// Locks the manual entry field on every registered seat button once betting stops.
        /// </summary>
        internal void DisableInputFields()
        {
            foreach (Button_SC btnSC in betButtons)
            {
                btnSC.DisableInputField();
            }
        }
        private void EnableBlocker(bool enable)
        {
            buttonBlocker.SetActive(enable);
        }
        /// <summary>
        /// Opens a betting round. The board is wiped and SendClearRequest returns any chips still
        /// in play to balance. That is why the reset paths copy seatBetDict into previousBetDict
        /// before calling this, so Repeat can restore the board.
        /// </summary>
        private void EnableBettingState()
        {
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_SC.PLACE_YOUR_CHIPS);
            audioManager.PlayMusic(GameUtil.Music.PLACE_BETS);

            // Repeat is offered only when a previous board exists to replay.
            if (previousBetDict.Count > 0)
            {
                EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            }

            ResetBetButtons();

            seatBetDict.Clear();
            UpdateInPlayChips(inPlay);
            EnableBlocker(false);

            SendClearRequest();

            wheelController.ShowBonusOnReset();

            // Betting is back in the SESSION phase until a lucky-number response switches it to
            // SPINNING.
            gameSpinState = GameSpinState.SESSION;
        }
        /// <summary>
        /// Entry point for a table: the device is fixed to PRINT and the sound muted before
        /// INITIATED runs its setup.
        /// </summary>
        public void InitGame(string gID)
        {
            audioManager.Mute(true);

            deviceType = GameDeviceType.PRINT;
            gameID = gID;

            ChangeState(GameState.INITIATED);

        }
        private void InitButtonPanels()
        {
            InitSingleButtons();
        }
        /// <summary>
        /// Gives every row, column and seat button its own chip overlay, hidden with empty text
        /// until a bet amount is shown on it. Row and column overlays use white text on a wider
        /// chip; seat overlays use black text on a square chip lower on the button.
        /// </summary>
        private void InitSingleButtons()
        {
            foreach (GroupBtn_SC groupSC in rowButton)
            {

                GameObject Vchip = Instantiate(chipVPrefab, groupSC.transform);
                Vchip.transform.localPosition = new Vector3(1, -10);
                Vchip.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 30);
                groupSC.valueChipG = Vchip;
                Vchip.GetComponent<Image>().enabled = false;
                Vchip.transform.GetChild(0).GetComponent<Text>().text = string.Empty;

                Vchip.transform.GetChild(0).GetComponent<RectTransform>().offsetMin = new Vector2(5, -5);
                Vchip.transform.GetChild(0).GetComponent<RectTransform>().offsetMax = new Vector2(-5, 5);

                Vchip.transform.GetChild(0).GetComponent<Text>().color = Color.white;
            }

            foreach (GroupBtn_SC groupSC in columnButton)
            {

                GameObject Vchip = Instantiate(chipVPrefab, groupSC.transform);
                groupSC.valueChipG = Vchip;
                Vchip.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 30);
                Vchip.transform.localPosition = new Vector3(1, -10);
                Vchip.GetComponent<Image>().enabled = false;
                Vchip.transform.GetChild(0).GetComponent<Text>().text = string.Empty;

                Vchip.transform.GetChild(0).GetComponent<RectTransform>().offsetMin = new Vector2(5, -5);
                Vchip.transform.GetChild(0).GetComponent<RectTransform>().offsetMax = new Vector2(-5, 5);

                Vchip.transform.GetChild(0).GetComponent<Text>().color = Color.white;
            }

            foreach (Button_SC button in betButton)
            {
                GameObject Vchip = Instantiate(chipVPrefab, button.transform);
                Vchip.transform.localPosition = new Vector3(-1, -35);
                button.valueChipG = Vchip;
                button.DisableInputField();

                Vchip.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);

                Vchip.GetComponent<Image>().enabled = false;
                Vchip.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
                Vchip.transform.GetChild(0).GetComponent<Text>().color = Color.black;

                // Each seat button is reset and initialised after its overlay is attached, since
                // ValueUpdates and OnUndo later write through that overlay.
                button.GetComponent<Button_SC>().Reset();
                button.GetComponent<Button_SC>().InitButton();
            }
        }

        /// <summary>
        /// Each button's value and the button itself are copied into locals inside the loop, so
        /// every closure keeps its own pair; capturing the shared loop variable i would make every
        /// click read the value i has after the loop.
        /// </summary>
        private void InitRandomBetButton(Button[] randButtons, int[] secRandBetChips, int section)
        {
            for (int i = 0; i < randButtons.Length; ++i)
            {
                int randomChip = secRandBetChips[i];
                Button randButton = randButtons[i];

                randButtons[i].onClick.AddListener(() =>
                {
                    RandBet(section, randomChip, randButton);
                });
            }
        }

        /// <summary>
        /// Places a random bet and decides whether to warn: FULL means every pick was affordable
        /// and stays silent; PARTIAL (only some picks fit) and NONE both show the not-enough-points
        /// status and alert.
        /// </summary>
        public void RandBet(int section, int randomChip, Button button)
        {
            PlayMusic(GameUtil.Music.BUTTON);

            RandomBet val = GenRandomBet(section, randomChip, OnError);

            bool btnEnabled = false;
            bool resetGameDEnable = false;

            switch (val)
            {
                case RandomBet.FULL:
                    btnEnabled = true;
                    break;
                case RandomBet.PARTIAL:
                    btnEnabled = true;
                    resetGameDEnable = true;
                    break;
                case RandomBet.NONE:
                    btnEnabled = false;
                    break;
            }

            if (btnEnabled == false || resetGameDEnable == true)
            {
                UpdateStatusMsg(Constants_SC.NOT_ENOUGH_POINTS);
                UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, "NOT ENOUGH POINTS AND TOP UP YOUR ACCOUNT OR CONTACT ADMINISTATOR");
            }
        }
        /// <summary>
        /// Picks chip distinct seats from a copy of the section's seat list. It adds the selected
        /// chip value per pick while the running total fits in balance plus the chips already on
        /// that section, then hands the affordable picks to SendRandomBetRequest. It returns FULL
        /// when every pick fitted and PARTIAL when only some did.
        /// </summary>
        public RandomBet GenRandomBet(int section, int chip, Action<Exception> onError)
        {
            int randBetCount = 0;
            ISFSArray randomBets = new SFSArray();

            int prevRandBets = 0;
            int funds = 0;

            try
            {
                // ValidateRandBet throws when not even one pick is affordable. The catch reports
                // it through onError and leaves both counters at zero. The final test then returns
                // FULL, so RandBet adds no second alert.
                ValidateRandBet(section, chip);

                List<string> sectionSlots = null;
                List<string> randomPicks = new List<string>();
                int totPickCount = 0;

                if (section == 1)
                {
                    totPickCount = section1Slots.Count;
                    sectionSlots = new List<string>(section1Slots);
                }

                // Chips already on this section count as available funds, because
                // SendRandomBetRequest removes those seats and refunds them before the new picks
                // are charged.
                List<string> prevSelectedSeats = new List<string>();
                foreach (string pickSeat in sectionSlots)
                {
                    if (seatBetDict.ContainsKey(pickSeat))
                    {
                        prevRandBets += seatBetDict[pickSeat];
                        prevSelectedSeats.Add(pickSeat);
                    }
                }

                // Drawing without replacement: each chosen seat is removed from the working copy,
                // so one random bet never picks the same seat twice.
                for (int i = 0; i < chip; ++i)
                {
                    int index = UnityEngine.Random.Range(0, sectionSlots.Count);
                    string selectedSeat = sectionSlots[index];

                    randomPicks.Add(selectedSeat);
                    sectionSlots.Remove(selectedSeat);

                }

                // randBetCount counts every pick, including the ones that did not fit. Example:
                // balance 10, 5 already on the section, chip value 4 and four picks. The running
                // totals are 4, 8, 12 and 16 against 15 available, so three seats are sent. The
                // total ends at 16, above 15, so the result is PARTIAL.
                foreach (string seaNum in randomPicks)
                {
                    randBetCount += betChipsController.curSelectedChip;

                    if (randBetCount <= balance + prevRandBets)
                    {
                        SFSObject bet = new SFSObject();

                        bet.PutText("seat", seaNum);
                        bet.PutInt("bet", betChipsController.curSelectedChip);

                        randomBets.AddSFSObject(bet);
                    }
                }

                // funds is set only after the board has been updated; if anything above threw, it
                // stays zero.
                funds = balance + prevRandBets;
                SendRandomBetRequest(section, randomBets, 1, prevRandBets, prevSelectedSeats, randBetCount, prevRandBets);
            }
            catch (Exception e)
            {
                onError(e);
            }

            if (randBetCount <= funds)
            {
                return RandomBet.FULL;
            }
            else if (randomBets.Count > 0)
            {
                return RandomBet.PARTIAL;
            }
            else
            {
                return RandomBet.NONE;
            }
        }
        /// <summary>
        /// Asks every active group button in the scene to recompute its displayed total after seat
        /// amounts changed.
        /// </summary>
        public void UpdateTotalBalanceGroup()
        {
            GroupBtn_SC[] connectedGroups = GameObject.FindObjectsOfType<GroupBtn_SC>();

            foreach (GroupBtn_SC group in connectedGroups)
            {
                group.UpdateTotalAmount();
            }
        }
        /// <summary>
        /// Seats are found by GameObject name, which equals the seat number; the result is null
        /// when no active object has that name.
        /// </summary>
        public GameObject GetSeatBySeatNo(string seatNo)
        {
            GameObject seat = GameObject.Find(seatNo);
            return seat;
        }
        /// <summary>
        /// Only MaxLimitReachedException gets its own message; every other failure, including
        /// missing objects, is shown to the player as not enough points.
        /// </summary>
        public void OnError(Exception e)
        {
            if (e is MaxLimitReachedException)
            {
                UpdateStatusMsg(Constants_SC.MAX_LIMIT_REACHED);
                UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_SC.MAX_LIMIT_REACHED);
            }
            else
            {
                UpdateStatusMsg(Constants_SC.NOT_ENOUGH_POINTS);
                UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_SC.NOT_ENOUGH_POINTS);
            }
        }
        /// <summary>
        /// Enabling also restores the standard button sprite; disabling only turns off interaction
        /// and leaves the sprite as it was. Info changes interaction only.
        /// </summary>
        public void EnableGameButtons(GameUtil.ButtonType buttonType, bool enable)
        {
            switch (buttonType)
            {
                case GameUtil.ButtonType.CLEAR:
                    clearBtn.interactable = enable;
                    if (enable) clearBtn.image.sprite = btnSprite;
                    break;

                case GameUtil.ButtonType.REPEAT:
                    repeatBtn.interactable = enable;
                    if (enable) repeatBtn.image.sprite = btnSprite;
                    break;

                case GameUtil.ButtonType.DOUBLE:
                    doubleBtn.interactable = enable;

                    if (enable) doubleBtn.image.sprite = btnSprite;
                    break;

                case GameUtil.ButtonType.INFO:
                    infoBtn.interactable = enable;
                    break;

                case GameUtil.ButtonType.BET:
                    betBtn.interactable = enable;
                    if (enable) betBtn.image.sprite = btnSprite;
                    break;
            }
        }
        /// <summary>
        /// Order matters: SendAllBetRequest reads seatBetDict before SendClearRequest(true) wipes
        /// it. With betClr set, a PRINT device zeroes inPlay without refunding it, because the
        /// ticket now holds those chips.
        /// </summary>
        public void OnBetBtnClick()
        {
            SendAllBetRequest();

            SendClearRequest(true);
        }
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
        private void UpdateInPlayChips(int data)
        {
            inplayTxt.text = data.ToString();
        }
        private void UpdateWinChips(int data)
        {
            winTxt.text = data.ToString();
        }
        private void EnableWinLabel(bool enable)
        {
            winTxt.enabled = enable;
        }


        /// <summary>
        /// Only shows the win text; passing false does nothing, and the text is hidden through
        /// EnableWinLabel instead.
        /// </summary>
        public void SwitchSpritePlayWin(bool show)
        {
            if (show)
            {
                winTxt.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// The local label is written only if assigned, while the shared UI header always receives
        /// the value.
        /// </summary>
        void UpdateBalance(int data)
        {
            if (balanceTxt)
            {
                balanceTxt.text = data.ToString();
            }
            UIManager.Instance.UpdateBalance(data);
        }
        /// <summary>
        /// Puts gameIDMark in the middle of the room id. Example: for 12345 the middle is 5/2 = 2,
        /// so the result is 12, then the mark, then 345. Ids shorter than two characters get the
        /// mark appended at the end.
        /// </summary>
        public void UpdateRoomID(string roomid)
        {
            if (roomid.Length >= 2)
            {
                int middle = roomid.Length / 2;

                string head = roomid.Substring(0, middle);
                string tail = roomid.Substring(middle, roomid.Length - middle);

                roomid = head + gameIDMark + tail;
            }
            else
            {
                roomid += gameIDMark;
            }
            if (roomIDTxt)
            {
                roomIDTxt.text = roomid;
            }
        }
        private void UpdateNextSpinTxt(string data)
        {
            drawTime.text = data;
        }
        public void UpdateStatusMsg(string msg)
        {
            instructionPanel.msgTxt.text = msg;
        }

        /// <summary>
        /// Holds the result until the countdown coroutine has driven gameTime to zero, checking
        /// once per frame, so the wheel never spins while the timer still shows time.
        /// </summary>
        private IEnumerator WaitForGameOver(string lucky, int winAmount, TotalWinAmount totalWin, bool hasWin, int balance)
        {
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

            // winNumer must be set before the spin, because SHOWING_RESULT highlights it after the
            // wheel stops.
            winNumer = lucky;
            StartLuckyDraw(lucky, winAmount, totalWin);

            // Applies a stored reset once, after the draw has started; PopulateResetData clears
            // hasData so it is not applied again.
            if (resetData != null)
            {
                if (resetData.hasData)
                {
                    PopulateResetData();
                }
            }
        }

        /// <summary>
        /// Stores the win figures for SHOWING_RESULT, clears the old highlight through the SPINNING
        /// state, then starts the wheel with the bonus settings current at this point.
        /// </summary>
        private void StartLuckyDraw(string winNum, int winAmount, TotalWinAmount totalW)
        {
            winTotal = totalW;
            totalWinAmount = winAmount;

            ChangeState(GameState.SPINNING);

            wheelController.StartSpin(winNum, bonusSpin, bonusValue);
        }

        /// <summary>
        /// Moves to SHOWING_RESULT, which displays the figures StartLuckyDraw stored and then
        /// returns the table to COUNTDOWN.
        /// </summary>
        internal void SpinComplete()
        {
            ChangeState(GameState.SHOWING_RESULT);
        }

        /// <summary>
        /// Sounds are dropped while the table is still INITIATED, so setup clicks stay silent;
        /// EnableBettingState calls the audio manager directly and is not affected.
        /// </summary>
        public void PlayMusic(GameUtil.Music music)
        {
            if (gameState != GameState.INITIATED)
            {
                audioManager.PlayMusic(music);
            }
        }

        /// <summary>
        /// Deferred reset values applied by PopulateResetData when WaitForGameOver finds hasData
        /// set.
        /// </summary>
        private ResetData resetData;

        /// <summary>
        /// Handle to the running StartCountdown so a later reset or init can stop the old timer
        /// before a new one starts.
        /// </summary>
        private IEnumerator countdownTimerCo;
        /// <summary>
        /// Starts a new round from stored reset data, with the same steps as UpdateResetResponse
        /// but without reopening betting. The board is snapshotted for Repeat and the timer and
        /// room id are set. The countdown restarts, and the server is asked for the current time to
        /// correct any drift.
        /// </summary>
        public void PopulateResetData()
        {
            UpdateNextSpinTxt(resetData.nextSpin);

            // The old coroutine is stopped first so two countdowns never decrement gameTime twice
            // per second.
            if (countdownTimerCo != null)
            {
                StopCoroutine(countdownTimerCo);
            }
            countdownTimerCo = StartCountdown();

            // Only a non-empty board replaces the previous snapshot, so a round without bets keeps
            // the older board available for Repeat.
            if (seatBetDict.Count > 0)
            {
                previousBetDict.Clear();

                foreach (KeyValuePair<string, int> item in seatBetDict)
                {
                    previousBetDict.Add(item.Key, item.Value);
                }
            }

            UpdateRoomID(resetData.spinNo);
            gameTime = resetData.gameTime;

            UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);

            GameController.Instance.lagProcessed = false;

            // Set directly rather than through ChangeState so none of the COUNTDOWN side effects
            // run. It must precede StartCoroutine, because StartCountdown's loop ends at once
            // unless the state is COUNTDOWN or STOP_BETTING.
            gameState = GameState.COUNTDOWN;

            // Stopping the freshly created iterator before starting it has no effect on the old
            // one; the old one was already stopped above.
            StopCoroutine(countdownTimerCo);
            StartCoroutine(countdownTimerCo);

            SendCurrentTimeRequest();

            if (resetData != null)
            {
                resetData.hasData = false;
            }
        }

        #region RESPONSES
        /// <summary>
        /// When the deduction exceeds balance, the alert is shown and the board cleared first,
        /// which during COUNTDOWN returns inPlay to balance. The deduction is then taken from that
        /// total. Example: balance 50, inPlay 30, deduction 60 gives 80 after the clear and 20
        /// after the deduction.
        /// </summary>
        public void UpdateAdjustPointResponse(int data)
        {
            if (balance >= data)
            {
                balance -= data;
            }
            else
            {
                UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, "Insufficient Balance..\nContact admin.");
                this.SendClearRequest();
                balance -= data;
            }

            UpdateBalance(balance);

            Debug.Log(data);

            UpdateStatusMsg("Rs." + data + " has been deducted from your balance.");
        }
        /// <summary>
        /// A positive transfer from outside the table; added straight to the shared balance and
        /// announced in the status line.
        /// </summary>
        public void UpdateTransferPointResponse(int data)
        {
            balance += data;
            UpdateBalance(balance);

            Debug.Log(data);
            UpdateStatusMsg("Rs." + data + " has been added to your balance.");
        }
        /// <summary>
        /// First state of a session from the server. It stores spin id, draw time, bet limits and
        /// timer, and rebuilds the history. It then enters STOP_BETTING when 5 seconds or fewer
        /// remain, or COUNTDOWN with betting open otherwise. Finally it starts the countdown
        /// coroutine, which keeps running in either state.
        /// </summary>
        public void UpdateInitResponse(int bal, int inplay, string roomID, int gTime, string rules, int singleBetL, int doubleBetL, int tripleBetL, bool powerSpinM, int powerSpinV, List<SpinHistory> spinHistory, bool gameStarted, string spinID, string nextSpin)
        {
            this.spinID = spinID;
            UpdateNextSpinTxt(nextSpin);

            singleBetLimit = singleBetL;
            doubleBetLimit = doubleBetL;
            tripleBetLimit = tripleBetL;

            gameTime = gTime;

            int i = 0;
            spinHistoryDict.Clear();

            foreach (SpinHistory spin in spinHistory)
            {
                string luckyNumber = spin.luckyNo;

                spinHistoryDict.Add(i, spin);

                // Only the first history entry sets the wheel's resting position.
                if (i == 0)
                {
                    wheelController.SetWinPos(luckyNumber);
                }

                i++;
            }

            scoreCard.ShowSpinHistory(spinHistoryDict);

            // Five seconds is the same cut-off StartCountdown uses, so a late join lands directly
            // in the no-more-bets phase.
            if (gameTime <= 5)
            {
                ChangeState(GameState.STOP_BETTING);
            }
            else
            {
                ChangeState(GameState.COUNTDOWN);
                EnableBettingState();
            }

            UpdateBalance(balance);

            UpdateRoomID(roomID);

            UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);

            UpdateInPlayChips(inplay);

            bonusSpin = powerSpinM;
            // A non-bonus round uses multiplier 1, so a leftover bonus value never reaches the
            // wheel.
            bonusValue = bonusSpin ? powerSpinV : 1;

            UpdateBalance(balance);

            // The coroutine is started last, after gameState was set by ChangeState above;
            // otherwise its loop condition would end it on the first check.
            countdownTimerCo = StartCountdown();
            StartCoroutine(countdownTimerCo);

            gameSpinState = GameSpinState.SESSION;
        }

        /// <summary>
        /// Server resync of the remaining seconds; the running countdown keeps ticking from the
        /// corrected value.
        /// </summary>
        public void UpdateCurrentTimeResponse(int sec)
        {
            gameTime = sec;

            UpdateTimer(sec, GameUtil.TimeFormat.SEC);
        }
        public void UpdateRoundTwoResponse(int sec)
        {
        }

        /// <summary>
        /// Stores the bonus settings and history, then starts a fresh WaitForGameOver so the wheel
        /// spins only after the countdown reaches zero. Example for the existing balance rule:
        /// server balance 500 with 40 in play gives 460.
        /// </summary>
        public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, TotalWinAmount totalWinValue, List<SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV)
        {
            bonusSpin = powerSpinM;
            bonusValue = powerSpinV;
            // A win brings the server's balance, which still holds the chips left on the board.
            if (hasWin)
            {
                balance = bal - inPlay;
            }

            UpdateSpinHistory(spinHistory);

            // Any earlier wait is stopped so only the latest result ever drives the wheel.
            if (waitForGame != null)
            {
                StopCoroutine(waitForGame);
            }

            waitForGame = WaitForGameOver(luckyNumber, winAmount, totalWinValue, hasWin, bal);
            StartCoroutine(waitForGame);

            gameSpinState = GameSpinState.SPINNING;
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
        /// The server's balance and in-play figures replace the local ones, and the board is wiped
        /// to match.
        /// </summary>
        public void UpdateClearResponse(int bal, int betInplay)
        {
            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);
            Clear();
        }
        public void UpdateStopResponse(string cmd, SFSObject obj)
        {
        }
        /// <summary>
        /// Takes effect on the next StartLuckyDraw, which passes these values to the wheel.
        /// </summary>
        public void UpdateBonusResponse(bool powerMode, int powerValue)
        {
            bonusSpin = powerMode;
            bonusValue = powerValue;
        }
        /// <summary>
        /// Starts a new round: spin id and draw time, a Repeat snapshot of the current board, timer
        /// and room id, and a restarted countdown with a time resync. It then applies the bonus
        /// settings and reopens betting.
        /// </summary>
        public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string dTime)
        {
            spinID = sID;
            UpdateNextSpinTxt(dTime);

            if (countdownTimerCo != null)
            {
                StopCoroutine(countdownTimerCo);
            }
            countdownTimerCo = StartCountdown();

            // The snapshot must come before EnableBettingState, which empties seatBetDict and
            // refunds the chips in play.
            if (seatBetDict.Count > 0)
            {
                previousBetDict.Clear();

                foreach (KeyValuePair<string, int> item in seatBetDict)
                {
                    previousBetDict.Add(item.Key, item.Value);
                }
            }

            UpdateRoomID(roomID);
            gameTime = gTime;

            UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);

            GameController.Instance.lagProcessed = false;

            // Assigned before StartCoroutine because the countdown loop only runs while the state
            // is COUNTDOWN or STOP_BETTING.
            gameState = GameState.COUNTDOWN;

            StopCoroutine(countdownTimerCo);
            StartCoroutine(countdownTimerCo);

            SendCurrentTimeRequest();
            UpdateBonusResponse(powerM, powerV);
            EnableBettingState();

            if (resetData != null)
            {
                resetData.hasData = false;
            }
        }
        public void UpdateHistoryResponse(string cmd, SFSObject obj)
        {
        }

        /// <summary>
        /// The balance and ticketID parameters hide the property and field of the same names. The
        /// balance shown is the server value, but the stored balance is not changed here. A ticket
        /// id of 0 means the ticket was not saved. inPlay is zeroed either way.
        /// </summary>
        public void UpdateBetSavedResponse(GameHistory ticketData, int balance, string ticketID, string nextSpinHis)
        {
            if (ticketID == "0")
            {
                UpdateStatusMsg(Constants_SC.TICKET_SAVED_FAILED);
            }
            else
            {
                UpdateStatusMsg(Constants_SC.TICKET_SAVED);

                if (GameController.Instance.printTicket)
                {
                    UIManager.Instance.printJob.CreateData(ticketData, PrintType.BETSAVED, 0);
                }
            }

            UpdateBalance(balance);
            inPlay = 0;
            UpdateInPlayChips(inPlay);
        }

        /// <summary>
        /// A ticket id of 0 means the claim was refused. Otherwise the server balance, minus the
        /// chips still on the board, becomes the local balance. The matching ticket is printed when
        /// printing of claims is on, and the open history view is refreshed.
        /// </summary>
        public void UpdateClaimTicketResponse(string ticketID, int bal)
        {
            if (ticketID == "0")
            {
                UpdateStatusMsg(Constants_SC.INVALID_CLAIM);
            }
            else
            {
                this.balance = bal - inPlay;

                UpdateBalance(balance);
                UpdateStatusMsg(Constants_SC.TICKET_CLAIMED);

                // Tickets are matched by comparing the numeric id's text with the id string from
                // the server.
                if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
                {
                    foreach (GameHistory ticketData in GameController.Instance.gameHistory)
                    {
                        if (ticketData.ticketId.ToString() == ticketID)
                        {
                            UIManager.Instance.printJob.CreateData(ticketData, PrintType.CLAIM, 0);
                        }
                    }
                }
            }

            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.OnHistoryClicked(true);
            }
        }

        public void UpdateAutoClaimResponse(bool autoC)
        {
            if (autoC)
            {
                UpdateStatusMsg("AUTO CLAIM ENABLED");
            }
            else
            {
                UpdateStatusMsg("AUTO CLAIM DISABLED");
            }
        }

        /// <summary>
        /// Claim-all: the balance is corrected for chips in play. When printing is on, the day's
        /// history is reloaded so PrintAllTickets can print the ids in allClaimTickets.
        /// </summary>
        public void UpdateClaimTodayTicketResponse(int bal)
        {
            balance = bal - inPlay;
            UpdateBalance(balance);

            if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
            {
                LoadHistory(PrintType.ALL_CLAIM);
            }

            UpdateStatusMsg(Constants_SC.ALL_TICKETS_CLAIMED);

            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.OnHistoryClicked(true);
            }
        }

        public void UpdateNotClaimedResponse(string cmd, SFSObject obj)
        {
        }

        /// <summary>
        /// The balance parameter hides the property; this.balance is the shared value. A ticket id
        /// of 0 means the cancel failed. Otherwise the refunded server balance minus inPlay is
        /// kept, the history view is refreshed, and the cancelled ticket is printed when that
        /// option is on.
        /// </summary>
        public void UpdateDeleteResponse(string tid, int balance)
        {
            if (tid == "0")
            {
                UpdateStatusMsg(Constants_SC.TICKET_CANCEL_FAILED);
            }
            else
            {
                this.balance = balance - inPlay;

                UpdateBalance(this.balance);
                UpdateStatusMsg(Constants_SC.TICKET_CANCELED);

                if (infoPanel.gameObject.activeSelf)
                {
                    infoPanel.OnHistoryClicked(true);
                }

                if (GameController.Instance.printTicket && GameController.Instance.printCancelTicket)
                {
                    foreach (GameHistory ticketData in GameController.Instance.gameHistory)
                    {
                        if (ticketData.ticketId.ToString() == tid)
                        {
                            UIManager.Instance.printJob.CreateData(ticketData, PrintType.CANCEL, 0);
                        }
                    }
                }
            }

            Debug.Log(balance);
            Debug.Log(tid + " delete ticket");
        }
        /// <summary>
        /// Applies the server's rebet amounts seat by seat; Remove then Add replaces any existing
        /// amount, the same as assigning through the indexer.
        /// </summary>
        public void UpdateRebetResponse(ISFSArray seatsChipsArr, int bal, int betInplay)
        {
            if (seatsChipsArr != null)
            {
                if (seatsChipsArr.Count > 0)
                {
                    foreach (SFSObject resInfo in seatsChipsArr)
                    {
                        string seatNo = resInfo.GetText("seat");
                        int value = resInfo.GetInt("bet");

                        UpdateChipsOnSeat(seatNo, value);

                        seatBetDict.Remove(seatNo);
                        seatBetDict.Add(seatNo, value);
                    }
                }
            }

            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);
        }
        public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay)
        {
        }
        /// <summary>
        /// Same replace-per-seat update as the rebet response, then the server balance and in-play
        /// figures are shown.
        /// </summary>
        public void UpdateBetArrResponse(ISFSArray bets, int betInplay, int bal)
        {
            if (bets != null)
            {
                if (bets.Count > 0)
                {
                    foreach (SFSObject resInfo in bets)
                    {
                        int value = resInfo.GetInt("bet");
                        string seatNo = resInfo.GetText("seat");

                        UpdateChipsOnSeat(seatNo, value);

                        seatBetDict.Remove(seatNo);
                        seatBetDict.Add(seatNo, value);
                    }
                }
            }

            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);
        }
        /// <summary>
        /// Applies an undo of several bets: each seat takes the server's remaining amount. A
        /// remaining amount of zero drops the seat from seatBetDict, so Clear and Double are
        /// disabled once nothing is left.
        /// </summary>
        public void UpdateClrMbResponse(ISFSArray undobets, int bal, int betInplay)
        {
            if (undobets != null)
            {
                if (undobets.Count > 0)
                {
                    foreach (SFSObject resInfo in undobets)
                    {
                        int value = resInfo.GetInt("bet");
                        string seatNo = resInfo.GetText("seat");

                        UpdateChipsOnSeat(seatNo, value);

                        seatBetDict.Remove(seatNo);

                        if (value > 0)
                        {
                            seatBetDict.Add(seatNo, value);
                        }
                    }
                }
            }

            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);

            if (seatBetDict.Count <= 0)
            {
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            }

            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);
        }
        /// <summary>
        /// Shows the seats and amounts the server accepted for a random bet and the resulting
        /// balance and in-play figures.
        /// </summary>
        public void UpdateRandomBetResponse(ISFSArray randomBets, int bal, int betInplay)
        {
            if (randomBets != null)
            {
                if (randomBets.Count > 0)
                {
                    foreach (SFSObject resInfo in randomBets)
                    {
                        int value = resInfo.GetInt("bet");
                        string seatNo = resInfo.GetText("seat");

                        UpdateChipsOnSeat(seatNo, value);

                        seatBetDict.Remove(seatNo);
                        seatBetDict.Add(seatNo, value);
                    }
                }
            }

            UpdateBalance(bal);
            UpdateInPlayChips(betInplay);
        }
        public void UpdatePaySlipResponse(string cmd, SFSObject obj)
        {
        }
        /// <summary>
        /// An in-play figure of zero means nothing was accepted; the board is then cleared so it
        /// matches the server.
        /// </summary>
        public void UpdateBetResponse(int bal, int betInplay)
        {
            if (betInplay > 0)
            {
                UpdateStatusMsg(Constants_SC.BET_ACCEPTED);
            }
            else
            {
                UpdateStatusMsg(Constants_SC.BET_NOT_ACCEPTED);

                SendClearRequest();
            }
        }

        public void UpdateBetErrorResponse()
        {
            UpdateStatusMsg(Constants_SC.BET_NOT_ACCEPTED);
        }
        public void UpdateBetNotSavedResponse()
        {
        }
        /// <summary>
        /// Raises the blocker at once. NORMAL devices then send the whole board; PRINT devices send
        /// only when the Bet button is pressed.
        /// </summary>
        public void UpdateStopBettingResponse()
        {
            EnableBlocker(true);

            switch (deviceType)
            {
                case GameDeviceType.NORMAL:
                    {
                        SendAllBetRequest();
                    }
                    break;

                case GameDeviceType.PRINT:
                    {
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Ticks once per second while the state is COUNTDOWN or STOP_BETTING. At 15 it plays the
        /// final-chance cue, at 5 it stops betting, at 4 it shows no more play, and at 0 it moves
        /// to STOP_COUNTDOWN, which ends the loop. Example: starting at 20, the cue fires on the
        /// fifth tick.
        /// </summary>
        public IEnumerator StartCountdown()

        {

            while (gameTime > 0 && (gameState == GameState.COUNTDOWN || gameState == GameState.STOP_BETTING))
            {
                // The wait comes before the decrement, so the value set by a response stays on
                // screen for a full second.
                yield return new WaitForSeconds(1);

                UpdateGameTimer(1, false);

                // The cues use exact equality, so each fires only on the tick that lands on that
                // second.
                if (gameTime <= 15)
                {
                    if (gameTime == 15)
                    {
                        PlayMusic(GameUtil.Music.FINAL_CHANCE);
                        UpdateStatusMsg(Constants_SC.LAST_CHANCE);
                    }
                }

                if (gameTime <= 5)
                {
                    if (gameTime == 5)
                    {
                        ChangeState(GameState.STOP_BETTING);
                    }
                }

                if (gameTime == 4)
                {
                    UpdateStatusMsg(Constants_SC.NO_MORE_PLAY);
                }

                if (gameTime <= 0)
                {
                    ChangeState(GameState.STOP_COUNTDOWN);
                }
            }
        }

        /// <summary>
        /// Clamps at zero, which WaitForGameOver relies on to stop waiting; hide skips only the
        /// display refresh.
        /// </summary>
        public void UpdateGameTimer(int seconds, bool hide)
        {
            lock (lock_)
            {
                gameTime -= seconds;

                if (gameTime < 0)
                {
                    gameTime = 0;
                }

                if (!hide)
                {
                    UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
                }
            }
        }

        /// <summary>
        /// MIN_SEC splits into minutes and seconds: 125 gives 2 and 5, shown as 02:05. SEC shows
        /// the seconds alone with two digits. The colour bands are above 15 normal, 6–15 last
        /// chance and 5 or less no bets. The ring fill is 1 − secs/totalGameTime.
        /// </summary>
        private void UpdateTimer(float secs, GameUtil.TimeFormat timeFormat)
        {
            switch (timeFormat)
            {
                case GameUtil.TimeFormat.MIN_SEC:

                    float min = Mathf.Floor(secs / 60);
                    float sec = (secs - (min * 60));

                    timerTxt.text = min.ToString("00") + ":" + sec.ToString("00");

                    break;

                case GameUtil.TimeFormat.SEC:

                    timerTxt.text = secs.ToString("00");

                    break;
            }

            if (secs <= 15 && secs > 5)
            {
                timerTxt.color = lastChanceTimeColor;
            }
            else if (secs <= 5)
            {
                timerTxt.color = noBetTimeColor;
            }
            else if (secs > 15)
            {
                timerTxt.color = normalTimeColor;
            }

            timerBg.fillAmount = 1 - (secs / totalGameTime);
        }
        /// <summary>
        /// The command name appears both as the extension request name and inside the payload.
        /// </summary>
        public void SendCurrentTimeRequest()
        {
            SFSObject respData = new SFSObject();
            respData.PutUtfString("cmd", "current_time");

            Aptitude.SFSConnect.Instance.SendExtensionRequest("current_time", respData);
        }
        /// <summary>
        /// Only numeric ticket numbers are sent; anything that does not parse as a 64-bit integer
        /// shows the invalid-claim message locally.
        /// </summary>
        public void SendClaimRequest(string data)
        {
            long ticketNo;
            if (long.TryParse(data, out ticketNo))
            {
                Debug.Log("Ticket claim request sent");

                SFSObject respData = new SFSObject();

                respData.PutLong("ticket_id", ticketNo);
                respData.PutUtfString("cmd", "claim_ticket");

                Aptitude.SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", respData);
            }
            else
            {
                UpdateStatusMsg(FC1.Constants_FC.INVALID_CLAIM);
            }
        }

        #region Client Requests

        /// <summary>
        /// Turns the board into one bets array. Each single seat becomes its own entry with group
        /// SC_GRP1 and a one-seat list. Each group bet becomes an entry named SC_GRP plus its
        /// connected seat count, so a four-seat row gives SC_GRP4, listing all its seats with the
        /// group's amount.
        /// </summary>
        public void SendAllBetRequest()
        {
            ISFSArray seatsChipsArr = new SFSArray();
            foreach (KeyValuePair<string, int> entryPair in seatBetDict)
            {
                SFSObject seatsChipsObj = new SFSObject();
                SFSObject data = new SFSObject();
                SFSArray seatNos = new SFSArray();

                seatsChipsObj.PutText("seat", entryPair.Key);
                seatNos.AddSFSObject(seatsChipsObj);

                data.PutText("group_id", "SC_GRP1");
                data.PutSFSArray("seats", seatNos);
                data.PutInt("bet", entryPair.Value);
                seatsChipsArr.AddSFSObject(data);
            }

            if (groupBetDict.Count > 0)
            {
                foreach (KeyValuePair<string, int> entryPair in groupBetDict)
                {
                    // Group names are GameObject names; the group button must be active in the
                    // scene for Find to resolve it.
                    GroupBtn_SC group = GameObject.Find(entryPair.Key).GetComponent<GroupBtn_SC>();

                    SFSObject data = new SFSObject();
                    SFSArray seatNos = new SFSArray();

                    data.PutText("group_id", "SC_GRP" + group.ConnectButtons.Length);

                    foreach (string seatNumber in group.ConnectButtons)
                    {
                        SFSObject seatsChipsObj = new SFSObject();

                        seatsChipsObj.PutText("seat", seatNumber);

                        seatNos.AddSFSObject(seatsChipsObj);
                    }

                    data.PutSFSArray("seats", seatNos);
                    data.PutInt("bet", entryPair.Value);

                    seatsChipsArr.AddSFSObject(data);
                }
            }

            SFSObject respData = new SFSObject();
            respData.PutSFSArray("bets", seatsChipsArr);
            respData.PutUtfString("cmd", "bet");

            switch (deviceType)
            {
                case GameDeviceType.NORMAL:
                    {
                        Aptitude.SFSConnect.Instance.SendExtensionRequest("bet", respData);
                    }
                    break;

                case GameDeviceType.PRINT:
                    {
                        // On PRINT devices the board is snapshotted for Repeat before sending,
                        // since OnBetBtnClick clears it right after.
                        if (seatBetDict.Count > 0)
                        {
                            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);

                            previousBetDict.Clear();
                            foreach (KeyValuePair<string, int> item in seatBetDict)
                            {
                                previousBetDict.Add(item.Key, item.Value);
                            }
                        }

                        Debug.Log("Sending Printer Bets");

                        Aptitude.SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", respData);
                    }
                    break;
            }
        }

        /// <summary>
        /// A seat name resolves to a seat button first and a group button second; names matching
        /// neither are ignored. Any bet update also hides the last win display.
        /// </summary>
        private void UpdateChipsOnSeat(string seatNo, int chip)
        {
            EnableWinLabel(false);
            SwitchSpritePlayWin(false);

            if (GameObject.Find(seatNo).GetComponent<Button_SC>())
            {
                Button_SC SeatScript = GameObject.Find(seatNo).GetComponent<Button_SC>();
                SeatScript.ValueUpdates(chip, false);
            }

            else if (GameObject.Find(seatNo).GetComponent<GroupBtn_SC>())
            {
                GroupBtn_SC SeatScript = GameObject.Find(seatNo).GetComponent<GroupBtn_SC>();
                SeatScript.ValueUpdates(chip, false);
            }

        }
        /// <summary>
        /// Adds the selected chip to one seat during COUNTDOWN. ValidateSingleBet runs before
        /// anything changes, so a rejected bet leaves balance, inPlay and the board untouched.
        /// Example: chip 10 on a seat holding 20 shows 30.
        /// </summary>
        public void SendBetRequest(string seat, Action<Exception> onError)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                try
                {
                    int chipsRequired = betChipsController.curSelectedChip;

                    int coinsRequired = 0;
                    ValidateSingleBet(chipsRequired, seat);

                    inPlay += chipsRequired;
                    balance -= chipsRequired;

                    UpdateBalance(balance);
                    UpdateInPlayChips(inPlay);

                    if (seatBetDict.ContainsKey(seat))
                    {
                        coinsRequired = seatBetDict[seat];
                    }

                    coinsRequired += chipsRequired;

                    seatBetDict[seat] = coinsRequired;
                    UpdateChipsOnSeat(seat, coinsRequired);
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                    onError(e);
                }
            }

        }
        //overloaded
        public void SendBetRequest(string seat, int currentBet, Action<Exception> onError)
        {
            // Sets a seat to an absolute amount rather than adding to it. Only the difference is
            // validated and charged. Example: a seat at 20 set to 50 validates 30, so inPlay rises
            // by 30 and balance falls by 30. ValidateSingleBet adds the existing 20 back, so the
            // cap check sees 50.
            if (gameState == GameState.COUNTDOWN)
            {
                try
                {
                    ValidateSingleBet(currentBet - (seatBetDict.ContainsKey(seat) ? seatBetDict[seat] : 0), seat);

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
        /// Five-argument form of the random-bet update below; it removes the earlier section bets,
        /// refunds them, and places the new picks under the per-length caps.
        /// </summary>
        public void SendRandomBetRequest(int section, ISFSArray betArray, int tripleBetTabIndex, int prevRandBets, List<string> prevBetSeatList)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                if (betArray.Count > 0)
                {
                    foreach (string seatNo in prevBetSeatList)
                    {
                        seatBetDict.Remove(seatNo);

                        UpdateChipsOnSeat(seatNo, 0);
                    }
                }

                SFSObject respData = new SFSObject();

                respData.PutSFSArray("bets", betArray);
                respData.PutInt("section", section);
                respData.PutInt("tab_index", tripleBetTabIndex);
                respData.PutUtfString("cmd", "randomBet");

                balance += prevRandBets;
                inPlay -= prevRandBets;

                int netBet = 0;

                bool isOverLimit = false;

                if (betArray != null)
                {
                    if (betArray.Count > 0)
                    {
                        foreach (SFSObject resInfo in betArray)
                        {
                            bool isMaxBetReached = false;

                            int value = resInfo.GetInt("bet");
                            string seatNo = resInfo.GetText("seat");

                            switch (seatNo.Length)
                            {
                                case 1:

                                    if (value > singleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;

                                case 2:

                                    if (value > doubleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;

                                case 3:

                                    if (value > tripleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;
                            }

                            if (isMaxBetReached == false)
                            {
                                seatBetDict[seatNo] = value;

                                UpdateChipsOnSeat(seatNo, value);

                                netBet += value;
                            }
                            else
                            {
                                isOverLimit = isMaxBetReached;
                            }
                        }
                    }
                }

                balance -= netBet;
                inPlay += netBet;

                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

                if (isOverLimit)
                {
                    UpdateStatusMsg(Constants_SC.MAX_LIMIT_REACHED);
                }
            }
        }
        /// <summary>
        /// Replaces this section's earlier bets with the new random picks. Earlier seats are
        /// cleared when there are picks, and their chips are refunded. Each new pick is checked
        /// against the cap for its seat name length. Accepted picks are written to the board and
        /// charged together.
        /// </summary>
        public void SendRandomBetRequest(int section, ISFSArray betArray, int tripleBetTabIndex, int prevRandBets, List<string> prevBetSeatList, int reqChips, int prevBet)
        {

            if (gameState == GameState.COUNTDOWN)
            {
                // The earlier seats are removed only when at least one new pick exists.
                if (betArray.Count > 0)
                {
                    foreach (string seatNo in prevBetSeatList)
                    {
                        seatBetDict.Remove(seatNo);

                        UpdateChipsOnSeat(seatNo, 0);
                    }
                }

                SFSObject respData = new SFSObject();

                respData.PutSFSArray("bets", betArray);
                respData.PutInt("section", section);
                respData.PutInt("tab_index", tripleBetTabIndex);
                respData.PutUtfString("cmd", "randomBet");

                // The refund matches the prevRandBets that GenRandomBet counted as available
                // funds.
                balance += prevRandBets;
                inPlay -= prevRandBets;

                int netBet = 0;

                bool isOverLimit = false;

                if (betArray != null)
                {
                    if (betArray.Count > 0)
                    {
                        foreach (SFSObject resInfo in betArray)
                        {
                            bool isMaxBetReached = false;

                            int value = resInfo.GetInt("bet");
                            string seatNo = resInfo.GetText("seat");

                            // The cap is chosen by seat name length; a name of any other length is
                            // never capped here.
                            switch (seatNo.Length)
                            {
                                case 1:

                                    if (value > singleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;

                                case 2:

                                    if (value > doubleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;

                                case 3:

                                    if (value > tripleBetLimit)
                                    {
                                        isMaxBetReached = true;
                                    }

                                    break;
                            }

                            // Seats over their cap are skipped, not trimmed, and the status shows
                            // max limit reached after the loop.
                            if (isMaxBetReached == false)
                            {
                                seatBetDict[seatNo] = value;

                                UpdateChipsOnSeat(seatNo, value);

                                netBet += value;
                            }
                            else
                            {
                                isOverLimit = isMaxBetReached;
                            }
                        }
                    }
                }

                // Only the accepted picks are charged, so balance and inPlay move by the same
                // netBet.
                balance -= netBet;
                inPlay += netBet;

                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

                if (isOverLimit)
                {
                    UpdateStatusMsg(Constants_SC.MAX_LIMIT_REACHED);
                }
            }
        }
        /// <summary>
        /// Doubles as many seats as the balance can cover, in dictionary order. Each doubled seat
        /// costs its current amount again. The running total of current amounts decides which seats
        /// fit. Example: balance 25 and three seats at 10 give totals 10, 20 and 30, so the first
        /// two double and 20 is charged.
        /// </summary>
        public void SendDoubleRequest(Action<Exception> onError)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                try
                {
                    // Throws when the board is empty or even the first seat cannot be covered;
                    // onError then shows not enough points.
                    ValidateDoubleBet();

                    int chipsRequired = 0;
                    List<string> doubleBetDictKeyList = new List<string>();

                    // Keys are copied to a list first because the second loop writes into
                    // seatBetDict, and changing a dictionary while enumerating it throws.
                    foreach (KeyValuePair<string, int> item in seatBetDict)
                    {
                        chipsRequired += item.Value;

                        if (chipsRequired <= balance)
                        {
                            doubleBetDictKeyList.Add(item.Key);
                        }
                    }

                    Debug.Log("chipsRequired after: " + chipsRequired);

                    int totalChipsInSeat = 0;

                    bool isOverLimit = false;

                    foreach (string seatNo in doubleBetDictKeyList)
                    {
                        bool isMaxBetReached = false;

                        int prevBet = 0;

                        if (seatBetDict.ContainsKey(seatNo))
                        {
                            prevBet = seatBetDict[seatNo];
                        }

                        // The doubled total is checked against the cap for the seat name length; a
                        // seat over its cap keeps its old amount.
                        int bet = prevBet * 2;

                        switch (seatNo.Length)
                        {
                            case 1:

                                if (bet > singleBetLimit)
                                {
                                    isMaxBetReached = true;
                                }

                                break;

                            case 2:

                                if (bet > doubleBetLimit)
                                {
                                    isMaxBetReached = true;
                                }

                                break;

                            case 3:

                                if (bet > tripleBetLimit)
                                {
                                    isMaxBetReached = true;
                                }

                                break;
                        }

                        if (isMaxBetReached == false)
                        {

                            UpdateChipsOnSeat(seatNo, bet);
                            seatBetDict[seatNo] = bet;

                            // Only seats that actually doubled are charged, each for its previous
                            // amount.
                            totalChipsInSeat += prevBet;
                        }
                        else
                        {
                            isOverLimit = isMaxBetReached;
                        }
                    }

                    Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);

                    // chipsRequired includes seats that were skipped, so this message means at
                    // least one seat could not be doubled for lack of funds.
                    if (chipsRequired > balance)
                    {
                        UpdateStatusMsg(Constants_SC.NOT_ENOUGH_POINTS);
                    }

                    if (isOverLimit)
                    {
                        UpdateStatusMsg(Constants_SC.MAX_LIMIT_REACHED);
                    }

                    balance -= totalChipsInSeat;
                    inPlay += totalChipsInSeat;

                    UpdateBalance(balance);
                    UpdateInPlayChips(inPlay);

                    UpdateTotalBalanceGroup();
                }
                catch (Exception e)
                {
                    onError(e);
                }
            }
        }
        /// <summary>
        /// Swaps the current board for the last submitted one. All current chips return to balance,
        /// then the previous board is placed and charged. Example: balance 100, board 30, previous
        /// 50 gives 130 and then 80. Repeat is disabled afterwards until the next snapshot
        /// re-enables it.
        /// </summary>
        public void SendRebetRequest(Action<Exception> onError)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                try
                {
                    // ValidateRebet allows the swap when the previous total fits in balance plus
                    // the chips being refunded.
                    ValidateRebet();
                    int totalCurrentBetChip = 0;
                    int previousTotalBet = 0;

                    List<string> seatNoList = new List<string>();

                    foreach (KeyValuePair<string, int> item in seatBetDict)
                    {
                        totalCurrentBetChip += item.Value;
                        seatNoList.Add(item.Key);
                    }

                    // Every current seat is drawn at zero before the dictionary is cleared, so
                    // seats missing from the previous board are emptied on screen.
                    foreach (string seatNo in seatNoList)
                    {
                        seatBetDict[seatNo] = 0;
                        UpdateChipsOnSeat(seatNo, 0);
                    }

                    balance += totalCurrentBetChip;
                    inPlay -= totalCurrentBetChip;

                    seatBetDict.Clear();

                    foreach (KeyValuePair<string, int> item in previousBetDict)
                    {
                        int chip = item.Value;
                        string seatNo = item.Key;

                        UpdateChipsOnSeat(seatNo, chip);
                        seatBetDict[seatNo] = chip;

                        previousTotalBet += chip;
                    }

                    balance -= previousTotalBet;
                    inPlay += previousTotalBet;

                    UpdateBalance(balance);
                    UpdateInPlayChips(inPlay);

                    EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                }
                catch (Exception e)
                {
                    onError(e);
                }
            }
        }
        /// <summary>
        /// Places the selected chip on every seat connected to a row or column button. It records
        /// the bet on the group and on each seat, then charges chip times the number of seats in
        /// one step. Example: chip 5 on a four-seat row costs 20.
        /// </summary>
        public void SendBetArrayRequest(int section, bool row, int tab, string name, Action<Exception> onError)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                try
                {
                    int coinsRequired = 0;
                    int chipsRequired = betChipsController.curSelectedChip;
                    // All four seats are validated before anything changes, so a rejected group
                    // bet leaves the board and balance as they were.
                    ValidateMultiBet(section, row, tab, name);

                    GroupBtn_SC group = GameObject.Find(name).GetComponent<GroupBtn_SC>();
                    group.GroupbetCount++;
                    group.chipValueHistory.Add(betChipsController.curSelectedChip);

                    foreach (string seatNo in group.ConnectButtons)
                    {
                        Button_SC btn = GameObject.Find(seatNo).GetComponent<Button_SC>();
                        btn.groupBetCount++;
                        btn.parentName.Add(name);
                        btn.lastbetGroup = row;

                        // A row bet counts the child by the first digit of the seat name and a
                        // column bet by the second. Seat 21 counts as child 2 on its row group and
                        // as child 1 on its column group.
                        if (btn.lastbetGroup == true)
                        {
                            GameObject.Find(btn.parentName[btn.parentName.Count - 1]).GetComponent<GroupBtn_SC>().childBetValue[int.Parse(btn.name.Substring(0, 1))]++;
                        }
                        else
                        {

                            GameObject.Find(btn.parentName[btn.parentName.Count - 1]).GetComponent<GroupBtn_SC>().childBetValue[int.Parse(btn.name.Substring(1, 1))]++;
                        }

                        // Each seat's new total is its existing amount plus one chip.
                        chipsRequired = betChipsController.curSelectedChip;

                        if (seatBetDict.ContainsKey(seatNo))
                        {
                            chipsRequired += seatBetDict[seatNo];
                        }

                        UpdateChipsOnSeat(seatNo, chipsRequired);
                        seatBetDict[seatNo] = chipsRequired;

                        coinsRequired += betChipsController.curSelectedChip;
                    }

                    balance -= coinsRequired;
                    inPlay += coinsRequired;

                    UpdateBalance(balance);
                    UpdateInPlayChips(inPlay);

                    UpdateTotalBalanceGroup();
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                    onError(e);
                }
            }
        }
        #endregion

        #region Bet Validation
        /// <summary>
        /// Two checks. The chip itself must fit in balance. The seat's new total, chip plus what is
        /// already there, must not exceed 10000. Example: 500 more on a seat holding 9600 gives
        /// 10100 and throws MaxLimitReachedException.
        /// </summary>
        private void ValidateSingleBet(int bet, string seat)
        {
            int coinsRequired = bet;
            if (coinsRequired > balance)
            {
                throw new NotEnoughCoinsException();
            }

            if (seatBetDict.ContainsKey(seat))
            {
                coinsRequired += seatBetDict[seat];
            }

            if (coinsRequired > 10000)
            {
                throw new MaxLimitReachedException();
            }
        }

        /// <summary>
        /// Makes its own random picks, separate from the ones GenRandomBet sends. Every pick costs
        /// the same chip, so this throws exactly when the chip exceeds balance plus the chips
        /// already on the section. A pick count of zero always throws.
        /// </summary>
        public void ValidateRandBet(int section, int randBetChip)
        {
            List<string> sectionSlots = null;
            List<string> randomPicks = new List<string>();
            int totPickCount = 0;

            if (section == 1)
            {
                totPickCount = section1Slots.Count;
                sectionSlots = new List<string>(section1Slots);
            }

            int prevRandBets = 0;
            foreach (string pickSeat in sectionSlots)
            {
                if (seatBetDict.ContainsKey(pickSeat))
                {
                    prevRandBets += seatBetDict[pickSeat];
                }
            }

            for (int i = 0; i < randBetChip; ++i)
            {
                int index = UnityEngine.Random.Range(0, sectionSlots.Count);
                string selectedSeat = sectionSlots[index];

                randomPicks.Add(selectedSeat);
                sectionSlots.Remove(selectedSeat);
            }

            int randBetCount = 0;
            int successFullRandBets = 0;
            foreach (string numseat in randomPicks)
            {
                randBetCount += betChipsController.curSelectedChip;

                if (randBetCount <= balance + prevRandBets)
                {
                    successFullRandBets++;
                }
            }

            if (successFullRandBets <= 0)
            {
                throw new NotEnoughCoinsException();
            }
        }

        /// <summary>
        /// Throws when no seat can be doubled: an empty board, or a first seat whose amount alone
        /// exceeds balance.
        /// </summary>
        public void ValidateDoubleBet()
        {
            int chipsRequired = 0;
            List<string> doubleBetDictKeyList = new List<string>();

            foreach (KeyValuePair<string, int> item in seatBetDict)
            {
                chipsRequired += item.Value;

                if (chipsRequired <= balance)
                {
                    doubleBetDictKeyList.Add(item.Key);
                }
            }

            if (doubleBetDictKeyList.Count <= 0)
            {
                throw new NotEnoughCoinsException();
            }
        }
        /// <summary>
        /// The previous board must fit in balance plus the current board, because the current chips
        /// are refunded before the previous ones are placed. Example: previous 50, balance 20 and
        /// current 30 passes; with current 20 it throws.
        /// </summary>
        public void ValidateRebet()
        {
            int totalCurrentBetChip = 0;
            foreach (KeyValuePair<string, int> item in seatBetDict)
            {
                totalCurrentBetChip += item.Value;
            }

            int previousTotalBet = 0;
            foreach (KeyValuePair<string, int> item in previousBetDict)
            {
                previousTotalBet += item.Value;
            }

            if (previousTotalBet > balance + totalCurrentBetChip)
            {
                throw new NotEnoughCoinsException();
            }
        }
        /// <summary>
        /// Checks a group bet on four seats. Each pass requires four chips' worth of balance, and
        /// ValidateSingleBet checks the seat's own total against the per-seat cap. Any exception is
        /// logged and passed on to the caller.
        /// </summary>
        public void ValidateMultiBet(int section, bool row, int tab, string seatName)
        {
            // The first value is replaced in each pass by chip times 4, which is the figure
            // actually compared with balance.
            int coinsRequired = betChipsController.curSelectedChip * 10;
            string seat = null;

            if (row)
            {
                for (int j = 0; j < 4; ++j)
                {
                    coinsRequired = betChipsController.curSelectedChip * 4;
                    if (coinsRequired > balance)
                    {
                        throw new NotEnoughCoinsException();
                    }

                    // A row with tab 2 names seats 02, 12, 22 and 32: the loop digit comes first.
                    seat = j + "" + tab;
                    try
                    {
                        ValidateSingleBet(betChipsController.curSelectedChip, seat);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        throw e;
                    }
                }
            }
            else
            {
                for (int j = 0; j < 4; ++j)
                {
                    coinsRequired = betChipsController.curSelectedChip * 4;
                    if (coinsRequired > balance)
                    {
                        throw new NotEnoughCoinsException();
                    }

                    // A column with tab 2 names seats 20, 21, 22 and 23: the tab comes first.
                    seat = tab + "" + j;
                    try
                    {
                        ValidateSingleBet(betChipsController.curSelectedChip, seat);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        throw e;
                    }
                }
            }
        }
        #endregion

        #region UI Updates
        /// <summary>
        /// Acts only during COUNTDOWN. Chips in play normally return to balance before the board is
        /// wiped. The exception is a PRINT Bet-button clear (betClr), which zeroes inPlay without a
        /// refund because those chips now belong to the sent ticket.
        /// </summary>
        public void SendClearRequest(bool betClr = false)
        {
            if (gameState == GameState.COUNTDOWN)
            {
                switch (deviceType)
                {
                    case GameDeviceType.NORMAL:
                        {
                            this.balance += inPlay;
                            inPlay = 0;
                            UpdateInPlayChips(this.inPlay);
                            UpdateBalance(this.balance);
                        }
                        break;

                    case GameDeviceType.PRINT:
                        {
                            if (betClr)
                            {
                                this.inPlay = 0;
                                UpdateInPlayChips(this.inPlay);
                                UpdateBalance(this.balance);
                            }
                            else
                            {
                                this.balance += inPlay;
                                inPlay = 0;
                                UpdateInPlayChips(this.inPlay);
                                UpdateBalance(this.balance);
                            }
                        }
                        break;
                }

                Clear();
            }
        }
        /// <summary>
        /// Undoes the last chip on one seat: lastBet returns to balance and leaves inPlay at once.
        /// The seat's stored total shrinks only when lastBet is positive, and the seat must then
        /// already be in seatBetDict.
        /// </summary>
        public void SendClearSingleBetRequest(int lastBet, string seat)
        {
            balance += lastBet;
            inPlay -= lastBet;
            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);

            if (lastBet > 0)
            {
                int currentChip = seatBetDict[seat];
                currentChip -= lastBet;
                seatBetDict[seat] = currentChip;
                OnUndo(seat, currentChip);
            }
        }
        /// <summary>
        /// Only seat buttons have an undo display; group buttons and unknown names are ignored.
        /// </summary>
        private void OnUndo(string seat, int netChips)
        {
            if (GameObject.Find(seat).GetComponent<Button_SC>())
            {
                Button_SC seatButton = GameObject.Find(seat).GetComponent<Button_SC>();
                seatButton.OnUndo(netChips);
            }
        }

        /// <summary>
        /// Takes seat to amount pairs to remove. Each seat's total is reduced and redrawn, the sum
        /// is refunded in one step, and the group totals are recomputed. Every seat named must
        /// already be in seatBetDict.
        /// </summary>
        public void SendUndoGroupBetRequest(Dictionary<string, int> betArray)
        {
            int currentChip = 0;
            int netChips = 0;

            if (betArray != null)
            {
                if (betArray.Count > 0)
                {
                    foreach (KeyValuePair<string, int> item in betArray)
                    {
                        int value = item.Value;
                        string seatNo = item.Key;

                        netChips += value;

                        // Seats reduced to zero stay in the dictionary with a zero amount rather
                        // than being removed.
                        currentChip = seatBetDict[seatNo];
                        currentChip -= value;
                        seatBetDict[seatNo] = currentChip;

                        OnUndo(seatNo, currentChip);
                    }
                }
            }

            balance += netChips;
            inPlay -= netChips;
            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);

            UpdateTotalBalanceGroup();
            if (seatBetDict.Count <= 0)
            {
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            }
        }

        /// <summary>
        /// Passes the flag to every registered seat and group button.
        /// </summary>
        public void DisablePlay(bool enable)
        {
            foreach (Button_SC item in betButtons)
            {
                item.ClearPlay(enable);
            }

            foreach (GroupBtn_SC item in grpBetButtons)
            {
                item.ClearPlay(enable);
            }
        }

        /// <summary>
        /// Resets the displayed value on every active group button in the scene.
        /// </summary>
        public void ClearGroupButtonValue()
        {
            GroupBtn_SC[] connectedGroups = GameObject.FindObjectsOfType<GroupBtn_SC>();

            foreach (GroupBtn_SC group in connectedGroups)
            {
                group.clearV();
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the index-keyed history from the server list; the score card reads it on the
        /// next SHOWING_RESULT.
        /// </summary>
        private void UpdateSpinHistory(List<SpinHistory> spinHistory)
        {
            spinHistoryDict.Clear();
            int i = 0;
            foreach (SpinHistory obj in spinHistory)
            {

                spinHistoryDict.Add(i, obj);

                i++;
            }
        }

        /// <summary>
        /// Any state other than COUNTDOWN makes every Send method ignore input, and STOP_COUNTDOWN
        /// also ends the countdown loop on its next check.
        /// </summary>
        public void StopGame()
        {
            gameState = GameState.STOP_COUNTDOWN;
        }

        /// <summary>
        /// Empties history and the board and returns chip selection to the first chip; balance and
        /// inPlay are left unchanged.
        /// </summary>
        public void ClearGame()
        {
            ClearSpinHistory();
            Clear();
            betChipsController.ResetChips();
            betChipsController.SelectChip(0);
        }
        /// <summary>
        /// Wipes the board display and seatBetDict only; callers that need chips refunded adjust
        /// balance and inPlay themselves first.
        /// </summary>
        private void Clear()
        {
            seatBetDict.Clear();
            ClearGroupButtonValue();
            ResetBetButtons();
        }
        public void ClearSpinHistory()
        {
            scoreCard.Reset();
            spinHistoryDict.Clear();
        }

        /// <summary>
        /// Clears every registered seat button and sums whatever the registered seats still hold;
        /// when that sum is zero, Clear and Double are disabled. Info is always re-enabled.
        /// </summary>
        public void ResetBetButtons()
        {
            int nByteBetAmt = 0;

            foreach (Button_SC item in betButtons)
            {
                item.Clear();

                if (seatBetDict.ContainsKey(item.seat))
                {
                    nByteBetAmt += seatBetDict[item.seat];
                }
            }
            if (nByteBetAmt <= 0)
            {
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            }

            EnableGameButtons(GameUtil.ButtonType.INFO, true);
        }

        /// <summary>
        /// Requests today's tickets for this user and game. The from and to values are the same:
        /// milliseconds from the epoch to today's local midnight, printed as a whole number. The
        /// time parameter is the current UTC time in invariant format. The response is handled by
        /// LoadData.
        /// </summary>
        public void LoadHistory(PrintType printType)
        {
            System.DateTime epochTime = new System.DateTime(1970, 1, 1);
            System.DateTime currTime = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

            //Get total milliseconds from epoch time to current time
            System.TimeSpan diffResult = currTime - epochTime;
            string millis = diffResult.TotalMilliseconds.ToString("####");

            String now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            String url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameID + "&fromDate=" + millis + "&toDate=" + millis + "&time=" + now;

            Debug.Log(url);
            StartCoroutine(LoadData(url, printType));

        }
        /// <summary>
        /// Returns the response text once the request is done and a fixed placeholder otherwise;
        /// LoadData only calls it after isDone.
        /// </summary>
        private string jsonData(WWW url)
        {

            if (url.isDone == true)
            {
                return url.text;
            }
            return "not loaded";

        }
        /// <summary>
        /// Waits for the HTTP response, parses it with LitJson as an array of tickets, and replaces
        /// GameController's game history with one GameHistory per ticket. It then prints according
        /// to printType when ticket printing is on.
        /// </summary>
        IEnumerator LoadData(string url, PrintType printType)
        {
            string data = string.Empty;
            WWW www = new WWW(url);

            while (!www.isDone)
            {
                yield return null;
            }

            data = jsonData(www);

            JsonData jsonObj = JsonMapper.ToObject(data);

            int ticketId;
            int playedChips;
            int wonChips;

            bool claimed;
            int gameId;
            List<Bets> betSeat = new List<Bets>();
            List<Bets> betRow = new List<Bets>();
            List<Bets> betSplitHorizon = new List<Bets>();
            List<GroupBets> groupBets = new List<GroupBets>();

            // The history is emptied before parsing, so it holds exactly the tickets in this
            // response.
            GameController.Instance.gameHistory.Clear();

            for (int i = 0; i < jsonObj.Count; ++i)
            {
                ticketId = (int)jsonObj[i]["ticketId"];

                playedChips = (int)jsonObj[i]["playedChips"];

                wonChips = (int)jsonObj[i]["winChips"];

                claimed = (bool)jsonObj[i]["claimed"];

                gameId = (int)jsonObj[i]["gameId"];

                // LitJson casts only to the type it parsed, so fields that may arrive as a whole
                // number or a decimal are checked with IsDouble before casting.
                double comm = jsonObj[i]["stokezPoints"].IsDouble ? (double)jsonObj[i]["stokezPoints"] : (int)jsonObj[i]["stokezPoints"];

                string LN = (string)jsonObj[i]["luckyNo"];

                int PSV = (int)jsonObj[i]["bonusSpinVal"];

                // Every ticket receives the same draw time, taken from the nextSpinHis field
                // rather than from the response.
                string drawTime = nextSpinHis;

                string ticketTime = (string)jsonObj[i]["ticketTime"];

                bool canceled = (bool)jsonObj[i]["cancelled"];

                bool hasBonus = (bool)jsonObj[i]["bonusSpin"];

                int sPoint = (int)jsonObj[i]["startChips"];

                int ePoint = (int)jsonObj[i]["endChips"];

                groupBets = new List<GroupBets>();
                betRow = new List<Bets>();
                betSeat = new List<Bets>();
                betSplitHorizon = new List<Bets>();

                string gID = gameId.ToString();

                // gameID is spliced into the middle of the server's game id the same way
                // UpdateRoomID builds the room label. For example, 4821 becomes 48, then gameID,
                // then 21.
                int middle = gID.Length / 2;

                string head = gID.Substring(0, middle);
                string tail = gID.Substring(middle, gID.Length - middle);

                gID = head + gameID + tail;

                for (int j = 0; j < jsonObj[i]["bets"].Count; ++j)
                {
                    string seatNo = (string)jsonObj[i]["bets"][j]["seatNo"];
                    int value = (int)jsonObj[i]["bets"][j]["chips"];

                    Debug.Log(jsonObj[i]["bets"][j]);

                    double prize = jsonObj[i]["bets"][j]["prize"].IsDouble ? (double)jsonObj[i]["bets"][j]["prize"] : (int)jsonObj[i]["bets"][j]["prize"];

                    Bets baseBets = new Bets(seatNo, value, prize);

                    // Bets are split by seat name length into one-, two- and three-character
                    // lists, then each list is sorted by seat name; names of other lengths are
                    // dropped.
                    if (seatNo.Length == 1)
                    {
                        betSeat.Add(baseBets);
                    }
                    else if (seatNo.Length == 2)
                    {
                        betRow.Add(baseBets);
                    }
                    else if (seatNo.Length == 3)
                    {
                        betSplitHorizon.Add(baseBets);
                    }
                }

                //sort
                betSeat.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });
                betRow.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });
                betSplitHorizon.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });

                for (int m = 0; m < jsonObj[i]["groupBets"].Count; ++m)
                {
                    string group = (string)jsonObj[i]["groupBets"][m]["group"];
                    string seat = (string)jsonObj[i]["groupBets"][m]["seatNo"];
                    int chip = (int)jsonObj[i]["groupBets"][m]["chips"];

                    double prize = jsonObj[i]["groupBets"][m]["prize"].IsDouble ? (double)jsonObj[i]["groupBets"][m]["prize"] : (int)jsonObj[i]["groupBets"][m]["prize"];

                    GroupBets groupBet = new GroupBets(group, seat, chip, prize);
                    groupBets.Add(groupBet);
                }
                // The parsed group bets are kept in server order.
                GameHistory newGameHis = new GameHistory(playedChips, wonChips, gID, claimed, ticketId, betSeat, betRow, betSplitHorizon, LN, PSV, drawTime, ticketTime, canceled, comm, groupBets);

                GameController.Instance.gameHistory.Add(newGameHis);
            }


            if (GameController.Instance.printTicket)
            {

                switch (printType)
                {
                    // BETSAVED prints only the ticket whose id matches the ticketID field;
                    // AUTO_CLAIM prints this game's tickets; ALL_CLAIM prints the ids listed in
                    // allClaimTickets.
                    case PrintType.BETSAVED:
                        {
                            foreach (GameHistory ticketData in GameController.Instance.gameHistory)
                            {
                                if (ticketData.ticketId.ToString() == ticketID)
                                {
                                    UIManager.Instance.printJob.CreateData(ticketData, printType, 0);
                                }
                            }
                        }
                        break;

                    case PrintType.AUTO_CLAIM:
                        {
                            PrintTickets(printType);
                        }
                        break;

                    case PrintType.ALL_CLAIM:
                        {
                            PrintAllTickets(printType);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The print index counts only the tickets printed, so it runs 0, 1, 2… across the matching
        /// game's tickets.
        /// </summary>
        private void PrintTickets(PrintType printType)
        {
            int i = 0;

            foreach (GameHistory ticketData in GameController.Instance.gameHistory)
            {

                if (ticketData.gameId == gameID)
                {
                    UIManager.Instance.printJob.CreateData(ticketData, printType, i);
                    i++;
                }
            }
        }

        /// <summary>
        /// The print index is the id's position in allClaimTickets, so an id with no history entry
        /// leaves a gap in the numbering.
        /// </summary>
        private void PrintAllTickets(PrintType printType)
        {
            for (int j = 0; j < allClaimTickets.Count; ++j)
            {
                foreach (GameHistory ticketData in GameController.Instance.gameHistory)
                {
                    if (ticketData.ticketId == allClaimTickets[j])
                    {
                        UIManager.Instance.printJob.CreateData(ticketData, printType, j);
                    }
                }
            }
        }
    }

}
