using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Aptitude;
using Sfs2X.Entities;

[RequireComponent(typeof(AudioManager_JJ))]
public class GameJJ : MonoBehaviour, GameUtil.GameCentre
{
    [Header("Wheel Components")]
    public WheelController_JJ wheelController;

    [Header("Button Components")]
    public Button_JJ[] betButton;
    public GroupBtn_JJ[] rowButton;
    public GroupBtn_JJ[] columnButton;
    [Space]
    public GameObject chipVPrefab;
    [Space]
    public Transform betBtnContainer;
    [Space]
    public Sprite normalSprite;
    public Sprite betSprite;
    public Sprite winSprite;
    public Sprite betGlowSprite;
    [Space]
    [Header("Buttons")]
    public Button clearBtn;
    public Button repeatBtn;
    public Button doubleBtn;
    public Button infoBtn;
    public Button betBtn;
    [Space]
    [Header("Bet Chips")]
    public BetChipController_JJ betChipsController;
    [Space]
    [Header("Timer Components")]
    [Range(0, 180)]
    public float gameTime;
    public int gameTimeLimit;
    public string gameName;
    public string gameID;
    public string spinID;
    public string drawTime;
    public string ticketID;

    [Space]
    public Color normalTimeColor;
    public Color lastChanceTimeColor;
    public Color noBetTimeColor;
    [Space]
    public Text timerTxt;
    public Image timerBg;

    [Space]
    public Text inplayTxt;
    public Text winLabelTxt;
    public Text winTxt;
    public Text balanceTxt;
    public Text drawTimeTxt;
    public Text roomIDTxt;

    [Space]
    [Header("StatusMsg")]
    public Text statusMsgTxt;
    [Space]
    public ScoreCard_JJ scoreCard;
    [Space]
    public GameObject buttonBlocker;

    [Space]
    [Header("Info Components")]
    public Transform infoLayer;
    public Windialog_JJ winDialog;
    public InfoPanel_JJ infoPanel;
    private GameUtil.GameState gameState;
    [Space]
    private readonly object lock_ = new object();
    private Dictionary<int, GameUtil.SpinHistory> spinHistoryDict = new Dictionary<int, GameUtil.SpinHistory>();
    public Dictionary<string, int> seatBetDict = new Dictionary<string, int>();
    public Dictionary<string, int> previousBetDict = new Dictionary<string, int>();
    public Dictionary<string, int> groupBetDict = new Dictionary<string, int>();
    public Dictionary<string, int> previousGroupBet = new Dictionary<string, int>();
    public List<int> allClaimTickets = new List<int>();
    int inPlay = 0;
    public int gameTimeR { get { return (int)gameTime; } }
    public bool playerBonus = false;
    public bool bonusSpin = false;
    public int bonusValue = 0;
    GameUtil.TotalWinAmount winTotal;
    int totalWinAmount = 0;
    string winNumer;
    int singleBetLimit;
    int doubleBetLimit;
    int tripleBetLimit;
    IEnumerator waitForGame, countdownTimerCo;

    [Space()]
    internal static List<Button_JJ> betButtons = new List<Button_JJ>();
    public static List<GroupBtn_JJ> grpBetButtons = new List<GroupBtn_JJ>();

    internal AudioManager_JJ audioManager { get { return GetComponent<AudioManager_JJ>(); } }
    public string gameNameR
    {
        get
        {
            return gameName;
        }
    }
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

    //#########################################GAME BASIC METHODS################################

    // Execute this method when Game State changes
    void ChangeState(GameUtil.GameState gameS)
    {
        gameState = gameS;
        switch (gameState)
        {
            case GameUtil.GameState.INITIATED:

                // Set sound object
                audioManager.Mute(false);
                audioManager.StopWheelSpin();
                infoPanel.EnablePanel(false);

                betButtons.Clear();
                grpBetButtons.Clear();

                // Initialise event listeners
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
                    PlayMusic(GameUtil.Music.BUTTON);
                });
                betBtn.onClick.AddListener(() =>
                {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnBetBtnClick();
                });

                // Lock Actions
                EnableGameButtons(GameUtil.ButtonType.BET, false);
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                // Wheel component
                wheelController.Reset();
                InitButtonPanels();
                EnableBlocker(true);
                // Score History Components
                scoreCard.Reset();
                // Bet Chips Components
                betChipsController.ResetChips();
                betChipsController.SelectChip(0);
                // Info Components
                UpdateInPlayChips(0);
                UpdateWinChips(0);
                EnableWinLabel(false);
                winDialog.DisablePanel();
                UpdateBalance(balance);
                UpdateStatusMsg(string.Empty);
                audioManager.Mute(true);
                break;
            case GameUtil.GameState.COUNTDOWN:
                PlayMusic(GameUtil.Music.PLACE_BETS);
                SendClearRequest();  
                infoPanel.EnablePanel(false);
                ResetBetButtons();
                EnableBlocker(false);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                UpdateStatusMsg(Constants_JJ.PLACE_YOUR_CHIPS);
                break;
            case GameUtil.GameState.STOP_BETTING:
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
                UpdateStatusMsg(Constants_JJ.NO_MORE_PLAY);
                break;
            case GameUtil.GameState.SPINNING:
                wheelController.highlight.ResetResult();
                break;
            case GameUtil.GameState.SHOWING_RESULT:
                EnableWinLabel(true);
                scoreCard.ShowSpinHistory(spinHistoryDict);
                GameObject victory = betBtnContainer.transform.Find(winNumer).gameObject;
                victory.transform.GetChild(1).GetComponent<BtnSpriteChange_JJ>().PlayAnimation();

