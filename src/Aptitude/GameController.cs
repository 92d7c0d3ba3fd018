/*
 * Connects the networking layer to the UI: it subscribes to SFSConnect events at startup, keeps
 * the latest server balance and per-game state in fields, and turns each server message into a
 * UIManager update. Start registers the connection, lobby, room and ping handlers and then calls
 * Reconnect. Extension replies reach OnExtensionResponse only between AddListener, called on UDP
 * init success, and RemoveListener. Stop, logout, room leave, connection loss and Disconnect each
 * run RemoveListener and move the lobby to a new state. The playerBalance and autoClaim fields are
 * overwritten by whichever reply arrived last.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

namespace Aptitude
{
    /// <summary>
    /// GameController class manages SFSConnect events and UIManager updates
    /// </summary>
    public class GameController : MonoBehaviour
    {

        #region Private Fields

        /// <summary>
        /// Cached result of the Instance lookup, filled the first time Instance is read while it is
        /// still null.
        /// </summary>
        private static GameController instance;
        /// <summary>
        /// Latches OnPingPong so it handles only one ping while a game timer runs; this file only
        /// ever sets it to true.
        /// </summary>
        internal bool lagProcessed;
        /// <summary>
        /// Game names from the comma-separated rooms string of the last lobby data, replaced in
        /// full on each update.
        /// </summary>
        internal List<string> assginedGames = new List<string>();

        #endregion Private Fields

        #region Public Fields

        public string userName;
        public int playerBalance;
        public bool autoClaim;
        public bool printTicket;
        public bool printClaimTicket;
        public bool printCancelTicket;
        public bool playerBonus;
        public const string domainURL = "http://203.0.113.10/SS/";
        public const string baseURL = "http://203.0.113.10/SS/SS_API/api/";
        /// <summary>
        /// Maps a section number to its prize for the game being joined, filled from the init
        /// reply's prize_chips.
        /// </summary>
        public Dictionary<int, int> betPriceMap = new Dictionary<int, int>();
        public List<GameUtil.GameHistory> gameHistory = new List<GameUtil.GameHistory>();

        #endregion Public Fields

        #region Public Properties

        public static GameController Instance
        {
            get
            {
                // FindObjectOfType searches the loaded scene, so the lookup runs only until a
                // GameController is found and cached. It returns null if none is present.
                if (instance == null)
                {
                    instance = FindObjectOfType<GameController>();
                }

                return instance;
            }
        }

        #endregion Public Properties

        #region Unity Callbacks

        private void Start()
        {
            // Every handler is attached before Reconnect runs, so an immediate connection or
            // failure callback already has a handler.
            SFSConnect.Instance.onPingPong += OnPingPong;

            SFSConnect.Instance.onConnection += OnConnection;
            SFSConnect.Instance.onUDPInitFailure += OnUDPInitFailure;
            SFSConnect.Instance.onUDPInitSuccess += OnUDPInitSuccess;
            SFSConnect.Instance.onUserDataReceived += OnLobbyDataRecieved;
            SFSConnect.Instance.onRoomJoined += OnRoomJoined;
            SFSConnect.Instance.onConnectionLost += OnConnectionLost;
            SFSConnect.Instance.onLogout += OnLogout;
            SFSConnect.Instance.onUserLeaveRoom += OnUserLeaveRoom;
            // Lets Unity keep running the player while the window is unfocused, so network
            // callbacks and timers keep running in the background.
            Application.runInBackground = true;
            Reconnect();
        }


        #endregion Unity Callbacks

        #region Public Methods

        public void Reconnect()
        {
            // Login input stays disabled until a connection result arrives; OnConnection(true)
            // re-enables the login UI.
            UIManager.Instance.loginPanel.EnableInputFields(false);
            // Initialisation and a live connection are checked separately. An initialised but
            // disconnected client is initialised again before connecting.
            if (!SFSConnect.IsInitialized)
            {
                SFSConnect.Instance.InitSmartFox();
                SFSConnect.Instance.Connect();
            }
            else
            {
                if (SFSConnect.IsConnected)
                {
                    // An existing connection is reused by calling the success handler directly, so
                    // the UI takes the same path as a fresh connect.
                    OnConnection(true);
                }
                else
                {
                    SFSConnect.Instance.InitSmartFox();
                    SFSConnect.Instance.Connect();
                }
            }
        }

        /// <summary>
        /// Extension replies are only handled while subscribed: from joining the lobby or a game
        /// until stop, logout, room leave, connection loss or Disconnect unsubscribe. A second call
        /// keeps a single subscription.
        /// </summary>
        public void AddListener()
        {
            RemoveListener();
            SFSConnect.Instance.onExtensionResponse += OnExtensionResponse;
        }

        /// <summary>
        /// Removing a delegate that is not subscribed leaves a C# event unchanged, so this can be
        /// called any number of times.
        /// </summary>
        public void RemoveListener()
        {
            SFSConnect.Instance.onExtensionResponse -= OnExtensionResponse;
        }

        #endregion Public Methods

        #region CallBack Methods

        /// <summary>
        /// Callback to handle extension response sent from server
        /// </summary>
        /// <param name="cmd">response command</param>
        /// <param name="dt">data object</param>
        private void OnExtensionResponse(string cmd, ISFSObject dt)
        {
            // Any missing key, failed cast or null array in a reply throws into the catch below.
            // The rest of that reply is skipped and the error is logged, so one bad message does
            // not stop later ones.
            try
            {
                Debug.Log("OnExtensionResponse :cmd - " + cmd);
                switch (cmd)
                {
                    case "adjust_points":


                        for (int i = 0; i < dt.GetKeys().Length; i++)
                        {
                            Debug.Log(dt.GetKeys().GetValue(i));
                        }
                        int point = dt.GetInt("adjust_points");
                        UIManager.Instance.UpdateAdjustPointsResponse(point);
                        break;
                    case "transfer_points":

                        for (int i = 0; i < dt.GetKeys().Length; i++)
                        {
                            Debug.Log(dt.GetKeys().GetValue(i));
                        }
                        int tpoint = dt.GetInt("transfer_points");
                        UIManager.Instance.UpdateTransferPointsResponse(tpoint);
                        break;
                    case "init":
                        Debug.Log("OnExtensionResponse : init");
                        // The game id arrives as a long and is passed on as a string, for example
                        // 1024 becomes "1024".
                        string gameID = dt.GetLong("game_id").ToString();
                        string nextSpin = dt.GetText("next_spin");
                        autoClaim = dt.GetBool("auto_claim");
                        Debug.Log(gameID + " " + autoClaim);
                        int userID = dt.GetInt("id");
                        var user = SFSConnect.Instance.GetUserById(userID);
                        // This local hides the userName field, so the field keeps the name set
                        // from lobby data. The name comes from the user looked up by the id in the
                        // reply.
                        string userName = user.Name;
                        playerBalance = dt.GetInt("balance");
                        int inPlay = dt.GetInt("inPlay");
                        int spinNo = dt.GetInt("spin_no");
                        string spinNoStr = spinNo.ToString();
                        int sec = dt.GetInt("sec");
                        List<GameUtil.SpinHistory> spinHistory = new List<GameUtil.SpinHistory>();
                        ISFSArray resultArray = dt.GetSFSArray("result");
                        // Each entry in result becomes one SpinHistory, in the order the server
                        // sent it. An empty array gives an empty history.
                        foreach (ISFSObject result in resultArray)
                        {
                            GameUtil.SpinHistory spinHistoryTemp = new GameUtil.SpinHistory(result.GetText("lucky_no"), result.GetInt("bonus"), result.GetText("time"));
                            spinHistory.Add(spinHistoryTemp);
                        }
                        string rules = dt.GetText("rules");
                        int single_bet_limit = dt.GetInt("single_bet_limit");
                        int double_bet_limit = dt.GetInt("double_bet_limit");
                        int triple_bet_limit = dt.GetInt("triple_bet_limit");
                        bool powerSpinMode = dt.GetBool("power_spin_mode");
                        int powerSpinValue = 0;
                        // A value of 1 stands for no power spin. The lucky case uses the same
                        // convention, treating any psv above 1 as power spin mode.
                        if (powerSpinMode)
                        {
                            powerSpinValue = dt.GetInt("power_spin_value");
                        }
                        else
                        {
                            powerSpinValue = 1;
                        }
                        Debug.Log("powerSpinMode: " + powerSpinMode);
                        Debug.Log("powerSpinValue: " + powerSpinValue);
                        ISFSArray chipsArray = dt.GetSFSArray("prize_chips");
                        // The map holds the prizes of the game being joined: it is cleared before
                        // this init fills it.
                        betPriceMap.Clear();
                        if (chipsArray != null && chipsArray.Count > 0)
                        {
                            // foreach casts each element to SFSObject, so an element of another
                            // type throws and is caught below.
                            foreach (SFSObject chip in chipsArray)
                            {
                                int prize = chip.GetInt("prize");
                                int section = chip.GetInt("section");
                                // Only the first prize per section is kept. For example, sections
                                // (2, 90) then (2, 80) leave {2: 90}. A null or empty chips array
                                // leaves the map empty.
                                if (!betPriceMap.ContainsKey(section))
                                {
                                    betPriceMap.Add(section, prize);

                                }
                            }
                        }
                        bool isGameStarted = dt.GetBool("started");
                        UIManager.Instance.UpdateInitResponse(userName, playerBalance, inPlay, spinNoStr,
                            sec, rules, single_bet_limit, double_bet_limit, triple_bet_limit,
                            powerSpinMode, powerSpinValue, spinHistory, isGameStarted, gameID, nextSpin);
                        break;
                    case "timer":
                        break;
                    case "lucky":
                        // Variables declared in earlier switch sections share one scope with the
                        // whole switch. This case and later ones assign to locals first declared
                        // under init, such as powerSpinValue, powerSpinMode and resultArray.
                        powerSpinValue = dt.GetInt("psv");
                        Debug.Log(powerSpinValue + " psv");
                        // For example, psv 3 turns power spin mode on with value 3, while psv 1 or
                        // 0 turns it off.
                        if (powerSpinValue > 1)
                        {
                            powerSpinMode = true;
                        }
                        else
                        {
                            powerSpinMode = false;
                        }
                        playerBonus = dt.GetBool("psa");
                        string loadLucky = dt.GetText("tc");
                        bool isTotalWin = false;
                        int totalWin = 0;
                        int singleWin = 0;
                        int doubleWin = 0;
                        int tripleWin = 0;
                        int andarWin = 0;
                        int baharWin = 0;
                        GameUtil.TotalWinAmount totalWinAmt = new GameUtil.TotalWinAmount();
                        // Win amounts and the new balance are read only when the reply has a win
                        // key. Without it the UI gets zeroed amounts and the balance stored before
                        // this reply.
                        if (dt.ContainsKey("win"))
                        {
                            isTotalWin = true;
                            totalWin = dt.GetInt("win");
                            singleWin = dt.GetInt("single_bet_won");
                            doubleWin = dt.GetInt("double_bet_won");
                            tripleWin = dt.GetInt("triple_bet_won");
                            totalWinAmt.singleWin = singleWin;
                            totalWinAmt.doubleWin = doubleWin;
                            totalWinAmt.tripleWin = tripleWin;
                            // The andhar and bahar amounts are optional even when there is a win.
                            // A missing key leaves that amount at 0 in totalWinAmt.
                            if (dt.ContainsKey("andhar_bet_won"))
                            {
                                andarWin = dt.GetInt("andhar_bet_won");
                                totalWinAmt.andarWin = andarWin;
                            }

                            if (dt.ContainsKey("bahar_bet_won"))
                            {
                                baharWin = dt.GetInt("bahar_bet_won");
                                totalWinAmt.baharWin = baharWin;
                            }
                            playerBalance = dt.GetInt("balance");
                        }
                        string gid = dt.GetInt("gid").ToString();
                        resultArray = dt.GetSFSArray("lucky_nos");
                        List<GameUtil.SpinHistory> lastSpinHistory = new List<GameUtil.SpinHistory>();
                        foreach (ISFSObject result in resultArray)
                        {
                            GameUtil.SpinHistory spinHistoryTemp = new GameUtil.SpinHistory(result.GetText("lucky_no"), result.GetInt("bonus"), result.GetText("time"));
                            lastSpinHistory.Add(spinHistoryTemp);
                        }

                        UIManager.Instance.UpdateLuckyResponse(loadLucky, isTotalWin, totalWin, totalWinAmt, lastSpinHistory, playerBalance, gid, powerSpinMode, powerSpinValue);
                        break;
                    case "betting":
                        // Betting replies carry the server's balance and in-play total after the
                        // action. The stored balance is replaced, not adjusted.
                        playerBalance = dt.GetInt("balance");
                        int betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateBettingResponse(dt, playerBalance, betInplay);
                        break;
                    case "double":
                        ISFSArray doubleSeatsArray = dt.GetSFSArray("seats");
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateDoubleResponse(playerBalance, betInplay, doubleSeatsArray);
                        break;
                    case "clear":
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateClearResponse(playerBalance, betInplay);
                        break;
                    case "stop":
                        Debug.Log("Game Stopped");
                        UIManager.Instance.ClearGame();
                        UIManager.Instance.StopGame();
                        // Teardown runs before the state change. Coroutines on this component and
                        // pending Invoke calls on SFSConnect are cancelled, and extension replies
                        // are unsubscribed, so no late timer or reply acts on the stopped game.
                        StopAllCoroutines();
                        SFSConnect.Instance.CancelInvoke();
                        RemoveListener();
                        UIManager.Instance.ChangeState(LobbyState.STOPPED);

                        break;
                    case "bonus":
                        break;
                    case "bet_not_saved":
                        UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.SLOW_CONNECTION_1);
                        break;
                    case "reset":
                        powerSpinMode = false;
                        powerSpinValue = 1;
                        // Reset re-reads the rules, limits, timer and game id of the next round
                        // but not the prize chips, so betPriceMap keeps its init values.
                        rules = dt.GetText("rules");
                        single_bet_limit = dt.GetInt("single_bet_limit");
                        double_bet_limit = dt.GetInt("double_bet_limit");
                        triple_bet_limit = dt.GetInt("triple_bet_limit");
                        spinNoStr = dt.GetInt("spin_no").ToString();
                        sec = dt.GetInt("sec");
                        gameID = dt.GetLong("game_id").ToString();
                        nextSpin = dt.GetText("next_spin");
                        powerSpinMode = dt.GetBool("power_spin_mode");
                        // Same rule as init: power_spin_value is read only in power spin mode, and
                        // otherwise the value is 1.
                        if (powerSpinMode)
                        {
                            powerSpinValue = dt.GetInt("power_spin_value");
                        }
                        else
                        {
                            powerSpinValue = 1;
                        }
                        UIManager.Instance.UpdateResetResponse(spinNoStr, sec, powerSpinMode, powerSpinValue,
                            gameID, nextSpin);
                        break;
                    case "bet_saved":
                        Debug.Log(dt.ContainsKey("bet_data"));
                        // The ticket details come from the nested bet_data object. The balance,
                        // ticket id and next spin are read again from the top level below.
                        SFSObject bet_data = (SFSObject)dt.GetSFSObject("bet_data");
                        string game_id = bet_data.GetInt("game_id").ToString();
                        long ticket_id = bet_data.GetLong("ticket_id");
                        string nextSpinS = bet_data.GetText("next_spin");
                        string ticketTime = bet_data.GetText("ticket_time");
                        int totalBetAmount = 0;
                        SFSArray seatsArray = (SFSArray)bet_data.GetSFSArray("seats");
                        List<GameUtil.Bets> singleArr = new List<GameUtil.Bets>();
                        List<GameUtil.Bets> doubleArr = new List<GameUtil.Bets>();
                        List<GameUtil.Bets> tripleArr = new List<GameUtil.Bets>();
                        List<GameUtil.GroupBets> groupBets = new List<GameUtil.GroupBets>();
                        foreach (SFSObject seatO in seatsArray)
                        {
                            string seat = seatO.GetText("seat");
                            // Chips arrive as a float and the cast truncates toward zero, so 12.7
                            // counts as 12 in both the seat bet and the total.
                            int betValue = (int)seatO.GetFloat("chips");
                            string groupID = seatO.GetText("groupId");

                            totalBetAmount = totalBetAmount + betValue;
                            // Group games (JJ1, FC1, SC1, SYVOLOR) record every seat as a group
                            // bet under its groupId. Other games sort seats by label length into
                            // single, double and triple bets.
                            switch (UIManager.Instance.gameType)
                            {
                                case GameType.JJ1:
                                case GameType.FC1:
                                case GameType.SC1:
                                case GameType.SYVOLOR:
                                    GameUtil.GroupBets groupBetsTemp = new GameUtil.GroupBets(groupID, seat, betValue, 0);
                                    groupBets.Add(groupBetsTemp);
                                    break;
                                default:
                                    GameUtil.Bets bets = new GameUtil.Bets(seat, betValue, 0);
                                    // For example, seats "5" (10), "27" (20) and "123" (5) go into
                                    // one list each and give a total of 35. A label of any other
                                    // length still adds to the total but goes into no list.
                                    switch (seat.Length)
                                    {
                                        case 1:
                                            singleArr.Add(bets);
                                            break;
                                        case 2:
                                            doubleArr.Add(bets);
                                            break;
                                        case 3:
                                            tripleArr.Add(bets);
                                            break;
                                    }
                                    break;

                            }

                        }
                        // The new ticket gets a zero win, is not claimed, and uses empty or zero
                        // values for the fields the server fills in later.
                        GameUtil.GameHistory currentGames = new GameUtil.GameHistory(totalBetAmount, 0, game_id, false, (int)ticket_id, singleArr, doubleArr, tripleArr, string.Empty, 0, nextSpinS, ticketTime, false, 0, groupBets);

                        playerBalance = (int)dt.GetLong("balance");
                        string ticketID = dt.GetLong("ticket_id").ToString();
                        Debug.Log(ticketID + " bet saved");
                        nextSpin = dt.GetText("next_spin");
                        UIManager.Instance.UpdateBetSavedResponse(currentGames, playerBalance, ticketID, nextSpin);
                        break;
                    case "claim_ticket":
                        ticketID = dt.GetLong("ticket_id").ToString();
                        // A ticket id of 0 means no ticket was claimed. The balance is then left
                        // unchanged, but the UI is still told with the current value.
                        if (dt.GetLong("ticket_id").ToString() != "0")
                        {
                            playerBalance = (int)dt.GetLong("balance");
                        }

                        UIManager.Instance.UpdateClaimTicketResponse(ticketID, playerBalance);
                        break;
                    case "auto_claim":
                        // Stores the server's auto-claim flag, which the init reply also sets, and
                        // shows it in the UI.
                        autoClaim = dt.GetBool("auto_claim");
                        Debug.Log("res AutoClaim: " + autoClaim);
                        UIManager.Instance.UpdateAutoClaimResponse(autoClaim);
                        Debug.Log(dt.GetBool("auto_claim") + " auto claim");
                        break;
                    case "claim_today_tickets":

                        // Claiming all of today's tickets returns only the new balance, read as a
                        // long and narrowed to int.
                        playerBalance = (int)dt.GetLong("balance");
                        UIManager.Instance.UpdateClaimTodayTicketResponse(playerBalance);
                        break;
                    case "delete":
                        string deletedTicket = dt.GetLong("ticket_id").ToString();
                        // As with claims, a ticket id of 0 leaves the balance unchanged while the
                        // UI still gets the deleted id.
                        if (dt.GetLong("ticket_id").ToString() != "0")
                        {
                            playerBalance = (int)dt.GetLong("balance");
                        }
                        UIManager.Instance.UpdateDeleteResponse(deletedTicket, playerBalance);
                        break;
                    case "history":
                        break;
                    case "max":
                        break;
                    case "reBet":

                        // Rebet, double, random bet and multi-bet replies all pass the server's
                        // seat or bet array to the UI along with the new balance and in-play
                        // total.
                        ISFSArray betsArray = dt.GetSFSArray("seats");
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateRebetResponse(betsArray, playerBalance, betInplay);
                        break;
                    case "clrsb":
                        playerBalance = dt.GetInt("balance");
                        // Clearing one seat returns that seat's label and bet, so the UI can
                        // remove just that seat.
                        string seatNo = dt.GetText("seatno");
                        int bet = dt.GetInt("bet");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateClrSbResponse(playerBalance, seatNo, bet, betInplay);
                        break;
                    case "betarr":

                        betsArray = dt.GetSFSArray("bets");
                        betInplay = dt.GetInt("inplay");
                        playerBalance = dt.GetInt("balance");
                        UIManager.Instance.UpdateBetArrResponse(betsArray, betInplay, playerBalance);
                        break;
                    case "clrmb":
                        betsArray = dt.GetSFSArray("bets");
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateClrMbResponse(betsArray, playerBalance, betInplay);
                        break;
                    case "randomBet":
                        ISFSArray randomBetArray = dt.GetSFSArray("bets");
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateRandomBetResponse(randomBetArray, playerBalance, betInplay);
                        break;
                    case "paySlip":
                        break;
                    case "bet":
                        Debug.Log("balkance: " + dt.GetInt("balance"));
                        Debug.Log("inplay: " + dt.GetInt("inplay"));
                        playerBalance = dt.GetInt("balance");
                        betInplay = dt.GetInt("inplay");
                        UIManager.Instance.UpdateBetResponse(playerBalance, betInplay);
                        break;
                    case "stop_betting":
                        // Carries no data and only tells the UI that betting for the round has
                        // closed.
                        UIManager.Instance.UpdateStopBettingResponse();
                        break;
                    case "password_change_invalid":
                        UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.PASSWORD_CHANGED_INVALID);
                        break;
                    case "password_change_success":
                        // The password panel closes only on success. On an invalid change it stays
                        // open behind the alert.
                        UIManager.Instance.passwordChangePanel.SetActive(false);
                        UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.PASSWORD_CHANGED_MSG);
                        break;
                    case "join_room":
                        // A failed room join is always shown as not authorised, and the server's
                        // error code is only logged.
                        UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.NOT_AUTHORIZED);
                        Debug.Log("room join failed " + dt.GetLong("error_code"));
                        break;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
            }
        }

        private void OnRoomJoined(string roomName)
        {
            // Room names are matched exactly and case-sensitively. "AB1" maps to DC_AB1, and a
            // name that matches nothing changes no game.
            if (roomName.Equals("TC1"))
            {
                UIManager.Instance.SwitchGame(GameType.TC1, roomName);
            }
            else if (roomName.Equals("STW1"))
            {
                UIManager.Instance.SwitchGame(GameType.STW1, roomName);
            }
            else if (roomName.Equals("JJ1"))
            {
                UIManager.Instance.SwitchGame(GameType.JJ1, roomName);
            }
            else if (roomName.Equals("AB1"))
            {
                UIManager.Instance.SwitchGame(GameType.DC_AB1, roomName);
            }
            else if (roomName.Equals("FC1"))
            {
                UIManager.Instance.SwitchGame(GameType.FC1, roomName);
            }
            else if (roomName.Equals("SC1"))
            {
                UIManager.Instance.SwitchGame(GameType.SC1, roomName);
            }
            else if (roomName.Equals("SYVOLOR"))
            {
                UIManager.Instance.SwitchGame(GameType.SYVOLOR, roomName);
            }

        }

        private void OnLobbyDataRecieved(string username, string balance, string rooms)
        {
            // Splitting an empty rooms string gives one empty entry, so the list then holds a
            // single empty name.
            string[] assignedGamesArray = rooms.Split(',');
            assginedGames.Clear();
            foreach (string game in assignedGamesArray)
            {
                assginedGames.Add(game);
            }
            // The field keeps the name as received, and only the displayed copy is upper-cased.
            userName = username;
            UIManager.Instance.UpdateUserName(username.ToUpper());
            // An empty balance string becomes 0. Any other text must be an integer, or int.Parse
            // throws and the balance and UI are left as they were.
            playerBalance = balance != string.Empty ? int.Parse(balance) : 0;
            UIManager.Instance.UpdateBalance(playerBalance);
        }

        private void OnUDPInitSuccess()
        {
            // A UDP success marks entry into the lobby. Any loaded game instance is unloaded
            // first, then the lobby is marked joined, then extension replies are subscribed.
            UIManager.Instance.UnloadGameInstance();
            UIManager.Instance.lobbyPanel.OnLobbyJoined();
            AddListener();
        }

        private void OnUDPInitFailure(string message)
        {
            UIManager.Instance.ShowPopup(PopupManager.PopupType.MESSAGE, message);
        }

        public void OnPingPong(int lagValue)
        {
            // Runs only while a game timer is above zero and no ping has been handled yet. The
            // first qualifying ping sets lagProcessed, and later ones are ignored.
            if (UIManager.Instance.gameTimeR > 0 && lagProcessed == false)
            {
                // The lag arrives in milliseconds. For example, 2300 becomes 2.3 seconds, and the
                // timer is then adjusted by the rounded-up value 3.
                float latency = lagValue / 1000f;
                // Lag above 5 seconds stops the game and shows a network error. Exactly 5000 ms
                // gives 5.0, which is not above 5, so it only adjusts the timer by 5.
                if (latency > 5)
                {
                    StopAllCoroutines();
                    UIManager.Instance.ClearGame();
                    UIManager.Instance.StopGame();
                    SFSConnect.Instance.CancelInvoke();
                    UIManager.Instance.ChangeState(LobbyState.NETWORK_ERROR);
                    Debug.Log("Lag greater than 5 secs");
                }
                else
                {
                    UIManager.Instance.UpdateGameTimer(Mathf.CeilToInt(latency), true);
                }
                lagProcessed = true;
            }
        }

        private void OnConnection(bool connected)
        {
            if (connected)
            {
                // On success the retry panel and any open popups are closed before the optional
                // slow-connection alert is shown, so that alert stays visible.
                UIManager.Instance.EnablePanel(PanelType.RetryConnection, false);
                UIManager.Instance.popupManager.DisablePopups();

                if (SFSConnect.Instance.IsSlowInternetConnectivity)
                {
                    UIManager.Instance.ShowPopup(PopupManager.PopupType.ALERT, Constants.SLOW_CONNECTION);
                }

                UIManager.Instance.EnableLoginUI(true);
            }
            else
            {
                // On failure the retry panel is swapped for the network error panel. Login input
                // stays disabled from Reconnect.
                UIManager.Instance.EnablePanel(PanelType.RetryConnection, false);
                UIManager.Instance.EnablePanel(PanelType.NetworkError, true);
            }
        }

        private void OnLogout()
        {
            // Logout uses the same teardown as a stopped game: stop the UI, cancel coroutines and
            // invokes, and unsubscribe replies before returning to the login state.
            UIManager.Instance.StopGame();
            UIManager.Instance.ClearGame();
            StopAllCoroutines();
            RemoveListener();
            SFSConnect.Instance.CancelInvoke();
            UIManager.Instance.ChangeState(LobbyState.LOGIN);
        }

        private void OnUserLeaveRoom()
        {
            // Coroutines are stopped on the GameController attached to the active object named
            // "Main Camera". That object must exist and carry this component, or the call throws
            // before teardown.
            GameController gameController = GameObject.Find("Main Camera").GetComponent<GameController>();
            UIManager.Instance.ClearGame();
            UIManager.Instance.StopGame();
            gameController.StopAllCoroutines();
            RemoveListener();
            SFSConnect.Instance.CancelInvoke();
            // After teardown the front panel is shown, the lobby state is set and the game scene
            // is unloaded, in that order.
            UIManager.Instance.frontPanel.SetActive(true);
            UIManager.Instance.ChangeState(LobbyState.LOBBY);
            UIManager.Instance.UnloadGameScene();
        }
        private void OnConnectionLost(string message)
        {
            Debug.Log(message);
            // Connection loss tears down like a room leave but does not unload the scene. It moves
            // to the reconnecting state instead of the lobby.
            GameController gameController = GameObject.Find("Main Camera").GetComponent<GameController>();
            UIManager.Instance.ClearGame();
            UIManager.Instance.StopGame();
            gameController.StopAllCoroutines();
            RemoveListener();
            SFSConnect.Instance.CancelInvoke();
            UIManager.Instance.ChangeState(LobbyState.RECONNECTING);
        }

        public void Disconnect()
        {
            Debug.Log("player ------------ Disconnect");
            // Unsubscribing first means replies that arrive while SFSConnect shuts down are not
            // handled.
            RemoveListener();
            SFSConnect.Instance.OnApplicationQuit();
        }

        public void SendSpawnRequest()
        {
            SFSObject response = new SFSObject();
            // The payload carries only the command name. It goes out as extension request
            // PRINTER_SPAWN_ME, and no reply to it is handled in this file.
            response.PutUtfString("cmd", "spawnMe");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_SPAWN_ME", response);
        }

        #endregion CallBack Methods


    }
}
