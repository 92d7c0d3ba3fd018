/*
 * Runs one round after another from the server's calls through GameCentre. UpdateInitResponse and
 * UpdateResetResponse start a round with StartRound, which restarts a coroutine that takes one
 * second off gameTime per tick, moving to STOP_BETTING at 5 and to STOP_COUNTDOWN at 0.
 * UpdateLuckyResponse then waits for the timer to reach zero before it shows the draw and the win.
 * Ticket answers update the balance held by GameController.Instance and the status line, and may
 * then print a slip and reload the info panel. Subclasses supply the round-number mark and open,
 * close and reload their info panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Aptitude;

namespace GameUtil
{
    /// <summary>
    /// The screen of a game without a betting board (FC, 20C): the round's timer, draw and win, the
    /// balance, what the server answers about tickets, and the game's info panel.
    /// </summary>
    [RequireComponent(typeof(AudioManager_TC))]
    public abstract class RoundScreen<TInfoPanel> : MonoBehaviour, GameCentre where TInfoPanel : MonoBehaviour
    {
        [Header("Buttons")]
        public Button infoBtn;
        /// <summary>
        /// gameTime is the seconds left; the inspector range is 0 to 180, but each round sets it
        /// from the server, and only whole seconds are ever subtracted.
        /// </summary>
        [Header("Timer Components")]
        [Range(0, 180)]
        public float gameTime;
        public string gameName;
        public string gameID;
        public string spinID;
        [Space]
        public Text timerTxt;
        public Text balanceTxt;
        public Text roomIDTxt;
        public Text drawTimeTxt;
        public Text statusMsgTxt;
        public Text winTxt;
        public Text resultTxt;
        public Text lastResultsTxt;
        [Header("Info Components")]
        public TInfoPanel infoPanel;

        /// <summary>
        /// Every change except StopGame goes through ChangeState; PlayMusic and the countdown loop
        /// read this value.
        /// </summary>
        GameState gameState;

        /// <summary>The game's mark in the middle of the round number.</summary>
        protected abstract string Mark { get; }
        protected abstract void EnableInfoPanel(bool enable);
        /// <summary>Reloads the info panel's tickets when it is open.</summary>
        protected abstract void RefreshInfoPanel();
        /// <summary>
        /// Replaced whole by the init and draw answers; its luckyNo values, in list order, make up
        /// the last-results line.
        /// </summary>
        List<SpinHistory> spinHistory = new List<SpinHistory>();
        /// <summary>
        /// Handles of the running coroutines, kept so that a new round or a new draw stops the old
        /// one first.
        /// </summary>
        IEnumerator waitForGame, countdownTimerCo;
        bool bonusSpin;
        /// <summary>
        /// The power-spin multiplier shown after the draw while bonusSpin is on.
        /// </summary>
        int bonusValue = 1;

        /// <summary>
        /// RequireComponent keeps an AudioManager_TC on this object, so the lookup always finds
        /// one.
        /// </summary>
        internal AudioManager_TC audioManager { get { return GetComponent<AudioManager_TC>(); } }
        public int gameTimeR { get { return (int)gameTime; } }
        public string gameNameR { get { return gameName; } }
        /// <summary>
        /// No copy is kept here: reads and writes go straight to GameController.Instance.
        /// </summary>
        public int balance
        {
            get { return GameController.Instance.playerBalance; }
            set { GameController.Instance.playerBalance = value; }
        }

        void ChangeState(GameState state)
        {
            gameState = state;
            switch (state)
            {
                case GameState.INITIATED:
                    // Audio is unmuted for the reset steps and muted again at the end of this
                    // case, and PlayMusic plays nothing while the state is INITIATED.
                    audioManager.Mute(false);
                    EnableInfoPanel(false);
                    // Listeners are removed first, so repeated InitGame calls leave one handler on
                    // the info button.
                    infoBtn.onClick.RemoveAllListeners();
                    infoBtn.onClick.AddListener(() =>
                    {
                        PlayMusic(Music.BUTTON);
                        EnableInfoPanel(true);
                    });
                    infoBtn.interactable = false;
                    winTxt.text = string.Empty;
                    resultTxt.text = string.Empty;
                    // Shows the stored balance again and clears the status line for the new game.
                    UpdateBalance(balance);
                    UpdateStatusMsg(string.Empty);
                    audioManager.Mute(true);
                    break;
                case GameState.COUNTDOWN:
                    PlayMusic(Music.PLACE_BETS);
                    infoBtn.interactable = true;
                    // Every subclass shows the FC texts.
                    UpdateStatusMsg(FC1.Constants_FC.PLACE_YOUR_CHIPS);
                    break;
                case GameState.STOP_BETTING:
                    PlayMusic(Music.NO_MORE_BET);
                    // Betting closes: the info panel is shut and its button stays locked until the
                    // result is shown.
                    EnableInfoPanel(false);
                    infoBtn.interactable = false;
                    UpdateStatusMsg(FC1.Constants_FC.NO_MORE_PLAY);
                    break;
                case GameState.SHOWING_RESULT:
                    ShowLastResults();
                    // The header's close-game button opens again only once a result is on screen.
                    UIManager.Instance.header.EnableCloseGameBtn(true);
                    infoBtn.interactable = true;
                    break;
            }
        }

        public void InitGame(string gID)
        {
            gameID = gID;
            ChangeState(GameState.INITIATED);
        }

        public void UpdateStatusMsg(string msg)
        {
            statusMsgTxt.text = msg;
        }

        public void PlayMusic(Music music)
        {
            if (gameState != GameState.INITIATED)
                audioManager.PlayMusic(music);
        }

        void UpdateBalance(int data)
        {
            balanceTxt.text = data.ToString();
            UIManager.Instance.UpdateBalance(data);
        }

        /// <summary>
        /// The round number with the game's mark in its middle, as the other games mark theirs.
        /// </summary>
        void UpdateRoomID(string roomid)
        {
            // The mark goes after the first half, rounded down: with mark M, 12345 becomes 12M345,
            // and an empty round number shows only the mark.
            int middle = roomid.Length / 2;
            roomIDTxt.text = roomid.Substring(0, middle) + Mark + roomid.Substring(middle);
        }

        void ShowLastResults()
        {
            lastResultsTxt.text = string.Join(" ", spinHistory.Select(s => s.luckyNo));
        }

        void UpdateTimer()
        {
            // Two-digit display: 7 seconds shows as 07.
            timerTxt.text = gameTime.ToString("00");
        }

        IEnumerator StartCountdown()
        {
            // Each pass waits one second, then takes one off. Starting from 8, the timer reads 7
            // and 6, betting closes at 5, and at 0 the state becomes STOP_COUNTDOWN, which ends
            // the loop; StopGame also ends it at the next check.
            while (gameTime > 0 && (gameState == GameState.COUNTDOWN || gameState == GameState.STOP_BETTING))
            {
                yield return new WaitForSeconds(1);
                UpdateGameTimer(1, false);
                if (gameTime == 5)
                    ChangeState(GameState.STOP_BETTING);
                if (gameTime <= 0)
                    ChangeState(GameState.STOP_COUNTDOWN);
            }
        }

        void StartRound(string roomID, int gTime, string sID, string dTime)
        {
            spinID = sID;
            drawTimeTxt.text = dTime;
            UpdateRoomID(roomID);
            gameTime = gTime;
            UpdateTimer();
            // Clears GameController's lagProcessed flag for the new round.
            GameController.Instance.lagProcessed = false;
            // A round that starts with 5 seconds or less, say 4, skips COUNTDOWN and opens with
            // betting already closed.
            ChangeState(gameTime <= 5 ? GameState.STOP_BETTING : GameState.COUNTDOWN);
            // Only one countdown may run; two would take two seconds off every second.
            if (countdownTimerCo != null)
                StopCoroutine(countdownTimerCo);
            countdownTimerCo = StartCountdown();
            StartCoroutine(countdownTimerCo);
        }

        IEnumerator WaitForGameOver(string lucky, bool hasWin, int winAmount)
        {
            // Checks once per frame, so a draw answer that comes early stays hidden until the
            // timer has reached zero.
            while (gameTime > 0)
            {
                yield return null;
            }
            // With bonusSpin on and bonusValue 3, a draw of 7 shows as 7 3X. Both values are read
            // when the wait ends, so UpdateBonusResponse can still change them.
            resultTxt.text = lucky + (bonusSpin ? " " + bonusValue + "X" : string.Empty);
            winTxt.text = hasWin ? winAmount.ToString() : string.Empty;
            if (hasWin)
            {
                UpdateStatusMsg(FC1.Constants_FC.YOU_WIN);
                PlayMusic(Music.WIN);
                // Shows the stored balance; the win amount is not added here.
                UpdateBalance(balance);
            }
            ChangeState(GameState.SHOWING_RESULT);
        }

        #region GameCentre
        public void StopGame()
        {
            // Sets the state without ChangeState, so no sound plays and the display does not
            // change; the countdown loop stops at its next check.
            gameState = GameState.STOP_COUNTDOWN;
        }

        public void UpdateGameTimer(int seconds, bool hide)
        {
            gameTime -= seconds;
            // Never below zero: 3 seconds minus 5 gives 0. hide skips redrawing the timer text.
            if (gameTime < 0)
                gameTime = 0;
            if (!hide)
                UpdateTimer();
        }

        public void ClearGame()
        {
            spinHistory.Clear();
            lastResultsTxt.text = string.Empty;
        }

        public void UpdateAdjustPointResponse(int aPoint)
        {
            balance -= aPoint;
            UpdateBalance(balance);
            // The message uses the raw amount: 50 reads as Rs.50 has been deducted from your
            // balance.
            UpdateStatusMsg("Rs." + aPoint + " has been deducted from your balance.");
        }

        public void UpdateTransferPointResponse(int tPoint)
        {
            balance += tPoint;
            UpdateBalance(balance);
            UpdateStatusMsg("Rs." + tPoint + " has been added to your balance.");
        }

        public void UpdateInitResponse(int balance, int inplay, string roomID, int gTime, string rules, int singleBetLimit, int doubleBetLimit, int tripleBetLimit, bool powerSpinMode, int powerSpinValue, List<SpinHistory> history, bool gameStarted, string sID, string nextSpin)
        {
            // The first history entry is taken as the latest draw and shown as the current result.
            spinHistory = history;
            if (history.Count > 0)
                resultTxt.text = history[0].luckyNo;
            ShowLastResults();
            bonusSpin = powerSpinMode;
            bonusValue = powerSpinValue;
            // This balance is the parameter, which hides the property, so the server's value is
            // shown without being assigned to the property here.
            UpdateBalance(balance);
            // nextSpin becomes the draw-time text.
            StartRound(roomID, gTime, sID, nextSpin);
        }

        public void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, TotalWinAmount TWA, List<SpinHistory> history, int bal, string gID, bool powerSpinM, int powerSpinV)
        {
            bonusSpin = powerSpinM;
            bonusValue = powerSpinV;
            spinHistory = history;
            // A newer draw replaces a pending one, so only the latest result is shown.
            if (waitForGame != null)
                StopCoroutine(waitForGame);
            waitForGame = WaitForGameOver(luckyNumber, hasWin, winAmount);
            StartCoroutine(waitForGame);
        }

        public void UpdateCheckNetworkResponse(string cmd, SFSObject obj)
        {
        }

        public void UpdateStopResponse(string cmd, SFSObject obj)
        {
        }

        public void UpdateBonusResponse(bool powerMode, int powerValue)
        {
            bonusSpin = powerMode;
            bonusValue = powerValue;
        }

        public void UpdateResetResponse(string roomID, int gTime, bool powerM, int powerV, string sID, string nextSpin)
        {
            winTxt.text = string.Empty;
            UpdateBalance(balance);
            StartRound(roomID, gTime, sID, nextSpin);
        }

        public void UpdateBetSavedResponse(GameHistory ticketData, int bal, string ticketID, string nextSpinHis)
        {
            // A ticket ID of 0 means the bet was not saved: only the status line changes, and the
            // balance stays as shown.
            if (ticketID == "0")
            {
                UpdateStatusMsg(FC1.Constants_FC.TICKET_SAVED_FAILED);
                return;
            }
            UpdateBalance(bal);
            UpdateStatusMsg(FC1.Constants_FC.TICKET_SAVED);
            // Prints from ticketData as received, while claims and cancels look the ticket up in
            // the loaded history.
            if (GameController.Instance.printTicket)
                UIManager.Instance.printJob.CreateData(ticketData, PrintType.BETSAVED);
        }

        public void UpdateClaimTicketResponse(string ticketID, int bal)
        {
            if (ticketID == "0")
            {
                UpdateStatusMsg(FC1.Constants_FC.INVALID_CLAIM);
                return;
            }
            UpdateBalance(bal);
            UpdateStatusMsg(FC1.Constants_FC.TICKET_CLAIMED);
            // Player.Build turns printClaimTicket on, so in that setup the slip prints whenever
            // printTicket is also on.
            PrintTicket(ticketID, PrintType.CLAIM, GameController.Instance.printClaimTicket);
            RefreshInfoPanel();
        }

        public void UpdateAutoClaimResponse(bool autoC)
        {
            UpdateStatusMsg(autoC ? "AUTO CLAIM ENABLED" : "AUTO CLAIM DISABLED");
        }

        public void UpdateClaimTodayTicketResponse(int bal)
        {
            UpdateBalance(bal);
            // Claiming all of today's tickets reloads the panel without printing anything.
            UpdateStatusMsg(FC1.Constants_FC.ALL_TICKETS_CLAIMED);
            RefreshInfoPanel();
        }

        public void UpdateNotClaimedResponse(string cmd, SFSObject obj)
        {
        }

        public void UpdateDeleteResponse(string tid, int bal)
        {
            if (tid == "0")
            {
                UpdateStatusMsg(FC1.Constants_FC.TICKET_CANCEL_FAILED);
                return;
            }
            UpdateBalance(bal);
            UpdateStatusMsg(FC1.Constants_FC.TICKET_CANCELED);
            PrintTicket(tid, PrintType.CANCEL, GameController.Instance.printCancelTicket);
            RefreshInfoPanel();
        }

        /// <summary>
        /// Prints the slip of a ticket the info panel has loaded, when printing is on.
        /// </summary>
        void PrintTicket(string ticketID, PrintType printType, bool printThis)
        {
            // Both the global printTicket flag and the flag for this kind of slip must be on.
            if (!GameController.Instance.printTicket || !printThis)
                return;
            // Prints every loaded ticket whose ticketId as text equals ticketID. Nothing prints
            // when the ticket is not loaded, and 0042 never matches 42.
            foreach (GameHistory ticket in GameController.Instance.gameHistory)
            {
                if (ticket.ticketId.ToString() == ticketID)
                    UIManager.Instance.printJob.CreateData(ticket, printType);
            }
        }

        public void UpdateBetResponse(int bal, int betInplay)
        {
            UpdateBalance(bal);
        }

        public void UpdateStopBettingResponse()
        {
            // The server can close betting before the local timer reaches 5.
            ChangeState(GameState.STOP_BETTING);
        }

        public void UpdateBetNotSavedResponse()
        {
        }

        public void UpdateClearResponse(int bal, int betInplay)
        {
            UpdateBalance(bal);
        }

        public void UpdateBettingResponse(ISFSObject dt, int bal, int betInplay)
        {
        }

        public void UpdateDoubleResponse(int bal, int betInplay, ISFSArray seatsChipsDoubeArr)
        {
        }

        public void SendClaimRequest(string data)
        {
            long ticketNo;
            // A ticket number that is empty or not a whole number is refused here, with no request
            // sent to the server.
            if (!long.TryParse(data, out ticketNo))
            {
                UpdateStatusMsg(FC1.Constants_FC.INVALID_CLAIM);
                return;
            }
            SFSObject obj = new SFSObject();
            // The request carries the ticket number as a long under ticket_id, along with the
            // command name claim_ticket.
            obj.PutLong("ticket_id", ticketNo);
            obj.PutUtfString("cmd", "claim_ticket");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", obj);
        }
        #endregion
    }
}