                if (totalWinAmount > 0)
                {
                    UpdateStatusMsg(Constants_JJ.YOU_WIN);
                    SwitchSpritePlayWin(true);
                    PlayMusic(GameUtil.Music.WIN);
                    winDialog.SetWinData(totalWinAmount, winTotal);
                }
                UIManager.Instance.header.EnableCloseGameBtn(true);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                break;
        }
    }

    internal void DisableInputFields()
    {
        foreach (Button_JJ button in betButtons)
        {
            button.DisableInputField();
        }
    }

    void EnableBlocker(bool enable)
    {
        buttonBlocker.SetActive(enable);
    }

    public void InitGame(string gID)
    {
        gameID = gID;
        ChangeState(GameUtil.GameState.INITIATED);
    }

    void InitButtonPanels()
    {
        InitSingleButtons();
    }

    void InitSingleButtons()
    {
        // Init each button panel components
        foreach (GroupBtn_JJ button in rowButton)
        {
            GameObject chips = Instantiate(chipVPrefab, button.transform);
            chips.transform.localPosition = new Vector3(28f, -10f);
            button.valueChipG = chips;
            chips.GetComponent<Image>().enabled = false;
            chips.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
            chips.transform.GetChild(1).GetComponent<Text>().text = "Play";
        }
        foreach (GroupBtn_JJ button in columnButton)
        {
            GameObject chips = Instantiate(chipVPrefab, button.transform);
            button.valueChipG = chips;
            chips.transform.localPosition = new Vector3(25f, -10f);
            chips.GetComponent<Image>().enabled = false;
            chips.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
            chips.transform.GetChild(1).GetComponent<Text>().text = "Play";
        }
        foreach (Button_JJ button in betButton)
        {
            GameObject chips = Instantiate(chipVPrefab, button.transform);
            chips.transform.localPosition = new Vector3(-4, -24);
            chips.GetComponent<Image>().enabled = false;
            chips.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
            chips.transform.GetChild(1).GetComponent<Text>().text = "Play";
            button.GetComponent<Button_JJ>().Reset();
            button.GetComponent<Button_JJ>().InitButton();
            button.valueChipG = chips;
            button.DisableInputField();
        }
    }
    /// <summary>
    /// Refreshes the total amount shown on every group button.
    /// </summary>
    public void UpdateTotalBalanceGroup()
    {
        GroupBtn_JJ[] groupButtons = FindObjectsOfType<GroupBtn_JJ>();
        foreach (GroupBtn_JJ groupButton in groupButtons)
        {
            groupButton.UpdateTotalAmount();
        }
    }
    public GameObject GetSeatBySeatNo(string seatNo)
    {
        GameObject seat = GameObject.Find(seatNo);
        return seat;
    }
    public void OnError(System.Exception e)
    {
        if (e is GameUtil.MaxLimitReachedException)
        {
            UpdateStatusMsg(Constants_JJ.MAX_LIMIT_REACHED);
#if UNITY_EDITOR
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_JJ.MAX_LIMIT_REACHED);
#else
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_JJ.MAX_LIMIT_REACHED);
#endif
        }
        else
        {
            UpdateStatusMsg(Constants_JJ.NOT_ENOUGH_POINTS);
#if UNITY_EDITOR
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_JJ.NOT_ENOUGH_POINTS);
#else
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_JJ.NOT_ENOUGH_POINTS);
#endif
        }
    }
    public void EnableGameButtons(GameUtil.ButtonType buttonType, bool enable)
    {
        switch (buttonType)
        {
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
            case GameUtil.ButtonType.BET:
                betBtn.interactable = enable;
                break;
        }
    }

    public void SwitchDoubleBtn(bool switchs)
    {
        if (switchs)
        {
            doubleBtn.gameObject.SetActive(true);
            repeatBtn.gameObject.SetActive(false);
        }
        else
        {
            doubleBtn.gameObject.SetActive(false);
            repeatBtn.gameObject.SetActive(true);
        }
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

    void OnBetBtnClick()
    {
        SendAllBetRequest();
        // reset
        SendClearRequest(true);
    }

    void UpdateInPlayChips(int data)
    {
        inplayTxt.text = data.ToString();
    }

    void UpdateWinChips(int data)
    {
        winTxt.text = data.ToString();
    }

    void UpdateNextSpinTxt(string data)
    {
        if (drawTimeTxt)
            drawTimeTxt.text = data;
    }

    void EnableWinLabel(bool enable)
    {
        winTxt.enabled = enable;
    }

    public void SwitchSpritePlayWin(bool show)
    {
        if (show)
        {
            winTxt.gameObject.SetActive(true);
        }
    }
    void UpdateBalance(int data)
    {
        if (balanceTxt)
            balanceTxt.text = data.ToString();
        UIManager.Instance.UpdateBalance(data);
    }

    public void UpdateRoomID(string roomid)
    {
        if (roomid.Length >= 2)
        {
            int len = roomid.Length / 2;
            string withA = roomid.Substring(0, len);
            string withB = roomid.Substring(len, roomid.Length - len);
            roomid = withA + "JJ" + withB;
        }
        else
        {
            roomid += "JJ";
        }
        if (roomIDTxt)
            roomIDTxt.text = roomid;
    }

    public void UpdateStatusMsg(string msg)
    {
        statusMsgTxt.text = msg;
    }

    IEnumerator WaitForGameOver(string lucky, int winAmount, GameUtil.TotalWinAmount totalWin, bool hasWin, int balance)
    {
        while (gameTime > 0)
        {
            yield return null;
        }
        if (hasWin)
            UpdateWinChips(winAmount);
        else
            winTxt.text = string.Empty;
        winNumer = lucky;
        StartLuckyDraw(lucky, winAmount, totalWin);
    }

    void StartLuckyDraw(string winNum, int winAmount, GameUtil.TotalWinAmount totalW)
    {
        winTotal = totalW;
        totalWinAmount = winAmount;
        ChangeState(GameUtil.GameState.SPINNING);
        wheelController.StartSpin(winNum, bonusSpin, bonusValue);
    }

    internal void SpinComplete() 
    {
        ChangeState(GameUtil.GameState.SHOWING_RESULT);
    }
    public void PlayMusic(GameUtil.Music music)
    {
        if (gameState != GameUtil.GameState.INITIATED)
            audioManager.PlayMusic(music);
    }
    //#################################INFO RESPONSE#####################################
    public void UpdateAdjustPointResponse(int data)
    {
        if(balance >= data)
        {
            balance -= data;
        }else if(balance < data)
        {
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, "Insufficient Balance..\nContact admin.");
            SendClearRequest();
            balance -= data;
        }
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data.ToString() + " has been deducted from your balance.");
    }
    public void UpdateTransferPointResponse(int data)
    {
        balance += data;
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data.ToString() + " has been added to your balance.");
    }

    public void UpdateInitResponse(int balance, int inplay, string roomID, int gTime, string rules, int singleBetL, int doubleBetL, int tripleBetL, bool powerSpinM, int powerSpinV, List<GameUtil.SpinHistory> spinHistory, bool gameStarted, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        singleBetLimit = singleBetL;
        doubleBetLimit = doubleBetL;
        tripleBetLimit = tripleBetL;
        gameTime = gTime;
        int i = 0;
        spinHistoryDict.Clear();
        foreach (GameUtil.SpinHistory sh in spinHistory)
        {
            string luckyNum = sh.luckyNo;
            spinHistoryDict.Add(i, sh);
            if (i == 0)
                wheelController.SetWinPos(luckyNum);
            i++;
        }
        scoreCard.ShowSpinHistory(spinHistoryDict);

        if (gameTime <= 5)
        {
            ChangeState(GameUtil.GameState.STOP_BETTING);
        }
        else
        {
            ChangeState(GameUtil.GameState.COUNTDOWN);
        }
        UpdateBalance(balance);
        UpdateRoomID(roomID);
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        UpdateInPlayChips(inplay);

        bonusSpin = powerSpinM;
        bonusValue = bonusSpin ? powerSpinV : 1;
        UpdateBalance(balance);
        countdownTimerCo = StartCountdown();
        StartCoroutine(countdownTimerCo);
    }

    public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, GameUtil.TotalWinAmount totalWinValue, List<GameUtil.SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV)
    {
        bonusSpin = powerSpinM;
        bonusValue = powerSpinV;
        // A win brings the server's balance, which still holds the chips left on the board.
        if (hasWin)
            balance = bal - inPlay;
        UpdateSpinHistory(spinHistory);
        if (waitForGame != null)
            StopCoroutine(waitForGame);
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

    public void UpdateClearResponse(int bal, int betInplay)
    {
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
        ClearGame();
    }

    public void UpdateStopResponse(string cmd, SFSObject obj)
    {
    }

    public void UpdateBonusResponse(bool powerMode, int powerValue)
    {
        bonusSpin = powerMode;
        bonusValue = powerValue;
    }

    public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        if (countdownTimerCo != null)
            StopCoroutine(countdownTimerCo);
        countdownTimerCo = StartCountdown();
        UpdateBalance(balance);
        if (seatBetDict.Count > 0)
        {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            SwitchDoubleBtn(false);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> betEntry in seatBetDict)
            {
                previousBetDict.Add(betEntry.Key, betEntry.Value);
            }
        }
        ResetBetButtons();
        UpdateRoomID(roomID);
        gameTime = gTime;
        UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
        GameController.Instance.lagProcessed = false;
        ChangeState(GameUtil.GameState.COUNTDOWN);

        UpdateBonusResponse(powerM, powerV);
        wheelController.ShowBonusOnReset();

        seatBetDict.Clear();
        UpdateInPlayChips(inPlay);
        StopCoroutine(countdownTimerCo);
        StartCoroutine(countdownTimerCo);
    }

    public void UpdateHistoryResponse(string cmd, SFSObject obj)
    {
    }

    public void UpdateBetSavedResponse(GameUtil.GameHistory ticketData, int balance, string ticketID, string nextSpinHis)
    {
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_JJ.TICKET_SAVED_FAILED);
        }
        else
        {
            UpdateStatusMsg(Constants_JJ.TICKET_SAVED);
            if (GameController.Instance.printTicket)
                UIManager.Instance.printJob.CreateData(ticketData, GameUtil.PrintType.BETSAVED);
        }
        UpdateBalance(balance);
        seatBetDict.Clear();
        inPlay = 0;
        UpdateInPlayChips(inPlay);
    }

    public void UpdateClaimTicketResponse(string ticketID, int bal)
    {
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_JJ.INVALID_CLAIM);
        }
        else
        {
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_JJ.TICKET_CLAIMED);
            if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
            {
                foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                {
                    if (ticket.ticketId.ToString() == ticketID)
                    {
                        UIManager.Instance.printJob.CreateData(ticket, GameUtil.PrintType.CLAIM);
                    }
                }
            }
            if (infoPanel.gameObject.activeSelf)
                infoPanel.OnHistoryClicked(true);
        }
    }

    public void UpdateAutoClaimResponse(bool autoClaim)
    {
        if (autoClaim)
            UpdateStatusMsg("AUTO CLAIM ENABLED");
        else
            UpdateStatusMsg("AUTO CLAIM DISABLED");
    }

    public void UpdateClaimTodayTicketResponse(int bal)
    {
        if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
        {
            PrintTicketsREST(GameUtil.PrintType.ALL_CLAIM);
        }
        balance = bal - inPlay;
        UpdateBalance(balance);
        UpdateStatusMsg(Constants_JJ.ALL_TICKETS_CLAIMED);
        if (infoPanel.gameObject.activeSelf)
            infoPanel.OnHistoryClicked(true);

    }

    public void UpdateNotClaimedResponse(string cmd, SFSObject obj)
    {
    }

    public void UpdateDeleteResponse(string tid, int bal)
    {
        if (tid == "0")
        {
            UpdateStatusMsg(Constants_JJ.TICKET_CANCEL_FAILED);
        }
        else
        {
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_JJ.TICKET_CANCELED);
            if (infoPanel.gameObject.activeSelf)
                infoPanel.OnHistoryClicked(true);
            if (GameController.Instance.printTicket && GameController.Instance.printCancelTicket)
            {
                foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                {
                    if (ticket.ticketId.ToString() == tid)
                    {
                        UIManager.Instance.printJob.CreateData(ticket, GameUtil.PrintType.CANCEL);
                    }
                }
            }
        }
        Debug.Log(balance);
        Debug.Log(tid + " delete ticket");
    }

    public void UpdateRebetResponse(ISFSArray seatsChipsArr, int bal, int betInplay)
    {
        if (seatsChipsArr != null && seatsChipsArr.Count > 0)
        {
            foreach (SFSObject so in seatsChipsArr)
            {
                string seat = so.GetText("seat");
                int bet = so.GetInt("bet");
                UpdateChipsOnSeat(seat, bet);
                seatBetDict.Remove(seat);
                seatBetDict.Add(seat, bet);
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }
    public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay)
    {
    }

    public void UpdateBetArrResponse(ISFSArray bets, int betInplay, int bal)
    {
        if (bets != null && bets.Count > 0)
        {
            foreach (SFSObject so in bets)
            {
                int bet = so.GetInt("bet");
                string seat = so.GetText("seat");
                UpdateChipsOnSeat(seat, bet);
                seatBetDict.Remove(seat);
                seatBetDict.Add(seat, bet);
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);

    }

    public void UpdateClrMbResponse(ISFSArray undobets, int bal, int betInplay)
    {
        if (undobets != null && undobets.Count > 0)
        {
            foreach (SFSObject so in undobets)
            {
                int bet = so.GetInt("bet");
                string seat = so.GetText("seat");
                UpdateChipsOnSeat(seat, bet);
                seatBetDict.Remove(seat);
                if (bet > 0)
                    seatBetDict.Add(seat, bet);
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
    public void UpdateRandomBetResponse(ISFSArray randomBets, int bal, int betInplay)
    {
        if (randomBets != null && randomBets.Count > 0)
        {
            foreach (SFSObject so in randomBets)
            {
                int bet = so.GetInt("bet");
                string seat = so.GetText("seat");
                UpdateChipsOnSeat(seat, bet);
                seatBetDict.Remove(seat);
                seatBetDict.Add(seat, bet);
            }

        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    public void UpdatePaySlipResponse(string cmd, SFSObject obj)
    {
    }

    public void UpdateBetResponse(int bal, int betInplay)
    {
        if (betInplay > 0)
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

    public void UpdateStopBettingResponse()
    {
        EnableBlocker(true);
    }

    //##########################GAME COMPONENT METHODS#################################
    public IEnumerator StartCountdown()
    {
        while (gameTime > 0 && (gameState == GameUtil.GameState.COUNTDOWN || gameState == GameUtil.GameState.STOP_BETTING))
        {
            yield return new WaitForSeconds(1);
            UpdateGameTimer(1, false);
            if (gameTime <= 5 && gameTime == 5)
            {
                ChangeState(GameUtil.GameState.STOP_BETTING);
            }
            if (gameTime <= 0)
            {
                ChangeState(GameUtil.GameState.STOP_COUNTDOWN);
            }
        }
    }

    public void UpdateGameTimer(int seconds, bool hide)
    {
        lock (lock_)
        {
            gameTime -= seconds;
            if (gameTime < 0)
                gameTime = 0;
            if (!hide)
            {
                UpdateTimer(gameTime, GameUtil.TimeFormat.SEC);
            }
        }
    }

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


        timerBg.fillAmount = 1 - (secs / 90);
    }

    private void PrintTicketsREST(GameUtil.PrintType pType)
    {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        System.DateTime time = System.DateTime.Now;
        System.DateTime currTime = new System.DateTime(time.Year, time.Month, time.Day);


        System.TimeSpan epochTimeSpan = currTime - epochStart;
        string fromDate = epochTimeSpan.TotalMilliseconds.ToString("####");

        string timeGmt = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

        string url = "http://203.0.113.10/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameID + "&fromDate=" + fromDate + "&toDate=" + fromDate + "&time=" + timeGmt;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www, pType));
    }

    string jsonData(WWW url)
    {
        if (url.isDone == true)
        {
            return url.text;
        }
        return "not loaded";
    }

    IEnumerator LoadData(WWW url, GameUtil.PrintType pType)
    {
        while (!url.isDone)
        {
            yield return null;
        }
        string data = jsonData(url);
        LitJson.JsonData tickets = LitJson.JsonMapper.ToObject(data);
        GameController.Instance.gameHistory.Clear();
        for (int i = 0; i < tickets.Count; i++)
        {
            int tId = (int)tickets[i]["ticketId"];
            int pCs = (int)tickets[i]["playedChips"];
            int wCs = (int)tickets[i]["winChips"];
            bool claimedd = (bool)tickets[i]["claimed"];
            int gameIdd = (int)tickets[i]["gameId"];
            double comm = tickets[i]["stokezPoints"].IsDouble ? (double)tickets[i]["stokezPoints"] : (int)tickets[i]["stokezPoints"];
            string LN = (string)tickets[i]["luckyNo"];
            int PSV = (int)tickets[i]["bonusSpinVal"];
            string ticketTime = (string)tickets[i]["ticketTime"];
            bool canceled = (bool)tickets[i]["cancelled"];
            bool hasBonus = (bool)tickets[i]["bonusSpin"];

            List<GameUtil.Bets> singleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> doubleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> tripleBets = new List<GameUtil.Bets>();
            List<GameUtil.GroupBets> gBets = new List<GameUtil.GroupBets>();
            string spinId = gameIdd.ToString();
            int middle = spinId.Length / 2;
            string head = spinId.Substring(0, middle);
            string tail = spinId.Substring(middle, spinId.Length - middle);
            spinId = head + "JJ" + tail;
            for (int j = 0; j < tickets[i]["bets"].Count; j++)
            {
                string seatNo = (string)tickets[i]["bets"][j]["seatNo"];
                int chips = (int)tickets[i]["bets"][j]["chips"];
                double prize = tickets[i]["bets"][j]["prize"].IsDouble ? (double)tickets[i]["bets"][j]["prize"] : (int)tickets[i]["bets"][j]["prize"];
                GameUtil.Bets tempBets = new GameUtil.Bets(seatNo, chips, prize);
                if (seatNo.Length == 1)
                {
                    singleBets.Add(tempBets);
                }
                else if (seatNo.Length == 2)
                {
                    doubleBets.Add(tempBets);
                }
                else if (seatNo.Length == 3)
                {
                    tripleBets.Add(tempBets);
                }
            }
            singleBets.Sort((x, y) => string.Compare(x.seatNo.Substring(0, 1), (y.seatNo.Substring(0, 1))));
            doubleBets.Sort((x, y) => string.Compare(x.seatNo, y.seatNo));
            tripleBets.Sort((x, y) => string.Compare(x.seatNo, y.seatNo));

            for (int j = 0; j < tickets[i]["groupBets"].Count; j++)
            {
                string group = (string)tickets[i]["groupBets"][j]["group"];
                string seatNo = (string)tickets[i]["groupBets"][j]["seatNo"];
                int chips = (int)tickets[i]["groupBets"][j]["chips"];
                double prize = tickets[i]["groupBets"][j]["prize"].IsDouble ? (double)tickets[i]["groupBets"][j]["prize"] : (int)tickets[i]["groupBets"][j]["prize"];
                GameUtil.GroupBets tempGBets = new GameUtil.GroupBets(group, seatNo, chips, prize);
                gBets.Add(tempGBets);
            }
            GameUtil.GameHistory tempGameHis = new GameUtil.GameHistory(pCs, wCs, spinId, claimedd, tId, singleBets, doubleBets, tripleBets, LN, PSV, drawTime, ticketTime, canceled, comm, gBets);
            GameController.Instance.gameHistory.Add(tempGameHis);
        }
        if (GameController.Instance.printTicket)
        {
            switch (pType)
            {
                case GameUtil.PrintType.BETSAVED:
                    foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
                    {
                        if (ticket.ticketId.ToString() == ticketID)
                        {
                            UIManager.Instance.printJob.CreateData(ticket, pType);
                        }
                    }
                    break;
                case GameUtil.PrintType.AUTO_CLAIM:
                    PrintTickets(pType);
                    break;
                case GameUtil.PrintType.ALL_CLAIM:
                    PrintAllTickets(pType);
                    break;
            }
        }
    }

    void PrintTickets(GameUtil.PrintType pType)
    {
        int index = 0;
        foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
        {
            if (ticket.gameId == gameID)
            {
                UIManager.Instance.printJob.CreateData(ticket, pType, index);
                index++;
            }
        }
    }
    void PrintAllTickets(GameUtil.PrintType pType)
    {
        for (int i = 0; i < allClaimTickets.Count; i++)
        {
            foreach (GameUtil.GameHistory ticket in GameController.Instance.gameHistory)
            {
                if (ticket.ticketId == allClaimTickets[i])
                    UIManager.Instance.printJob.CreateData(ticket, pType, i);
            }
        }
    }

    public void SendClaimRequest(string data)
    {
        long ticketNo;
        if (long.TryParse(data, out ticketNo))
        {
            Debug.Log("Ticket claim request sent");
            SFSObject obj = new SFSObject();
            obj.PutLong("ticket_id", ticketNo);
            obj.PutUtfString("cmd", "claim_ticket");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", obj);
        }
        else
        {
            UpdateStatusMsg(Constants_JJ.INVALID_CLAIM);
        }

    }


    public void SendAllBetRequest()
    {
        if (seatBetDict.Count > 0)
        {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            previousBetDict.Clear();
            foreach (KeyValuePair<string, int> betEntry in seatBetDict)
            {
                previousBetDict.Add(betEntry.Key, betEntry.Value);
            }
        }

        ISFSArray betsArray = new SFSArray();

        foreach (KeyValuePair<string, int> betEntry in seatBetDict)
        {
            ISFSObject betEntrys = new SFSObject();
            ISFSObject tempObject = new SFSObject();
            ISFSArray tempArray = new SFSArray();
            tempObject.PutText("group_id", "GRP1");
            betEntrys.PutText("seat", betEntry.Key);
            tempArray.AddSFSObject(betEntrys);
            tempObject.PutSFSArray("seats", tempArray);
            tempObject.PutInt("bet", betEntry.Value);
            betsArray.AddSFSObject(tempObject);
        }
        if (groupBetDict.Count > 0)
        {
            foreach (KeyValuePair<string, int> groupBetEntry in groupBetDict)
            {
                GroupBtn_JJ temp = GameObject.Find(groupBetEntry.Key).GetComponent<GroupBtn_JJ>();
                ISFSObject groupBetEntrys = new SFSObject();
                ISFSArray groupArray = new SFSArray();
                groupBetEntrys.PutText("group_id", "GRP" + temp.ConnectButtons.Length);
                foreach (string button in temp.ConnectButtons)
                {
                    ISFSObject temps = new SFSObject();
                    temps.PutText("seat", button);
                    groupArray.AddSFSObject(temps);
                }
                groupBetEntrys.PutSFSArray("seats", groupArray);
                groupBetEntrys.PutInt("bet", groupBetEntry.Value);
                betsArray.AddSFSObject(groupBetEntrys);
            }
        }
        SFSObject obj = new SFSObject();
        obj.PutSFSArray("bets", betsArray);
        obj.PutUtfString("cmd", "bet");
        SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", obj);


    }

    void UpdateChipsOnSeat(string seatNo, int chip)
    {
        EnableWinLabel(false);
        SwitchSpritePlayWin(false);
        if (GameObject.Find(seatNo).GetComponent<Button_JJ>())
        {
            Button_JJ temp = GameObject.Find(seatNo).GetComponent<Button_JJ>();
            temp.ValueUpdates(chip);
        }
        else if (GameObject.Find(seatNo).GetComponent<GroupBtn_JJ>())
        {
            GroupBtn_JJ temp = GameObject.Find(seatNo).GetComponent<GroupBtn_JJ>();
            temp.ValueUpdates(chip);
        }
    }

    public void SendBetRequest(string seat, System.Action<System.Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                int currentBet = betChipsController.curSelectedChip;
                ValidateSingleBet(currentBet, seat);

                inPlay += currentBet;
                balance -= currentBet;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                int existingBet = 0;
                if (seatBetDict.ContainsKey(seat))
                {
                    existingBet = seatBetDict[seat];
                }
                existingBet += currentBet;
                seatBetDict[seat] = existingBet;
                UpdateChipsOnSeat(seat, existingBet);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
    }

    public void SendBetRequest(string seat, int currentBet, System.Action<System.Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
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
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
    }
    public void SendRandomBetRequest(int section, ISFSArray betArray, int tripleBetTabIndex, int prevRandBets, List<string> prevBetSeatList)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            if (betArray.Count > 0)
            {
                foreach (string seat in prevBetSeatList)
                {
                    seatBetDict.Remove(seat);
                    UpdateChipsOnSeat(seat, 0);
                }
            }
            ISFSObject obj = new SFSObject();
            obj.PutSFSArray("bets", betArray);
            obj.PutInt("section", section);
            obj.PutInt("tab_index", tripleBetTabIndex);
            obj.PutUtfString("cmd", "randomBet");

            balance += prevRandBets;
            inPlay -= prevRandBets;
            int netChips = 0;
            bool maxLimitReached = false;
            if (betArray != null && betArray.Count > 0)
            {
                foreach (SFSObject so in betArray)
                {
                    bool chipsCheck = false;
                    int chips = so.GetInt("bet");
                    string seat = so.GetText("seat");

                    switch (seat.Length)
                    {
                        case 1:
                            if (chips > singleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                        case 2:
                            if (chips > doubleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                        case 3:
                            if (chips > tripleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                    }

                    if (!chipsCheck)
                    {
                        seatBetDict[seat] = chips;
                        UpdateChipsOnSeat(seat, chips);
                        netChips += chips;
                    }
                    else
                    {
                        maxLimitReached = chipsCheck;
                    }
                }
            }
            balance -= netChips;
            inPlay += netChips;
            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);
            if (maxLimitReached)
                UpdateStatusMsg(Constants_JJ.MAX_LIMIT_REACHED);
        }
    }

    public void SendDoubleRequest(System.Action<System.Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateDoubleBet();
                int chipsRequired = 0;
                List<string> seatNames = new List<string>();
                foreach (KeyValuePair<string, int> betEntry in seatBetDict)
                {
                    chipsRequired += betEntry.Value;
                    if (chipsRequired <= balance)
                    {
                        seatNames.Add(betEntry.Key);
                    }
                }
                Debug.Log("chipsRequired after: " + chipsRequired);
                int netChips = 0;
                bool maxLimitReached = false;
                foreach (string seat in seatNames)
                {
                    bool chipsCheck = false;
                    int chips = 0;
                    if (seatBetDict.ContainsKey(seat))
                    {
                        chips = seatBetDict[seat];
                    }

                    int doubledChips = chips * 2;
                    Debug.Log("doubledChips: " + doubledChips + ",tripleBetLimit: " + tripleBetLimit);
                    switch (seat.Length)
                    {
                        case 1:
                            if (doubledChips > singleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                        case 2:
                            if (doubledChips > doubleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                        case 3:
                            if (doubledChips > tripleBetLimit)
                            {
                                chipsCheck = true;
                            }
                            break;
                    }
                    if (!chipsCheck)
                    {
                        UpdateChipsOnSeat(seat, doubledChips);
                        seatBetDict[seat] = doubledChips;
                        netChips += chips;
                    }
                    else
                    {
                        maxLimitReached = chipsCheck;
                    }
                }
                Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);
                if (chipsRequired > balance)
                {
                    UpdateStatusMsg(Constants_JJ.NOT_ENOUGH_POINTS);
                }
                if (maxLimitReached)
                {
                    UpdateStatusMsg(Constants_JJ.MAX_LIMIT_REACHED);
                }
                balance -= netChips;
                inPlay += netChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                UpdateTotalBalanceGroup();
            }
            catch (System.Exception ie)
            {
                onError(ie);
            }
        }
    }


    public void SendRebetRequest(System.Action<System.Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateRebet();
                int chipsRequired = 0;
                int prevInPlay = 0;
                List<string> seatNamess = new List<string>();
                foreach (KeyValuePair<string, int> betEntry in seatBetDict)
                {
                    chipsRequired += betEntry.Value;
                    seatNamess.Add(betEntry.Key);
                }
                //clear all current bets
                foreach (string seat in seatNamess)
                {
                    seatBetDict[seat] = 0;
                    UpdateChipsOnSeat(seat, 0);
                }
                balance += chipsRequired;
                inPlay -= chipsRequired;
                seatBetDict.Clear();
                foreach (KeyValuePair<string, int> prevBetEntry in previousBetDict)
                {
                    int currentBet = prevBetEntry.Value;
                    string seat = prevBetEntry.Key;
                    UpdateChipsOnSeat(seat, currentBet);
                    seatBetDict[seat] = currentBet;
                    prevInPlay += currentBet;
                }

                balance -= prevInPlay;
                inPlay += prevInPlay;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);

            }
            catch (System.Exception ie)
            {
                onError(ie);
            }
        }
    }
    public void SendBetArrayRequest(int section, bool row, int tab, string name, System.Action<System.Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                int netChips = 0;
                int chip = betChipsController.curSelectedChip;
                ValidateMultiBet(section, row, tab, name);
                GroupBtn_JJ parent = GameObject.Find(name).GetComponent<GroupBtn_JJ>();
                parent.GroupbetCount++;
                parent.chipValueHistory.Add(betChipsController.curSelectedChip);

                foreach (string sName in parent.ConnectButtons)
                {
                    Button_JJ temp = GameObject.Find(sName).GetComponent<Button_JJ>();
                    temp.groupBetCount++;

                    temp.parentName.Add(name);
                    temp.lastbetGroup = row;
                    if (temp.lastbetGroup)
                    {
                        GameObject.Find(temp.parentName[temp.parentName.Count - 1]).GetComponent<GroupBtn_JJ>().childBetValue[int.Parse(temp.name.Substring(0, 1))]++;
                    }
                    else
                    {
                        GameObject.Find(temp.parentName[temp.parentName.Count - 1]).GetComponent<GroupBtn_JJ>().childBetValue[int.Parse(temp.name.Substring(1, 1))]++;
                    }
                    chip = betChipsController.curSelectedChip;
                    if (seatBetDict.ContainsKey(sName))
                    {
                        chip += seatBetDict[sName];
                    }
                    UpdateChipsOnSeat(sName, chip);
                    seatBetDict[sName] = chip;
                    netChips += betChipsController.curSelectedChip;
                }
                balance -= netChips;
                inPlay += netChips;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                UpdateTotalBalanceGroup();
            }
            catch (System.Exception ie)
            {
                Debug.Log(ie.ToString());
                onError(ie);
            }
        }
    }

    void ValidateSingleBet(int bet, string seat)
    {
        int chipsRequired = bet;
        if (chipsRequired > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
        if (seatBetDict.ContainsKey(seat))
        {
            chipsRequired += seatBetDict[seat];
        }
        if (chipsRequired > 10000)
        {
            throw new GameUtil.MaxLimitReachedException();
        }
    }

    public void ValidateDoubleBet()
    {
        int chipsRequired = 0;
        List<string> seatNames = new List<string>();
        foreach (KeyValuePair<string, int> betEntry in seatBetDict)
        {
            chipsRequired += betEntry.Value;
            if (chipsRequired <= balance)
            {
                seatNames.Add(betEntry.Key);
            }
        }
        if (seatNames.Count <= 0) {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    public void ValidateRebet()
    {
        int prevInPlay = 0;
        foreach (KeyValuePair<string, int> prevBetEntry in previousBetDict)
        {
            prevInPlay += prevBetEntry.Value;
        }
        // The stakes now on the board are refunded first.
        foreach (KeyValuePair<string, int> betEntry in seatBetDict)
        {
            prevInPlay -= betEntry.Value;
        }

        if (prevInPlay > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    public void ValidateMultiBet(int section, bool row, int tab, string seatName)
    {
        int currentBet = betChipsController.curSelectedChip * 10;
        string seat = null;
        if (row)
        {
            // Row
            for (int i = 0; i < 3; i++)
            {
                currentBet = betChipsController.curSelectedChip * 3;
                if (currentBet > balance)
                {
                    throw new GameUtil.NotEnoughCoinsException();
                }
                seat = i + "" + tab;
                try
                {
                    ValidateSingleBet(betChipsController.curSelectedChip, seat);
                }
                catch (System.Exception ie)
                {
                    Debug.Log(ie.ToString());
                    throw ie;
                }
            }
        }
        else
        {
            // Column
            for (int i = 0; i < 4; i++)
            {
                currentBet = betChipsController.curSelectedChip * 4;
                if (currentBet > balance)
                {
                    throw new GameUtil.NotEnoughCoinsException();
                }
                seat = tab + "" + i;
                try
                {
                    ValidateSingleBet(betChipsController.curSelectedChip, seat);
                }
                catch (System.Exception ie)
                {
                    Debug.Log(ie.ToString());
                    throw ie;
                }
            }
        }
    }

    public void SendClearRequest(bool betClr=false)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            if (betClr)
            {
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }
            else
            {
                balance += inPlay;
                inPlay = 0;
                UpdateInPlayChips(inPlay);
                UpdateBalance(balance);
            }

            seatBetDict.Clear();
            ClearGroupButtonValue();

            foreach (Button_JJ button in betButtons)
            {
                button.Clear();
            }
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            EnableGameButtons(GameUtil.ButtonType.REPEAT, previousBetDict.Count > 0);
            SwitchDoubleBtn(previousBetDict.Count <= 0);
        }
    }

    public void SendClearSingleBetRequest(int lastBet, string seat)
    {
        balance += lastBet;
        inPlay -= lastBet;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);
        Debug.Log(seat);
        if (lastBet > 0)
        {
            int existingBet = seatBetDict[seat];
            existingBet -= lastBet;
            seatBetDict[seat] = existingBet;
            OnUndo(seat, existingBet);
        }
    }

    void OnUndo(string seat, int netChips)
    {
        if (GameObject.Find(seat).GetComponent<Button_JJ>())
        {
            Button_JJ temp = GameObject.Find(seat).GetComponent<Button_JJ>();
            temp.OnUndo(netChips);
        }
    }
    public void SendUndoGroupBetRequest(Dictionary<string, int> betArray)
    {
        int netChips = 0;
        int existingBet;
        if (betArray != null && betArray.Count > 0)
        {
            foreach (KeyValuePair<string, int> betEntry in betArray)
            {
                int prevBet = betEntry.Value;
                string seat = betEntry.Key;
                netChips += prevBet;
                existingBet = seatBetDict[seat];
                existingBet -= prevBet;
                seatBetDict[seat] = existingBet;
                OnUndo(seat, existingBet);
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

    public void DisablePlay(bool enable)
    {
        foreach (Button_JJ button in betButtons)
        {
            button.ClearPlay(enable);
        }
        foreach (GroupBtn_JJ groupButton in grpBetButtons)
        {
            groupButton.ClearPlay(enable);
        }
    }

    public void ClearGroupButtonValue()
    {
        GroupBtn_JJ[] groupButtons = FindObjectsOfType<GroupBtn_JJ>();
        foreach (GroupBtn_JJ groupButton in groupButtons)
        {
            groupButton.clearV();
        }
    }
    void UpdateSpinHistory(List<GameUtil.SpinHistory> spinHistory)
    {
        spinHistoryDict.Clear();
        int i = 0;
        foreach (GameUtil.SpinHistory sh in spinHistory)
        {
            spinHistoryDict.Add(i, sh);
            i++;
        }
    }

    public void StopGame()
    {
        gameState = GameUtil.GameState.STOP_COUNTDOWN;
    }

    public void ClearGame()
    {
        ClearSpinHistory();
        seatBetDict.Clear();
        ResetBetButtons();
        betChipsController.ResetChips();
        betChipsController.SelectChip(0);
    }

    public void ClearSpinHistory()
    {
        scoreCard.Reset();
        spinHistoryDict.Clear();
    }
    public void ResetBetButtons()
    {
        int total = 0;
        foreach (Button_JJ button in betButtons)
        {
            button.Clear();
            if (seatBetDict.ContainsKey(button.seat))
            {
                total += seatBetDict[button.seat];
            }
        }
        if (total <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }

        EnableGameButtons(GameUtil.ButtonType.INFO, true);
    }
}
