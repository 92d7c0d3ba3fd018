/*
 * Runs one table of a ten-seat wheel betting game. It keeps the player's stake per seat, the
 * balance and the chips in play, and moves each round through the INITIATED, COUNTDOWN,
 * STOP_BETTING, SPINNING and SHOWING_RESULT states. Server responses set timers, balances and spin
 * history. The Send methods apply bets locally, moving the same amount between balance and inPlay
 * and recording it in seatBetDict, after checking the single-seat limit. A coroutine lowers
 * gameTime once a second and changes the state; a result waits for gameTime to reach zero before
 * the wheel spins. Within this class, stakes reach the server only through SendAllBetRequest, and
 * ticket history fetched as JSON feeds the print job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Globalization;
using Aptitude;
using Sfs2X.Entities.Data;

/// <summary>
/// The audioManager property looks this component up again on every access, so it must stay on the
/// same GameObject as this script.
/// </summary>
[RequireComponent(typeof(AudioManager_STW))]
public class GameSTW : MonoBehaviour, GameUtil.GameCentre
{
    /// <summary>
    /// Current round phase. It is set through ChangeState, except in StopGame, which assigns it
    /// directly. Local bets and clears act only while it is COUNTDOWN, and the countdown loop runs
    /// only in COUNTDOWN or STOP_BETTING.
    /// </summary>
    GameUtil.GameState gameState;

    [Header("Wheel Components")]
    public WheelController_STW wheelController;

    [Header("Button Components")]
    public GameObject singleBetPrefab;
    [Space]
    public Transform singleBtnContainer;

    [Space]
    [Header("Buttons")]
    public Button clearBtn;
    public Button repeatBtn;
    public Button doubleBtn;
    public Button evenBtn;
    public Button oddBtn;
    public Button betBtn;

    [Space]
    public Button infoBtn;

    [Space]
    public Sprite btnEnableSprite;
    public Sprite btnDiableSprite;

    [Space]
    [Header("Bet Chips")]
    public BetChipController_STW betChipsController;

    [Space]
    [Header("Timer Components")]
    [Range(0f, 180f)]
    public float gameTime;
    public int gameTimeLimit;
    public string gameName;
    public string gameID;
    /// <summary>
    /// Set from the init and reset responses.
    /// </summary>
    public string spinID;
    /// <summary>
    /// Passed unchanged into every GameHistory that LoadData builds, so every ticket from one fetch
    /// carries the same draw time.
    /// </summary>
    public string drawTime;
    /// <summary>
    /// LoadData compares this field against history ticket ids when it prints a BETSAVED ticket.
    /// </summary>
    public string ticketID;
    [Space]
    public Color normalTimeColor;
    public Color lastChanceTimeColor;
    public Color noBetTimeColor;

    [Space]
    public Text timerTxt;
    public Image timerBG;

    [Space]
    public Text inplayTxt;
    public Text winTxt;
    public Text balanceTxt;
    public Text drawTimeTxt;
    public Text roomIDTxt;

    [Space]
    [Header("StatusMsg")]
    public Text statusMsgTxt;
    public GameObject instructionPanel;

    [Space]
    public ScoreCard_STW scoreCard;

    [Space]
    public GameObject buttonBlocker;

    [Space]
    [Header("Info Components")]
    public Transform infoLayer;

    public Windialog_STW winDialog;
    public InfoPanel_STW infoPanel;

    /// <summary>
    /// Total chips placed on the board locally in the current round. Each local bet moves its
    /// amount from balance to inPlay, and a plain clear moves it back. After a bet is saved, or
    /// after a clear with betClr set, it is set to zero without a refund, because those chips are
    /// then counted on the server side.
    /// </summary>
    int inPlay;

    public bool playerBonus;
    public bool bonusSpin;
    /// <summary>
    /// After init this is 1 when no bonus spin is active. The lucky, bonus and reset responses copy
    /// the server's value as it comes.
    /// </summary>
    public int bonusValue;

    [Space]
    readonly object lock_ = new object();

    /// <summary>
    /// Spin history keyed 0 to n-1 in the order the server lists it. It is rebuilt from scratch on
    /// every init and lucky response.
    /// </summary>
    Dictionary<int, GameUtil.SpinHistory> spinHistoryDict = new Dictionary<int, GameUtil.SpinHistory>();
    /// <summary>
    /// Seat name to total stake on that seat this round. Keys are seat names such as "3", the same
    /// names the seat buttons carry, and this dictionary is the slip that SendAllBetRequest sends.
    /// </summary>
    public Dictionary<string, int> seatBetDict = new Dictionary<string, int>();
    /// <summary>
    /// A copy of the last non-empty slip that was sent. It survives from round to round, feeds the
    /// repeat action, and decides whether SendClearRequest enables the repeat button.
    /// </summary>
    public Dictionary<string, int> previousBetDict = new Dictionary<string, int>();
    /// <summary>
    /// Ticket ids that PrintAllTickets prints in list order. A ticket's position in this list
    /// becomes its print index.
    /// </summary>
    public List<int> allClaimTickets = new List<int>();

    [Space]
    internal static List<Button_STW> betButtons = new List<Button_STW>();

    /// <summary>
    /// Stored by StartLuckyDraw and read when the state reaches SHOWING_RESULT, so they describe
    /// the spin that just ran.
    /// </summary>
    GameUtil.TotalWinAmount winTotal;
    int totalWinAmount;

    /// <summary>
    /// Seat name of the latest result, set in WaitForGameOver just before the spin. SHOWING_RESULT
    /// looks this name up among the seat buttons.
    /// </summary>
    string winNumer;

    /// <summary>
    /// Cap on the total stake for any seat whose name is one character long. It comes from the init
    /// response. Until then it holds 0, so every positive stake on a single seat is rejected.
    /// </summary>
    int singleBetLimit;

    /// <summary>
    /// Handles to running coroutines, kept so that a running one can be stopped before it is
    /// replaced.
    /// </summary>
    IEnumerator waitForGame;
    IEnumerator countdownTimerCo;

    #region Internal Methods and Properties

    internal AudioManager_STW audioManager { get { return GetComponent<AudioManager_STW>(); } }

    #endregion Internal Methods and Properties

    #region GameCentre Methods and properties

    /// <summary>
    /// Truncates toward zero, for example 12.9 seconds becomes 12.
    /// </summary>
    public int gameTimeR { get { return (int)gameTime; } }

    public string gameNameR { get { return gameName; } }

    /// <summary>
    /// Reads and writes go straight to the shared GameController balance. Every += or -= on balance
    /// in this class changes that stored value.
    /// </summary>
    public int balance { get { return GameController.Instance.playerBalance; } set { GameController.Instance.playerBalance = value; } }

    #endregion GameCentre Methods and properties

    #region Game Status Methods

    /// <summary>
    /// The new state is stored before the switch runs, so the methods called from each case, such
    /// as SendClearRequest and PlayMusic, already see the new phase.
    /// </summary>
    void ChangeState(GameUtil.GameState gameS)
    {
        gameState = gameS;

        switch (gameS)
        {
            // Rebuilds the whole table for a new session. PlayMusic plays nothing while the state
            // is INITIATED, and the audio manager is told to unmute at the start of this case and
            // to mute at its end.
            case GameUtil.GameState.INITIATED:

                audioManager.Mute(false);
                audioManager.StopWheelSpin();

                instructionPanel.SetActive(false);
                infoPanel.EnablePanel(false);

                // Emptied before InitButtonPanels creates the new seat buttons, so the list does
                // not keep buttons that are about to be destroyed.
                betButtons.Clear();

                // A second init (after a reconnect) replaces the listeners instead of adding more.
                clearBtn.onClick.RemoveAllListeners();
                doubleBtn.onClick.RemoveAllListeners();
                repeatBtn.onClick.RemoveAllListeners();
                evenBtn.onClick.RemoveAllListeners();
                oddBtn.onClick.RemoveAllListeners();
                infoBtn.onClick.RemoveAllListeners();
                betBtn.onClick.RemoveAllListeners();
                clearBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.UNDO);
                    OnClearBtnClick();
                });

                doubleBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnDoubleBtnClick();
                });

                repeatBtn.onClick.AddListener(() =>
                {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnRepeatBtnClick();
                });

                evenBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnEvenBtnClick();
                });

                oddBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnOddBtnClick();
                });

                infoBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnInfoBtnClick();
                });

                betBtn.onClick.AddListener(() => {
                    PlayMusic(GameUtil.Music.BUTTON);
                    OnBetBtnClick();
                });

                // Every button starts disabled. COUNTDOWN turns even, odd and info on later, and
                // the other buttons follow as bets are placed.
                EnableGameButtons(GameUtil.ButtonType.BET, false);
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                EnableGameButtons(GameUtil.ButtonType.EVEN, false);
                EnableGameButtons(GameUtil.ButtonType.ODD, false);

                wheelController.Reset();
                InitButtonPanels();

                EnableBlocker(true);

                scoreCard.Reset();

                betChipsController.ResetChips();
                betChipsController.SelectChip(0);

                UpdateInPlayChips(0);
                UpdateWinChips(0);

                EnableWinLabel(false);

                winDialog.DisablePanel();

                // Shows the stored balance both in the local text and in the UIManager.
                UpdateBalance(balance);

                UpdateStatusMsg(string.Empty);

                audioManager.Mute(true);
                break;
            // gameState is already COUNTDOWN at this point, so SendClearRequest passes its state
            // check. It refunds any inPlay left over to balance and clears every seat before new
            // bets are taken.
            case GameUtil.GameState.COUNTDOWN:
                PlayMusic(GameUtil.Music.PLACE_BETS);
                SendClearRequest();
                EnableGameButtons(GameUtil.ButtonType.EVEN, true);
                EnableGameButtons(GameUtil.ButtonType.ODD, true);
                infoPanel.EnablePanel(false);
                // ResetBetButtons also turns the info button on. The explicit info enable below
                // repeats this after the blocker is lifted.
                ResetBetButtons();
                EnableBlocker(false);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);

                UpdateStatusMsg(Constants_STW.PLACE_YOUR_CHIPS);
                break;
            // Puts up the blocker and turns off every button and seat input. The Send methods also
            // check for COUNTDOWN, so no local bet can change after this state is reached.
            case GameUtil.GameState.STOP_BETTING:
                PlayMusic(GameUtil.Music.NO_MORE_BET);
                infoPanel.EnablePanel(false);
                EnableBlocker(true);
                DisableInputFields();
                EnableGameButtons(GameUtil.ButtonType.INFO, false);
                EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
                EnableGameButtons(GameUtil.ButtonType.REPEAT, false);
                EnableGameButtons(GameUtil.ButtonType.EVEN, false);
                EnableGameButtons(GameUtil.ButtonType.ODD, false);
                EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
                EnableGameButtons(GameUtil.ButtonType.BET, false);

                UpdateStatusMsg(Constants_STW.NO_MORE_PLAY);
                break;
            // Clears only the previous highlight. StartLuckyDraw starts the wheel right after it
            // switches into this state.
            case GameUtil.GameState.SPINNING:
                wheelController.highlight.ResetResult();
                break;
            case GameUtil.GameState.SHOWING_RESULT:
                EnableWinLabel(true);
                scoreCard.ShowSpinHistory(spinHistoryDict);

                // winNumer must name a direct child of singleBtnContainer. Otherwise
                // Transform.Find returns null, .gameObject throws NullReferenceException, and the
                // rest of this case does not run.
                string winSeat = winNumer;

                GameObject highlightedSeat = singleBtnContainer.transform.Find(winSeat).gameObject;
                // The win sound and the win dialog appear only for a positive amount. A zero win
                // leaves the earlier status message in place.
                if (totalWinAmount > 0)
                {
                    UpdateStatusMsg(Constants_STW.YOU_WIN);
                    PlayMusic(GameUtil.Music.WIN);
                    winDialog.SetWinData(totalWinAmount, winTotal);
                }

                // Lets the player close the game once the result is on screen, and turns the info
                // button back on.
                UIManager.Instance.header.EnableCloseGameBtn(true);
                EnableGameButtons(GameUtil.ButtonType.INFO, true);
                break;
        }


    }

    internal void DisableInputFields()
    {
        foreach (Button_STW button in betButtons)
        {
            button.DisableInputField();
        }
    }

    void EnableBlocker(bool enable)
    {
        buttonBlocker.SetActive(enable);
    }
    /// <summary>
    /// Stores the id used in the ticket print query and in the PrintTickets filter, then resets the
    /// whole table.
    /// </summary>
    public void InitGame(string gID)
    {
        gameID = gID;

        ChangeState(GameUtil.GameState.INITIATED);
    }

    void InitButtonPanels()
    {
        InitSingleButtons();
    }

    /// <summary>
    /// Replaces all seat buttons with ten new ones named "0" to "9". Those names are how
    /// GameObject.Find and Transform.Find locate a seat, and each button's seat value is the key it
    /// uses in seatBetDict.
    /// </summary>
    void InitSingleButtons()
    {
        for (int i = 0; i < singleBtnContainer.childCount; ++i)
        {
            // Destroy is deferred to end of frame, so the count does not shrink during the loop and
            // every existing child is queued once.
            Destroy(singleBtnContainer.GetChild(i).gameObject);
        }

        // For example, i = 4 gives a button named "4" with redBtn true, and i = 7 gives "7" with
        // redBtn false.
        for (int i = 0; i < 10; i++)
        {
            GameObject singleBtn = Instantiate(singleBetPrefab, singleBtnContainer);

            if (i % 2 == 0)
            {
                singleBtn.GetComponent<Button_STW>().redBtn = true;
            }
            else
            {
                singleBtn.GetComponent<Button_STW>().redBtn = false;
            }

            singleBtn.name = i.ToString();
            singleBtn.GetComponent<Button_STW>().seat = i.ToString();
            singleBtn.GetComponent<Button_STW>().Reset();
            singleBtn.GetComponent<Button_STW>().InitButton();
        }
    }

    /// <summary>
    /// GameObject.Find searches every active object in the scene by name. An unrelated active
    /// object with a seat's name could be returned in place of the seat.
    /// </summary>
    public GameObject GetSeatBySeatNo(string seatNo)
    {
        return GameObject.Find(seatNo);
    }

    #endregion Game Status Methods

    #region Utility Methods

    /// <summary>
    /// Passed as the error callback for bet actions. MaxLimitReachedException shows the limit
    /// message. Any other exception, including NotEnoughCoinsException, shows the not-enough-points
    /// message.
    /// </summary>
    public void OnError(Exception e)
    {
        if (e is GameUtil.MaxLimitReachedException)
        {
            UpdateStatusMsg(Constants_STW.MAX_LIMIT_REACHED);
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_STW.MAX_LIMIT_REACHED);
        }
        else
        {
            UpdateStatusMsg(Constants_STW.NOT_ENOUGH_POINTS);
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants_STW.NOT_ENOUGH_POINTS);
        }
    }

    #endregion Utility Methods

    #region Button OnClick Methods

    /// <summary>
    /// Sets interactable and swaps the sprite to match. INFO changes only interactable. Button
    /// types with no case here are left unchanged.
    /// </summary>
    public void EnableGameButtons(GameUtil.ButtonType buttonType, bool enable)
    {
        switch (buttonType)
        {
            case GameUtil.ButtonType.BET:
                betBtn.interactable = enable;
                betBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.CLEAR:
                clearBtn.interactable = enable;
                clearBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.REPEAT:
                repeatBtn.interactable = enable;
                repeatBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.DOUBLE:
                doubleBtn.interactable = enable;
                doubleBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.EVEN:
                evenBtn.interactable = enable;
                evenBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.ODD:
                oddBtn.interactable = enable;
                oddBtn.image.sprite = enable ? btnEnableSprite : btnDiableSprite;
                break;
            case GameUtil.ButtonType.INFO:
                infoBtn.interactable = enable;
                break;
        }
    }
    void OnClearBtnClick()
    {
        // Refunds inPlay to balance and empties the slip. It does nothing outside COUNTDOWN.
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

    void OnEvenBtnClick()
    {
        // SendBetArrayRequest does not read the 1, true and 1 arguments. bType alone picks the
        // seats.
        SendBetArrayRequest(1, true, 1, GameUtil.ButtonType.EVEN, OnError);
    }

    void OnOddBtnClick()
    {
        SendBetArrayRequest(1, true, 1, GameUtil.ButtonType.ODD, OnError);
    }

    void OnInfoBtnClick()
    {
        infoPanel.EnablePanel(true);
    }

    /// <summary>
    /// Sends the slip first, then clears with betClr set. That clear zeroes inPlay without
    /// returning chips to balance, because those chips are now the sent bet. Clearing first would
    /// empty seatBetDict and send an empty slip.
    /// </summary>
    void OnBetBtnClick()
    {
        SendAllBetRequest();
        SendClearRequest(true);
    }

    #endregion Button OnClick Methods

    #region Game Updates Methods

    void UpdateInPlayChips(int data)
    {
        inplayTxt.text = data.ToString();
    }

    void UpdateWinChips(int data)
    {
        winTxt.text = data.ToString();
    }

    /// <summary>
    /// Unity's object test skips the update when no draw-time text is assigned.
    /// </summary>
    void UpdateNextSpinTxt(string data)
    {
        if (drawTimeTxt)
        {
            drawTimeTxt.text = data;
        }
    }

    void EnableWinLabel(bool enable)
    {
        winTxt.enabled = enable;
    }

    /// <summary>
    /// The local text is written only when one is assigned. The UIManager header is always updated.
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
    /// Inserts "SW" in the middle of the room id. For example, "12345" has mid 2 and becomes
    /// "12SW345", "7" becomes "7SW", and an empty id becomes "SW".
    /// </summary>
    public void UpdateRoomID(string roomid)
    {
        if (roomid.Length >= 2)
        {
            int mid = roomid.Length / 2;
            string first = roomid.Substring(0, mid);
            string last = roomid.Substring(mid, roomid.Length - mid);
            roomid = first + "SW" + last;
        }
        else
        {
            roomid = roomid + "SW";
        }

        roomIDTxt.text = roomid;
    }
    /// <summary>
    /// Every status message also shows the instruction panel for three seconds.
    /// </summary>
    public void UpdateStatusMsg(string msg)
    {
        statusMsgTxt.text = msg;
        ShowInstructionPanel();
    }

    void ShowInstructionPanel()
    {
        instructionPanel.SetActive(true);
        // A newer message replaces the earlier hide, so each stays its full three seconds.
        CancelInvoke("HideInstructionPanel");
        Invoke("HideInstructionPanel", 3f);
    }

    void HideInstructionPanel()
    {
        instructionPanel.SetActive(false);
    }

    /// <summary>
    /// Checks once a frame until the round timer reaches zero, so the wheel never spins before the
    /// countdown ends. A win shows its amount in the win text, and no win blanks that text.
    /// </summary>
    IEnumerator WaitForGameOver(string lucky, int winAmount, GameUtil.TotalWinAmount totalWin, bool hasWin, int balance)
    {
        while (gameTime > 0f)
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

        // This must be set before the spin. SHOWING_RESULT reads it once SpinComplete runs.
        winNumer = lucky;

        StartLuckyDraw(lucky, winAmount, totalWin);
    }

    /// <summary>
    /// Stores the win values for SHOWING_RESULT, then switches to SPINNING, which clears the old
    /// highlight, before the wheel starts turning to winNum.
    /// </summary>
    void StartLuckyDraw(string winNum, int winAmount, GameUtil.TotalWinAmount totalW)
    {
        winTotal = totalW;
        totalWinAmount = winAmount;

        ChangeState(GameUtil.GameState.SPINNING);
        wheelController.StartSpin(winNum, bonusSpin, bonusValue);
    }

    /// <summary>
    /// Moves to SHOWING_RESULT, which reads the winNumer, winTotal and totalWinAmount stored for
    /// this spin.
    /// </summary>
    internal void SpinComplete()
    {
        ChangeState(GameUtil.GameState.SHOWING_RESULT);
    }

    #endregion Game Updates Methods

    #region Audio

    /// <summary>
    /// Does nothing while the state is INITIATED, so the setup calls in ChangeState play no sound.
    /// </summary>
    public void PlayMusic(GameUtil.Music music)
    {
        if (gameState != GameUtil.GameState.INITIATED)
        {
            audioManager.PlayMusic(music);
        }
    }

    #endregion Audio

    #region Server Updates Methods

    /// <summary>
    /// For example, with balance 30, inPlay 50 and a deduction of 60 during COUNTDOWN, the clear
    /// raises balance to 80 and the deduction leaves 20. Outside COUNTDOWN the clear does nothing
    /// and balance becomes -30.
    /// </summary>
    public void UpdateAdjustPointResponse(int data)
    {
        // The server has deducted the amount. When balance alone cannot cover it, the slip is
        // cleared first to refund inPlay, and then the amount is deducted.
        if (balance >= data)
        {
            balance -= data;
        }
        else
        {
            UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, "Insufficient Balance..\nContact admin.");
            SendClearRequest();
            balance -= data;

        }
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been deducted from your balance.");
    }

    public void UpdateTransferPointResponse(int data)
    {
        balance += data;
        UpdateBalance(balance);
        Debug.Log(data);
        UpdateStatusMsg("Rs." + data + " has been added to your balance.");
    }

    /// <summary>
    /// The parameter balance hides the property. UpdateBalance(balance) therefore shows the
    /// server's value, but the stored balance is not assigned here. The state is chosen before the
    /// countdown starts, because StartCountdown loops only while the state is COUNTDOWN or
    /// STOP_BETTING.
    /// </summary>
    public void UpdateInitResponse(int balance, int inplay, string roomID, int gTime, string rules, int singleBetL,
        int doubleBetL, int tripleBetL, bool powerSpinM, int powerSpinV, List<GameUtil.SpinHistory> spinHistory, bool gameStarted, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        singleBetLimit = singleBetL;
        gameTime = gTime;
        int i = 0;
        spinHistoryDict.Clear();
        foreach (var item in spinHistory)
        {
            string lucky = item.luckyNo;
            spinHistoryDict.Add(i, item);
            // Only the first history entry places the wheel at its result.
            if (i == 0)
            {
                wheelController.SetWinPos(lucky);
            }
            i++;
        }

        scoreCard.ShowSpinHistory(spinHistoryDict);

        // For example, gTime 5 goes straight to STOP_BETTING, while gTime 6 opens betting and the
        // countdown reaches 5 one second later.
        if (gameTime <= 5f)
        {
            ChangeState(GameUtil.GameState.STOP_BETTING);
        }
        else
        {
            ChangeState(GameUtil.GameState.COUNTDOWN);
        }
        UpdateBalance(balance);

        UpdateRoomID(roomID);

        UpdateTimer(gameTime, GameUtil.TimeFormat.MIN_SEC);
        UpdateInPlayChips(inplay);
        bonusSpin = powerSpinM;
        // The server's bonus value is kept only when bonus mode is on. Otherwise it is 1.
        bonusValue = bonusSpin ? powerSpinV : 1;

        UpdateBalance(balance);
        countdownTimerCo = StartCountdown();
        StartCoroutine(countdownTimerCo);
    }

    /// <summary>
    /// On a win the server's balance still includes the chips on the board, so for bal 1000 and
    /// inPlay 50 the stored balance becomes 950. With no win the stored balance is left unchanged.
    /// Any earlier wait is stopped first, so only one result is pending at a time.
    /// </summary>
    public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, GameUtil.TotalWinAmount totalWinValue, List<GameUtil.SpinHistory> spinHistory, int bal, string gID, bool powerSpinM, int powerSpinV)
    {
        bonusSpin = powerSpinM;
        bonusValue = powerSpinV;
        // A win brings the server's balance, which still holds the chips left on the board.
        if (hasWin)
        {
            balance = bal - inPlay;
        }

        UpdateSpinHistory(spinHistory);

        if (waitForGame != null)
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
    /// Shows the server's balance and in-play amount, then ClearGame empties the slip, the spin
    /// history and the chip selection. Neither the stored balance nor the local inPlay is assigned
    /// here.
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

    public void UpdateBonusResponse(bool powerMode, int powerValue)
    {
        bonusSpin = powerMode;
        bonusValue = powerValue;
    }

    /// <summary>
    /// Starts a new round. The countdown coroutine is created before the state changes but is
    /// started only at the end, after ChangeState(COUNTDOWN), so its loop condition sees COUNTDOWN
    /// when it begins.
    /// </summary>
    public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string dTime)
    {
        spinID = sID;
        UpdateNextSpinTxt(dTime);
        if (countdownTimerCo != null) {
            StopCoroutine(countdownTimerCo);
        }
        countdownTimerCo = StartCountdown();
        UpdateBalance(balance);
        ResetBetButtons();
        UpdateRoomID(roomID);
        gameTime = gTime;

        UpdateTimer(gameTime, GameUtil.TimeFormat.MIN_SEC);

        GameController.Instance.lagProcessed = false;

        ChangeState(GameUtil.GameState.COUNTDOWN);
        UpdateBonusResponse(powerM, powerV);
        wheelController.ShowBonusOnReset();
        // Empties the slip again after the COUNTDOWN case's own clear. inPlay is shown as it
        // stands.
        seatBetDict.Clear();
        UpdateInPlayChips(inPlay);

        StopCoroutine(countdownTimerCo);
        StartCoroutine(countdownTimerCo);
    }



    public void UpdateHistoryResponse(string cmd, SFSObject obj)
    {

    }

    /// <summary>
    /// A ticket id of "0" marks a failed save. Both parameters hide the fields of the same names.
    /// Whether the save failed or not, the slip is emptied and inPlay is zeroed without a refund. A
    /// print job is made only for a successful save with printing on.
    /// </summary>
    public void UpdateBetSavedResponse(GameUtil.GameHistory ticketData, int balance, string ticketID,string nextSpinHis)
    {
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_STW.TICKET_SAVED_FAILED);
        }
        else
        {
            UpdateStatusMsg(Constants_STW.TICKET_SAVED);
            if (GameController.Instance.printTicket)
            {
                UIManager.Instance.printJob.CreateData(ticketData, GameUtil.PrintType.BETSAVED, 0);
            }
        }
        UpdateBalance(balance);
        seatBetDict.Clear();
        inPlay = 0;
        UpdateInPlayChips(inPlay);
    }

    /// <summary>
    /// "0" means the claim was refused. Otherwise the stored balance is the server's balance minus
    /// the local stake. Every history entry whose ticket id text matches is printed, and the
    /// history panel is refreshed if it is open.
    /// </summary>
    public void UpdateClaimTicketResponse(string ticketID, int bal)
    {
        if (ticketID == "0")
        {
            UpdateStatusMsg(Constants_STW.INVALID_CLAIM);
        }
        else
        {
            balance = bal - inPlay;
            UpdateBalance(balance);

            UpdateStatusMsg(Constants_STW.TICKET_CLAIMED);

            if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
            {
                foreach (GameUtil.GameHistory item in GameController.Instance.gameHistory)
                {
                    if (item.ticketId.ToString() == ticketID)
                    {
                        UIManager.Instance.printJob.CreateData(item, GameUtil.PrintType.CLAIM, 0);
                    }
                }
            }

            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.OnHistoryClicked(true);
            }
        }
    }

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
    /// Printing needs the HTTP fetch, so the print jobs are made later when LoadData finishes. The
    /// balance and the status message are updated at once.
    /// </summary>
    public void UpdateClaimTodayTicketResponse(int bal)
    {
        if (GameController.Instance.printTicket && GameController.Instance.printClaimTicket)
        {
            PrintTicketsREST(GameUtil.PrintType.ALL_CLAIM);
        }
        balance = bal - inPlay;
        UpdateBalance(balance);
        UpdateStatusMsg(Constants_STW.ALL_TICKETS_CLAIMED);
        if (infoPanel.gameObject.activeSelf)
        {
            infoPanel.OnHistoryClicked(true);
        }
    }

    public void UpdateNotClaimedResponse(string cmd, SFSObject obj)
    {

    }

    /// <summary>
    /// "0" means the cancel failed. A success stores bal minus inPlay, refreshes an open history
    /// panel, and prints every matching history entry when cancel printing is on.
    /// </summary>
    public void UpdateDeleteResponse(string tid, int bal)
    {
        if (tid == "0")
        {
            UpdateStatusMsg(Constants_STW.TICKET_CANCEL_FAILED);
        }
        else
        {
            balance = bal - inPlay;
            UpdateBalance(balance);
            UpdateStatusMsg(Constants_STW.TICKET_CANCELED);
            if (infoPanel.gameObject.activeSelf)
            {
                infoPanel.OnHistoryClicked(true);
            }
            if (GameController.Instance.printTicket && GameController.Instance.printCancelTicket)
            {
                foreach (GameUtil.GameHistory item in GameController.Instance.gameHistory)
                {
                    if (item.ticketId.ToString() == tid)
                    {
                        UIManager.Instance.printJob.CreateData(item, GameUtil.PrintType.CANCEL, 0);
                    }
                }
            }
        }
        Debug.Log(balance);
        Debug.Log(tid + " delete ticket");
    }

    /// <summary>
    /// Each seat the server lists replaces the local stake on that seat, since removing and then
    /// adding works as an assignment. Seats not listed keep their local stake. Balance and in-play
    /// are shown from the server but not stored.
    /// </summary>
    public void UpdateRebetResponse(ISFSArray seatsChipsArr, int bal, int betInplay)
    {
        if (seatsChipsArr != null && seatsChipsArr.Count > 0)
        {
            foreach (SFSObject seatChipObj in seatsChipsArr)
            {
                string seatNo = seatChipObj.GetText("seat");
                int chip = seatChipObj.GetInt("bet");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    public void UpdateClrSbResponse(int bal, string seatNo, int lastBet, int betInplay)
    {
    }

    /// <summary>
    /// Applies the server's per-seat totals the same way as the rebet response.
    /// </summary>
    public void UpdateBetArrResponse(ISFSArray bets, int betInplay, int bal)
    {
        if (bets != null && bets.Count > 0)
        {
            foreach (SFSObject seatChip in bets)
            {
                int chip = seatChip.GetInt("bet");
                string seatNo = seatChip.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    /// <summary>
    /// A seat the server returns with 0 chips is dropped from the slip. Once no seat is left, clear
    /// and double are disabled.
    /// </summary>
    public void UpdateClrMbResponse(ISFSArray undobets, int bal, int betInplay)
    {
        if (undobets != null && undobets.Count > 0)
        {
            foreach (SFSObject seatChip in undobets)
            {
                int chip = seatChip.GetInt("bet");
                string seatNo = seatChip.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                if (chip > 0)
                {
                    seatBetDict.Add(seatNo, chip);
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
    /// Same per-seat replacement as the other array responses.
    /// </summary>
    public void UpdateRandomBetResponse(ISFSArray randomBets, int bal, int betInplay)
    {
        if (randomBets != null && randomBets.Count > 0)
        {
            foreach (SFSObject seatChip in randomBets)
            {
                int chip = seatChip.GetInt("bet");
                string seatNo = seatChip.GetText("seat");
                UpdateChipsOnSeat(seatNo, chip);
                seatBetDict.Remove(seatNo);
                seatBetDict.Add(seatNo, chip);
            }
        }
        UpdateBalance(bal);
        UpdateInPlayChips(betInplay);
    }

    public void UpdatePaySlipResponse(string cmd, SFSObject obj)
    {

    }

    /// <summary>
    /// When the server reports nothing in play, SendClearRequest refunds the local inPlay to
    /// balance and empties the slip, but only during COUNTDOWN.
    /// </summary>
    public void UpdateBetResponse(int bal, int betInplay)
    {
        if(betInplay <= 0) {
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
    /// <summary>
    /// For example, from gameTime 8 three ticks reach 5 and switch to STOP_BETTING, and five more
    /// reach 0 and switch to STOP_COUNTDOWN, which ends the loop. gameTime is set from whole
    /// seconds and drops by 1 each tick, so a start above 5 passes through exactly 5.
    /// </summary>
    public IEnumerator StartCountdown()
    {
        while (gameTime > 0 && (gameState == GameUtil.GameState.COUNTDOWN || gameState == GameUtil.GameState.STOP_BETTING))
        {
            yield return new WaitForSeconds(1f);
            UpdateGameTimer(1, false);
            if (gameTime <= 5f && gameTime == 5f)
            {
                ChangeState(GameUtil.GameState.STOP_BETTING);
            }
            if (gameTime <= 0f)
            {
                ChangeState(GameUtil.GameState.STOP_COUNTDOWN);
            }
        }
    }

    /// <summary>
    /// The lock serialises each change to gameTime. The value is clamped at 0, and hide skips the
    /// on-screen timer update.
    /// </summary>
    public void UpdateGameTimer(int seconds, bool hide)
    {
        lock (lock_)
        {
            gameTime -= seconds;
            if (gameTime < 0f)
            {
                gameTime = 0f;
            }
            if (!hide)
            {
                UpdateTimer(gameTime, GameUtil.TimeFormat.MIN_SEC);
            }
        }
    }

    /// <summary>
    /// MIN_SEC splits the value into minutes and seconds, for example 75 gives minutes 1 and
    /// seconds 15, shown as "01:15". The colour is normal above 15 seconds, last-chance from just
    /// over 5 up to 15, and no-bet at 5 or below.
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
                timerTxt.text = secs.ToString("00");
                break;
        }
        if(secs <= 15f && secs > 5f)
        {
            timerTxt.color = lastChanceTimeColor;
        }
        else if(secs <= 5f)
        {
            timerTxt.color = noBetTimeColor;
        }
        else if(secs > 15f)
        {
            timerTxt.color = normalTimeColor;
        }
        // The fill grows as time runs out on a 90-second scale, for example 45 seconds left gives
        // 0.5 and 0 seconds gives 1.
        timerBG.fillAmount = 1f - (secs / 90f);
    }

    /// <summary>
    /// Asks the server for today's tickets and hands them to LoadData, which decides what to print
    /// according to pType.
    /// </summary>
    void PrintTicketsREST(GameUtil.PrintType pType)
    {
        DateTime epochStart = new DateTime(1970, 1, 1);

        // Local midnight today, measured from the Unix epoch. fromDate and toDate are the same
        // value, so the query names a single day.
        DateTime startOfToday = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan epochTimeSpan = new TimeSpan(startOfToday.Ticks - epochStart.Ticks);


        // The "####" pattern writes the whole millisecond count as plain digits, with no group
        // separators and no decimals.
        string fromDate = epochTimeSpan.TotalMilliseconds.ToString("####");
        string toDate = fromDate;
        // The request time is taken in UTC and formatted with the invariant culture, so the
        // device's locale does not change it.
        string time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);


        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" +
          GameController.Instance.userName + "&game=" + gameID + "&fromDate=" + fromDate + "&toDate=" + toDate +
          "&time=" + time;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www, pType));
    }
    /// <summary>
    /// LoadData calls this only after the request is done, so it returns the response text there.
    /// </summary>
    string jsonData(WWW url)
    {
        if (url.isDone)
        {
            return url.text;
        }
        else {
            return "not loaded";
        }
    }


    /// <summary>
    /// Checks once a frame until the request finishes, then parses the text as a JSON array of
    /// tickets. The shared GameController.gameHistory is emptied and refilled from that array
    /// before any printing happens.
    /// </summary>
    IEnumerator LoadData(WWW url, GameUtil.PrintType pType)
    {
        while (!url.isDone)
        {
            yield return null;
        }
        string data = jsonData(url);
        JsonData tickets = JsonMapper.ToObject(data);

        GameController.Instance.gameHistory.Clear();

        // Casts on JsonData throw if a field is missing or has another JSON type, and one bad
        // record aborts the rest of the coroutine; points and prizes are read whole or fractional.
        for (int i = 0; i < tickets.Count; i++)
        {
            int tId = (int)tickets[i]["ticketId"];
            int pCs = (int)tickets[i]["playedChips"];
            int wCs = (int)tickets[i]["winChips"];
            bool claimedd = (bool)tickets[i]["claimed"];
            int gameIdd = (int)tickets[i]["gameId"];
            double comm = tickets[i]["galrilixPoints"].IsDouble ? (double)tickets[i]["galrilixPoints"] : (int)tickets[i]["galrilixPoints"];
            string LN = (string)tickets[i]["luckyNo"];
            int PSV = (int)tickets[i]["bonusSpinVal"];
            string ticketTime = (string)tickets[i]["ticketTime"];
            bool canceled = (bool)tickets[i]["cancelled"];
            bool hasBonus = (bool)tickets[i]["bonusSpin"];

            List<GameUtil.Bets> singles = new List<GameUtil.Bets>();
            List<GameUtil.Bets> groups = new List<GameUtil.Bets>();
            List<GameUtil.Bets> splits = new List<GameUtil.Bets>();
            List<GameUtil.GroupBets> groupBets = new List<GameUtil.GroupBets>();

            // Builds the ticket label the same way as UpdateRoomID, for example gameId 1234
            // becomes "12SW34".
            string tickID = gameIdd.ToString();
            int mid = tickID.Length / 2;
            string first = tickID.Substring(0, mid);
            string last = tickID.Substring(mid, tickID.Length - mid);
            tickID = first + "SW" + last;


            for (int j = 0; j < tickets[i]["bets"].Count; j++)
            {
                string seatNo = (string)tickets[i]["bets"][j]["seatNo"];
                int chips = (int)tickets[i]["bets"][j]["chips"];
                double prize = tickets[i]["bets"][j]["prize"].IsDouble ? (double)tickets[i]["bets"][j]["prize"] : (int)tickets[i]["bets"][j]["prize"];

                GameUtil.Bets ticketBets = new GameUtil.Bets(seatNo, chips, prize);

                // The length of the seat name decides the list: one character for singles, two for
                // groups, three for splits. A bet whose seat name has any other length is dropped.
                if (seatNo.Length == 1)
                {
                    singles.Add(ticketBets);
                }
                else if (seatNo.Length == 2)
                {
                    groups.Add(ticketBets);
                }
                else if (seatNo.Length == 3)
                {
                    splits.Add(ticketBets);
                }

            }
            // Within each list every seat name has the same length, so for digit names string
            // order matches numeric order, for example "3" sorts before "7".
            singles.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
            groups.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
            splits.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));

            for (int j = 0; j < tickets[i]["groupBets"].Count; j++)
            {
                string groupname = (string)tickets[i]["groupBets"][j]["group"];
                string seatNo = (string)tickets[i]["groupBets"][j]["seatNo"];
                int chips = (int)tickets[i]["groupBets"][j]["chips"];
                double prize = tickets[i]["groupBets"][j]["prize"].IsDouble ? (double)tickets[i]["groupBets"][j]["prize"] : (int)tickets[i]["groupBets"][j]["prize"];

                GameUtil.GroupBets ticketBets = new GameUtil.GroupBets(groupname, seatNo, chips, prize);

                groupBets.Add(ticketBets);
            }

            GameUtil.GameHistory ticket = new GameUtil.GameHistory(pCs, wCs, tickID, claimedd, tId, singles, groups, splits,
                LN, PSV, drawTime, ticketTime, canceled, comm, groupBets);

            GameController.Instance.gameHistory.Add(ticket);
        }
        // BETSAVED prints the entry that matches the ticketID field. AUTO_CLAIM prints the entries
        // from this game, and ALL_CLAIM prints the ids in allClaimTickets.
        if (GameController.Instance.printTicket)
        {
            if (pType == GameUtil.PrintType.BETSAVED)
            {
                foreach (GameUtil.GameHistory item in GameController.Instance.gameHistory)
                {
                    if (item.ticketId.ToString() == ticketID)
                    {
                        UIManager.Instance.printJob.CreateData(item, pType, 0);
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
    void PrintTickets(GameUtil.PrintType pType)
    {
        // The print index counts only tickets from the current game, so printed jobs are
        // numbered 0, 1, 2 within that game.
        int index = 0;
        foreach (GameUtil.GameHistory item in GameController.Instance.gameHistory)
        {
            if (item.gameId == gameID)
            {
                UIManager.Instance.printJob.CreateData(item, pType, index);
                index++;
            }
        }
    }
    /// <summary>
    /// The print index is a ticket's position in allClaimTickets, so a ticket missing from the
    /// history leaves a gap in the numbering. Two history entries with the same id both print with
    /// the same index.
    /// </summary>
    void PrintAllTickets(GameUtil.PrintType pType)
    {
        for (int i = 0; i < allClaimTickets.Count; i++)
        {
            foreach (GameUtil.GameHistory item in GameController.Instance.gameHistory)
            {
                if (item.ticketId == allClaimTickets[i])
                {
                    UIManager.Instance.printJob.CreateData(item, pType, i);
                }
            }
        }
    }
    /// <summary>
    /// The ticket number goes to the server as a long together with the command text.
    /// </summary>
    public void SendClaimRequest(string data)
    {
        // Empty or non-numeric text is rejected before the request is sent.
        long ticketNo;
        if (long.TryParse(data, out ticketNo))
        {
            Debug.Log("Ticket claim request sent");
            SFSObject claimData = new SFSObject();
            claimData.PutLong("ticket_id", ticketNo);
            claimData.PutUtfString("cmd", "claim_ticket");

            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", claimData);
        }
        else
        {
            UpdateStatusMsg(Constants_STW.INVALID_CLAIM);
        }
    }
    /// <summary>
    /// previousBetDict is replaced only when the slip has stakes, so sending an empty slip keeps
    /// the earlier one for repeat. Each seat becomes an object with "seat" and "bet", and an empty
    /// slip is still sent as an empty array. This method does not check the game state.
    /// </summary>
    public void SendAllBetRequest()
    {
        if (seatBetDict.Count > 0)
        {
            EnableGameButtons(GameUtil.ButtonType.REPEAT, true);
            previousBetDict.Clear();
            foreach (KeyValuePair<string,int> item in seatBetDict)
            {
                previousBetDict.Add(item.Key, item.Value);
            }

        }

        ISFSArray betsArray = new SFSArray();
        foreach (var item in seatBetDict)
        {
            ISFSObject betArrayList = new SFSObject();
            betArrayList.PutText("seat", item.Key);
            betArrayList.PutInt("bet", item.Value);
            betsArray.AddSFSObject(betArrayList);
        }
        ISFSObject NetworkData = new SFSObject();
        NetworkData.PutSFSArray("bets", betsArray);

        NetworkData.PutUtfString("cmd", "bet");

        // Send a custom request to Server Extension
        SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", NetworkData);

    }

    /// <summary>
    /// Hides the win label whenever a seat changes. GameObject.Find must find an active object with
    /// this seat name, or the call throws NullReferenceException.
    /// </summary>
    void UpdateChipsOnSeat(string seatNo, int chip)
    {
        EnableWinLabel(false);
        if (GameObject.Find(seatNo).GetComponent<Button_STW>())
        {
            Button_STW curSeat = GameObject.Find(seatNo).GetComponent<Button_STW>();
            curSeat.ValueUpdates(chip, false);
        }
    }
    /// <summary>
    /// Adds the selected chip to the seat. For example, with a limit of 100, a seat holding 20 and
    /// a chip of 10, validation sees a total of 30 and passes. Balance 500 becomes 490, inPlay
    /// rises by 10 and the seat shows 30.
    /// </summary>
    public void SendBetRequest(string seat, Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                int curBet = betChipsController.curSelectedChip;
                ValidateSingleBet(curBet, seat);
                inPlay += curBet;
                balance -= curBet;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                int updatedBet = 0;
                if (seatBetDict.ContainsKey(seat))
                {
                    updatedBet = seatBetDict[seat];
                }
                updatedBet += curBet;
                seatBetDict[seat] = updatedBet;
                UpdateChipsOnSeat(seat, updatedBet);
                
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
    }
    /// <summary>
    /// Sets the seat to an absolute stake. For example, a seat holding 20 set to 50 validates a
    /// change of 30, refunds the 20, charges the 50 and so costs 30 in total. Lowering a stake
    /// gives a negative change, which passes the balance check.
    /// </summary>
    public void SendBetRequest(string seat, int currentBet, Action<Exception> onError)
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
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);
            }
        }
    }
    /// <summary>
    /// Refunds prevRandBets and clears the previous random seats, but those seats are cleared only
    /// when the new array has entries. Each new bet replaces the seat's stake rather than adding to
    /// it, and there is no balance check. For example, with limit 100 and bets of 50 on "2" and 150
    /// on "6", seat "2" is set to 50, seat "6" is skipped, 50 is charged and the limit message
    /// appears.
    /// </summary>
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
            balance += prevRandBets;
            inPlay -= prevRandBets;
            int randPlayBet = 0;
            bool isLimitReached = false;
            if (betArray != null && betArray.Count > 0)
            {
                foreach (SFSObject seatChip in betArray)
                {
                    bool individualLimit = false;
                    int bet = seatChip.GetInt("bet");
                    string seat = seatChip.GetText("seat");
                    int index = seat.Length;
                    switch (index)
                    {
                        case 1:
                            if (bet > singleBetLimit)
                            {
                                individualLimit = true;
                            }
                            break;
                    }
                    if(!individualLimit)
                    {
                        seatBetDict[seat] = bet;

                        UpdateChipsOnSeat(seat, bet);
                        randPlayBet += bet;
                    }
                    else
                    {
                        isLimitReached = individualLimit;
                    }
                }
            }
            balance -= randPlayBet;
            inPlay += randPlayBet;

            UpdateBalance(balance);
            UpdateInPlayChips(inPlay);
            if (isLimitReached)
            {
                UpdateStatusMsg(Constants_STW.MAX_LIMIT_REACHED);
            }
          
        }
    }
    /// <summary>
    /// Doubles seats in the dictionary's enumeration order while the running total stays within
    /// balance. For example, with stakes of 30 on "2" and 50 on "5" and a balance of 60, the totals
    /// are 30 and 80, so only "2" is doubled, to 60, and 30 is charged. Because 80 is more than 60,
    /// the not-enough message also appears.
    /// </summary>
    public void SendDoubleRequest(Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateDoubleBet();
                int chipsRequired = 0;
                List<string> eligibleSeatsForDouble = new List<string>();
                foreach (var item in seatBetDict)
                {
                    chipsRequired += item.Value;
                    if (chipsRequired <= balance)
                    {
                        eligibleSeatsForDouble.Add(item.Key);
                    }
                }
                Debug.Log("chipsRequired after: " + chipsRequired);
                int doubleBetValue = 0;
                bool isLimitReached = false;
                foreach (string seat in eligibleSeatsForDouble)
                {
                    bool individualLimit = false;
                    int curSeatChips = 0;
                    if (seatBetDict.ContainsKey(seat))
                    {
                        curSeatChips = seatBetDict[seat];
                    }

                    int currentSeatDoubleBet = curSeatChips * 2;
                    int index = seat.Length;
                    switch (index)
                    {
                        case 1:
                            if (currentSeatDoubleBet > singleBetLimit)
                            {
                                individualLimit = true;
                            }
                            break;
                    }
                    if (!individualLimit)
                    {
                        UpdateChipsOnSeat(seat, currentSeatDoubleBet);

                        seatBetDict[seat] = currentSeatDoubleBet;
                        // Doubling adds the seat's current stake once more, so only that amount is
                        // charged.
                        doubleBetValue += curSeatChips;
                    }
                    else
                    {
                        isLimitReached = individualLimit;
                    }
                }

                Debug.Log("chipsRequired: " + chipsRequired + ", balance: " + balance);
                if (chipsRequired > balance)
                {
                    UpdateStatusMsg(Constants_STW.NOT_ENOUGH_POINTS);
                }
                if (isLimitReached)
                {
                    UpdateStatusMsg(Constants_STW.MAX_LIMIT_REACHED);
                }
                balance -= doubleBetValue;
                inPlay += doubleBetValue;
                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);
                
            }
            catch (Exception e )
            {
                onError(e);
            }
        }
    }
    /// <summary>
    /// For example, with current stakes of 20 on "1" and 20 on "4" and a previous slip of 100 on
    /// "4", 40 is refunded and 100 applied, a net cost of 60. Seat "1" ends up empty. Repeat is
    /// disabled after one use.
    /// </summary>
    public void SendRebetRequest(Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {
            try
            {
                ValidateRebet();
                int chipsRequired = 0;
                int prevBetValue = 0;
                List<string> curBetSeats = new List<string>();
                foreach (var item in seatBetDict)
                {
                    chipsRequired += item.Value;
                    curBetSeats.Add(item.Key);
                }
                // The current slip is refunded in full before the previous slip is applied, so the
                // net cost is previous minus current, which ValidateRebet checks against balance.
                foreach (string item in curBetSeats)
                {
                    seatBetDict[item] = 0;
                    UpdateChipsOnSeat(item, 0);
                }

                balance += chipsRequired;
                inPlay -= chipsRequired;

                seatBetDict.Clear();

                foreach (KeyValuePair<string, int> item in previousBetDict)
                {
                    int chips = item.Value;

                    string seatNo = item.Key;

                    UpdateChipsOnSeat(seatNo, chips);
                    seatBetDict[seatNo] = chips;
                    prevBetValue += chips;
                }

                balance -= prevBetValue;
                inPlay += prevBetValue;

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
    /// For example, a chip of 10 on EVEN adds 10 to each of seats 0, 2, 4, 6 and 8, on top of any
    /// stake they already hold, and charges 50 in all.
    /// </summary>
    public void SendBetArrayRequest(int section, bool row, int tab, GameUtil.ButtonType bType, Action<Exception> onError)
    {
        if (gameState == GameUtil.GameState.COUNTDOWN)
        {

            try
            {
                int totalOptimizedChips = 0;

                int optimizedChip = betChipsController.curSelectedChip;
                string seatNo = null;

                ValidateOEBet(bType);
                for (int i = 0; i < 10; i++)
                {
                    seatNo = null;

                    switch (bType)
                    {
                        case GameUtil.ButtonType.EVEN:
                            if (i % 2 == 0)
                            {
                                seatNo = i.ToString();
                                optimizedChip = betChipsController.curSelectedChip;
                                if (seatBetDict.ContainsKey(seatNo))
                                {
                                    optimizedChip += seatBetDict[seatNo];
                                }

                                UpdateChipsOnSeat(seatNo, optimizedChip);
                                seatBetDict[seatNo] = optimizedChip;
                                totalOptimizedChips += betChipsController.curSelectedChip;
                            }
                            break;
                        case GameUtil.ButtonType.ODD:
                            if (i % 2 != 0)
                            {
                                seatNo = i.ToString();
                                optimizedChip = betChipsController.curSelectedChip;
                                if (seatBetDict.ContainsKey(seatNo))
                                {
                                    optimizedChip += seatBetDict[seatNo];
                                }

                                UpdateChipsOnSeat(seatNo, optimizedChip);
                                seatBetDict[seatNo] = optimizedChip;
                                totalOptimizedChips += betChipsController.curSelectedChip;
                            }
                            break;
                    }

                }
                balance -= totalOptimizedChips;
                inPlay += totalOptimizedChips;

                UpdateBalance(balance);
                UpdateInPlayChips(inPlay);

            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                onError(e);

            }
        }
    }

    /// <summary>
    /// For Validating SingleBets
    /// </summary>
    /// <param name="bet">chips to add on seat</param>
    /// <param name="seat">seat to bet</param>
    private void ValidateSingleBet(int bet, string seat)
    {
        // The balance check uses only the chips being added, while the limit check uses the seat's
        // new total. For example, with limit 100 and a seat holding 95, adding 10 gives 105 and
        // throws MaxLimitReachedException. Seat names longer than one character have no limit
        // here.
        int totalBet = bet;
        if (totalBet > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
        
        if (seatBetDict.ContainsKey(seat))
        {
            totalBet += seatBetDict[seat];
        }

        int index = seat.Length;
        switch (index)
        {
            case 1:
                if (totalBet > singleBetLimit)
                {
                    throw new GameUtil.MaxLimitReachedException();
                }
                break;
        }
    }

    /// <summary>
    /// Uses the same running-total rule as SendDoubleRequest. It throws when the slip is empty or
    /// when the first enumerated stake already exceeds balance.
    /// </summary>
    public void ValidateDoubleBet()
    {
        int chipsRequired = 0;
        List<string> eligibleSeatsForDouble = new List<string>();
        foreach (var item in seatBetDict)
        {
            chipsRequired += item.Value;
            if (chipsRequired <= balance)
            {
                eligibleSeatsForDouble.Add(item.Key);
            }
        }

        if (eligibleSeatsForDouble.Count <= 0)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    /// <summary>
    /// Only the net cost has to fit in balance. For example, a previous slip of 100 and current
    /// stakes of 40 need 60, so a balance of 50 throws NotEnoughCoinsException.
    /// </summary>
    public void ValidateRebet()
    {
        int prevBetValue = 0;

        foreach (var item in previousBetDict)
        {
            prevBetValue += item.Value;
        }
        // The stakes now on the board are refunded first.
        foreach (var item in seatBetDict)
        {
            prevBetValue -= item.Value;
        }

        if (prevBetValue > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }
    }

    private void ValidateOEBet(GameUtil.ButtonType bType)
    {
        // Each side covers five seats, so five chips have to fit in balance before any seat limit
        // is checked.
        int chipsRequired = betChipsController.curSelectedChip * 5;

        if (chipsRequired > balance)
        {
            throw new GameUtil.NotEnoughCoinsException();
        }

        List<string> eligibleSeatsForBet = new List<string>();
        eligibleSeatsForBet.Clear();

        // Only the seats of the chosen parity are checked against the single limit.
        for (int i = 0; i < 10; i++)
        {
            string seatNo = null;
            switch (bType)
            {
                case GameUtil.ButtonType.EVEN:
                    seatNo = i.ToString();
                    if (i % 2 == 0)
                        eligibleSeatsForBet.Add(seatNo);
                    break;
                case GameUtil.ButtonType.ODD:
                    seatNo = i.ToString();
                    if (i % 2 == 1)
                        eligibleSeatsForBet.Add(seatNo);
                    break;
            }
        }

        int curSelectedChip = betChipsController.curSelectedChip;
        // Each seat of that parity is checked with the single-seat rule, and the first failure
        // stops the whole bet before any seat changes.
        foreach (string item in eligibleSeatsForBet)
        {
            try
            {
                ValidateSingleBet(curSelectedChip, item);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                throw e;
            }
        }
    }
    //clears all at a time
    public void SendClearRequest(bool betClr = false)
    {
        // With betClr set, the chips have been sent as a bet, so inPlay is dropped without a
        // refund. Otherwise inPlay goes back to balance. In both cases the slip and every seat's
        // display are cleared, and repeat is enabled only when a previous slip exists.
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
            foreach (Button_STW item in betButtons)
            {
                item.Clear();
            }
            EnableGameButtons(GameUtil.ButtonType.EVEN, true);
            EnableGameButtons(GameUtil.ButtonType.ODD, true);
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
            EnableGameButtons(GameUtil.ButtonType.REPEAT, previousBetDict.Count > 0);
        }
    }

    /// <summary>
    /// lastBet is refunded even when it is zero or less. When it is positive, the seat must already
    /// be in seatBetDict or the lookup throws KeyNotFoundException, and a seat lowered to 0 stays
    /// in the dictionary.
    /// </summary>
    public void SendClearSingleBetRequest(int lastBet, string seat)
    {
        balance += lastBet;
        inPlay -= lastBet;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);

        if (lastBet > 0)
        {
            int currBet = seatBetDict[seat];
            currBet -= lastBet;
            seatBetDict[seat] = currBet;
            OnUndo(seat, currBet);
        }
    }

    /// <summary>
    /// Passes the seat's remaining stake to its button, using the same name lookup as
    /// UpdateChipsOnSeat.
    /// </summary>
    void OnUndo(string seat, int netChips)
    {
        if (GameObject.Find(seat).GetComponent<Button_STW>())
        {
            Button_STW curSeat = GameObject.Find(seat).GetComponent<Button_STW>();
            curSeat.OnUndo(netChips);
        }
    }

    public void SendUndoGroupBetRequest(Dictionary<string, int> betArray)
    {
        int currBet;
        int undoValue = 0;
        if (betArray != null && betArray.Count > 0)
        {
            foreach (KeyValuePair<string, int> bet in betArray)
            {
                int chip = bet.Value;
                string seatNo = bet.Key;
                undoValue += chip;

                // Every undo seat must already be in seatBetDict. A seat reduced to zero leaves it,
                // so the count check below fires when no stake remains.
                currBet = seatBetDict[seatNo];
                currBet -= chip;
                seatBetDict[seatNo] = currBet;
                if (currBet == 0)
                    seatBetDict.Remove(seatNo);
                OnUndo(seatNo, currBet);
            }
        }
        balance += undoValue;
        inPlay -= undoValue;
        UpdateBalance(balance);
        UpdateInPlayChips(inPlay);
        if (seatBetDict.Count <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }
    }

    /// <summary>
    /// Keys follow list order from 0, which is the order ShowSpinHistory receives.
    /// </summary>
    void UpdateSpinHistory(List<GameUtil.SpinHistory> dt)
    {
        spinHistoryDict.Clear();

        int i = 0;
        foreach (var item in dt)
        {
            spinHistoryDict.Add(i, item);
            i++;
        }
    }

    #endregion Server Updates Methods 
    /// <summary>
    /// Assigning the state directly skips ChangeState, so no UI changes. The countdown loop stops
    /// at its next check because the state no longer matches.
    /// </summary>
    public void StopGame()
    {
        gameState = GameUtil.GameState.STOP_COUNTDOWN;
    }

    /// <summary>
    /// Runs after the server confirms a clear. It resets the history, the slip, the seat displays
    /// and the chip selection, but does not touch balance or inPlay.
    /// </summary>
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

    /// <summary>
    /// Clears the display of every seat but leaves seatBetDict alone. Clear and double are disabled
    /// only when the remaining stakes on these buttons add up to zero or less, and info is turned
    /// on every time.
    /// </summary>
    public void ResetBetButtons()
    {
        int seatsBet = 0;
        foreach (var item in betButtons)
        {
            
            item.Clear();
            if (seatBetDict.ContainsKey(item.seat))
            {
                seatsBet += seatBetDict[item.seat];
            }
                  
        }
        if (seatsBet <= 0)
        {
            EnableGameButtons(GameUtil.ButtonType.CLEAR, false);
            EnableGameButtons(GameUtil.ButtonType.DOUBLE, false);
        }
        EnableGameButtons(GameUtil.ButtonType.INFO, true);
    }

}
