/*
 * Drives a Unity info panel with four tabs: ticket history, results, rules and a sales report.
 * History and report data come from HTTP GET requests whose responses are waited on in coroutines
 * and parsed with LitJson. History rows go into the shared GameController.Instance.gameHistory
 * list, are paged 100 per page and are rendered as prefab rows. Picking a row through GHClicked
 * stores selectedTicket and sets the claim, cancel and details buttons, and ClaimTicket and
 * DeleteTicket then look up that ticket in the shared list and send SmartFox extension requests. A
 * history load must therefore finish before any ticket action can find its ticket.
 */
using Aptitude;
using GameUtil;
using Sfs2X.Entities.Data;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FC1
{
    /// <summary>
    /// Keeps one tab panel visible at a time and owns the paging and selection state that the
    /// request builders, coroutines and row builders share.
    /// </summary>
    public class InfoPanel_FC : MonoBehaviour
    {
        [Space]
        public Button closeBtn;

        [Header("Buttons")]
        public Button historyBtn;
        public Button resultBtn;
        public Button rulesBtn;
        public Button reportBtn;

        [Header("Sprite")]
        public Sprite enableBtnBg;
        public Sprite disableBtnBg;

        [Header("Panels")]
        public GameObject historyPanel;
        public GameObject betDetailsPanel;
        [Space]
        public GameObject resultPanel;
        public GameObject rulesPanel;
        public GameObject reportPanel;

        [Header("Loading panels")]
        public GameObject historyloadingpanel;
        public GameObject reportloadingpanel;

        [Header("Prefabs")]
        public GameObject historyPrefab;
        public GameObject betDetailsPrefab;
        public GameObject resultPrefab;
        public GameObject reportPrefab;

        [Header("Constants")]
        public GameObject gameHistoryCont;
        public GameObject betDetailsConstant;
        public GameObject resultCont;
        public GameObject reportCont;
        /// <summary>
        /// Footer texts for the summed played, won and played-minus-won values of the rows on
        /// screen, filled in by PopulateGameHistory.
        /// </summary>
        public Text playTotalT, wonTotalT, endPTotalT;

        [Header("Calender")]
        public CalendarController gameHistory0;
        public CalendarController gameHistory1;
        [Space]
        public Button historyViewBtn;

        [Header("Game History Buttons")]
        public Button claimButton;
        public Button cancelButton, detailsButton;
        [Space]
        public string selectedTicket;
        [Space]
        public PageControl hisPageControl;
        [Space]
        public int totalPages;
        /// <summary>
        /// currentOffset moves in steps of 100 as currentpageNumber moves by one, so page 3 pairs
        /// with offset 200. Both are set back to page 1 and offset 0 whenever a fresh date-range
        /// query starts.
        /// </summary>
        public int currentpageNumber, totalCurrentEntry, currentOffset;

        public Button reportViewBtn, reportPrintBtn;
        public CalendarController reportCalender0;
        public CalendarController reportCalender1;
        /// <summary>
        /// Holds the rows of the last report response. LoadReportData clears it and always adds
        /// exactly one entry.
        /// </summary>
        public List<ReportObject> reportHistory = new List<ReportObject>();
        /// <summary>
        /// Last report row placed by PopulateReport. OnPrintReport prints nothing while it is still
        /// null, which is the case until a report load has succeeded.
        /// </summary>
        private ReportObject reportObject;

        /// <summary>
        /// Picks which tab EnablePanel shows and highlights.
        /// </summary>
        enum PanelState
        {
            HISTORY,
            RESULT,
            RULES,
            REPORT
        }

        /// <summary>
        /// Looks up the parent GameFC on every access, with no caching, so the panel must stay
        /// under a GameFC in the hierarchy.
        /// </summary>
        GameFC gameS
        {
            get
            {
                return GetComponentInParent<GameFC>();
            }
        }

        /// <summary>
        /// Each button's runtime listeners are cleared before its handler is added, so every button
        /// has exactly one code-side handler. Persistent listeners assigned in the Inspector are
        /// not removed by RemoveAllListeners.
        /// </summary>
        private void Awake()
        {
            historyViewBtn.onClick.RemoveAllListeners();
            historyViewBtn.onClick.AddListener(ViewHistoryClicked);

            historyBtn.onClick.RemoveAllListeners();
            resultBtn.onClick.RemoveAllListeners();
            rulesBtn.onClick.RemoveAllListeners();
            reportBtn.onClick.RemoveAllListeners();

            // OnHistoryClicked has an optional parameter, so it cannot be bound directly as a
            // parameterless UnityAction. The lambda calls it with useDate false, which queries
            // today's range.
            historyBtn.onClick.AddListener(() => OnHistoryClicked());
            resultBtn.onClick.AddListener(OnResultClicked);
            rulesBtn.onClick.AddListener(OnRuleClicked);
            reportBtn.onClick.AddListener(OnReportClicked);

            closeBtn.onClick.RemoveAllListeners();
            // Closing goes through EnablePanel(bool), which also switches to the rules tab.
            closeBtn.onClick.AddListener(() => EnablePanel(false));

            claimButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            detailsButton.onClick.RemoveAllListeners();

            claimButton.onClick.AddListener(ClaimTicket);
            cancelButton.onClick.AddListener(DeleteTicket);
            detailsButton.onClick.AddListener(OnDetailsClicked);

            // The paging blocker starts hidden. Each paging direction is registered with the flag
            // that ChangeReportPage receives for it.
            hisPageControl.EnableBlocker(false);
            hisPageControl.RemoveListeners();
            hisPageControl.AddListeners(() => ChangeReportPage(true), true);
            hisPageControl.AddListeners(() => ChangeReportPage(false), false);

            reportViewBtn.onClick.AddListener(OnViewReportPressed);
            reportPrintBtn.onClick.AddListener(OnPrintReport);
        }

        /// <summary>
        /// Moves the history query one page forward or back and re-requests it with the dates
        /// currently held in the two history calendars. The response is handled by LoadData, which
        /// redraws the rows and the paging buttons. The view button is disabled and the blocker
        /// shown until LoadData finishes.
        /// </summary>
        public void ChangeReportPage(bool increase)
        {
            historyViewBtn.interactable = false;
            DateTime epochStart = new DateTime(1970, 01, 01);
            // Today's date at midnight, built from the local clock. Its distance from 1970-01-01
            // becomes the time parameter, so one day after the epoch gives 86400000.
            DateTime today = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
            TimeSpan sinceEpoch = today - epochStart;

            string fromDate = gameHistory0.date;
            string toDate = gameHistory1.date;
            Debug.Log(fromDate + " " + toDate);
            if (increase)
            {
                // Forward paging happens only while a later page exists. With totalPages 3, page 2
                // moves to page 3 and offset 200, while page 3 stays where it is.
                if (currentpageNumber < totalPages && currentpageNumber > 0)
                {
                    currentOffset += 100;
                    currentpageNumber += 1;
                }
            }
            else
            {
                if (currentpageNumber > 0 && currentpageNumber <= totalPages)
                {
                    Debug.Log(currentpageNumber + " page no " + totalCurrentEntry);
                    currentOffset -= 100;
                    currentpageNumber -= 1;
                }
            }

            // The "####" format writes the whole milliseconds with no decimals and no group
            // separators.
            string milliseconds = sinceEpoch.TotalMilliseconds.ToString("####");
            string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate="
              + fromDate + "&toDate=" + toDate + "&time=" + milliseconds + "&offset=" + currentOffset + "&page=" + currentpageNumber;
            Debug.Log(url);
            WWW www = new WWW(url);
            StartCoroutine(LoadData(www));
            // The blocker goes up after the coroutine starts. LoadData lowers it on success and on
            // error.
            hisPageControl.EnableBlocker(true);
        }

        /// <summary>
        /// Sends a claim request for the selected ticket when it is a winning, unclaimed and
        /// uncancelled ticket from an earlier spin. Otherwise it shows a status message explaining
        /// why nothing was sent. The server's reply is handled outside this class.
        /// </summary>
        public void ClaimTicket()
        {
            if (selectedTicket != string.Empty && selectedTicket != null)
            {
                GameController gameController = GameController.Instance;
                foreach (GameHistory gameHistory in gameController.gameHistory)
                {

                    // Every list entry is checked, with no early exit, so a duplicated ticket id
                    // would be handled once per matching entry.
                    if (gameHistory.ticketId == int.Parse(selectedTicket))
                    {
                        // A ticket from the game whose id equals gameS.spinID cannot be claimed
                        // yet, so only tickets from other spins go on to the win checks.
                        if (gameHistory.gameId != gameS.spinID)
                        {
                            // The ticket id is converted back through a string into the long field
                            // that the request expects.
                            if (gameHistory.winChips > 0 && !gameHistory.claimed && !gameHistory.cancelled)
                            {
                                string ticketID = gameHistory.ticketId.ToString();
                                SFSObject data = new SFSObject();
                                data.PutUtfString("cmd", "claim_ticket");
                                data.PutLong("ticket_id", System.Convert.ToInt64(ticketID));

                                SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", data);
                            }
                            else
                            {
                                // A ticket that is not claimable gets NO_RESULT while it has no
                                // lucky number yet, and INVALID_CLAIM once one has been drawn.
                                if (gameHistory.luckyNo == string.Empty)
                                {
                                    gameS.UpdateStatusMsg(Constants_JJ.NO_RESULT);
                                }
                                else
                                {
                                    gameS.UpdateStatusMsg(Constants_JJ.INVALID_CLAIM);
                                }
                            }
                        }
                        else
                        {
                            gameS.UpdateStatusMsg(Constants_JJ.LAST_SPIN_CANT_CLAIM);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the selected ticket, but only one that belongs to the current spin, that is,
        /// whose gameId equals gameS.spinID.
        /// </summary>
        public void DeleteTicket()
        {
            if (selectedTicket != string.Empty && selectedTicket != null)
            {
                SFSObject obj = new SFSObject();

                GameController gameController = GameController.Instance;
                long ticketId = 0;

                foreach (GameHistory gameHistory in GameController.Instance.gameHistory)
                {
                    if (gameHistory.ticketId == int.Parse(selectedTicket))
                    {
                        // Only a current-spin match sets ticketId. A match from another spin shows
                        // TICKET_CANCEL_FAILED and leaves ticketId at 0.
                        if (gameHistory.gameId == gameS.spinID)
                        {
                            long.TryParse(gameHistory.ticketId.ToString(), out ticketId);
                        }
                        else
                        {
                            gameS.UpdateStatusMsg(Constants_JJ.TICKET_CANCEL_FAILED);
                        }
                    }
                }

                // A ticketId of 0 means no cancellable match was found, so no delete request is
                // sent.
                if (ticketId == 0)
                    return;
                obj.PutLong("ticket_id", ticketId);
                obj.PutUtfString("cmd", "delete");

                SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", obj);
            }
        }

        /// <summary>
        /// Opens the history tab and loads one page of history. By default the from and to values
        /// are both today's midnight in epoch milliseconds, and with useDate the two calendar dates
        /// are sent instead. The ticket buttons stay disabled until a row is picked again.
        /// </summary>
        public void OnHistoryClicked(bool useDate = false)
        {

            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.HISTORY, true);
            claimButton.interactable = false;
            cancelButton.interactable = false;
            detailsButton.interactable = false;

            historyloadingpanel.SetActive(true);
            DateTime epochStart = new DateTime(1970, 01, 01);
            DateTime today = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
            TimeSpan sinceEpoch = today - epochStart;

            // Both ends of the default range are the same value, so the request covers today only.
            string fromDate = sinceEpoch.TotalMilliseconds.ToString("####");
            string toDate = sinceEpoch.TotalMilliseconds.ToString("####");

            // The calendar dates are read here, before the Reset calls below, so Reset cannot
            // change what is sent.
            if (useDate)
            {
                fromDate = gameHistory0.date;
                toDate = gameHistory1.date;
            }

            // Both calendars are reset every time the tab opens, whatever range was just
            // requested.
            gameHistory0.Reset();
            gameHistory1.Reset();

            historyViewBtn.interactable = false;
            historyloadingpanel.SetActive(true);
            // A new query always starts at page 1 with offset 0. Unlike ChangeReportPage, the URL
            // carries no offset or page value.
            currentOffset = 0;
            currentpageNumber = 1;


            string milliseconds = sinceEpoch.TotalMilliseconds.ToString("####");
            string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate="
              + fromDate + "&toDate=" + toDate + "&time=" + milliseconds;
            Debug.Log(url);
            WWW www = new WWW(url);
            // The panel object is activated before the coroutine starts, because Unity cannot
            // start a coroutine on an inactive object.
            gameObject.SetActive(true);
            StartCoroutine(LoadData(www));
        }

        /// <summary>
        /// Shows the bet breakdown of the selected ticket. The old rows are cleared, the ticket is
        /// looked up in the shared history, and one row is built per group bet with its card label,
        /// chips and prize.
        /// </summary>
        public void OnDetailsClicked()
        {
            // The details panel is shown first and hidden again if the selected ticket is not in
            // the loaded history.
            betDetailsPanel.SetActive(true);
            ClearGameHistory(betDetailsConstant);

            GameHistory ghis = null;
            // There is no break, so when an id appears twice the last matching entry is shown.
            foreach (GameHistory gameHistory in GameController.Instance.gameHistory)
            {
                if (gameHistory.ticketId == int.Parse(selectedTicket))
                {
                    ghis = gameHistory;
                }
            }
            if (ghis == null)
            {
                betDetailsPanel.SetActive(false);
                return;
            }
            int i = 0;
            // Keeps the content width and replaces only its height.
            Vector2 containerSize = new Vector2(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
            List<GameObject> list = new List<GameObject>();

            Debug.Log(ghis.GroupBs.Count + " group bets");

            // The content height adds 60 units for each single, double, triple and group bet. For
            // example, 2 single and 3 group bets give 300.
            float containerHeight = ((ghis.BetS.Count) * 60) + (ghis.BetD.Count * 60) + (ghis.BetT.Count * 60) + (ghis.GroupBs.Count * 60);


            betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerSize.x, containerHeight);
            betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);

            // Only the group bets are turned into rows here. Each row's name is its seat number
            // followed by "D".
            foreach (GroupBets item in ghis.GroupBs)
            {
                GameObject row = Instantiate(betDetailsPrefab);
                row.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
                string seatNum = ResultProcess52CTxt(item.seatNo);
                row.transform.GetChild(0).GetComponent<Text>().text = seatNum;
                row.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
                row.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
                row.name = item.seatNo + "D";
                list.Add(row);
                row.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Rows step down by their own height plus a 10 unit gap after a 20 unit top
                // margin. With 50-unit rows, rows 0, 1 and 2 sit at y -20, -80 and -140.
                row.transform.localPosition = new Vector3(322, -((i * row.GetComponent<RectTransform>().sizeDelta.y) + (i * 10) + 20), 0);
                i++;
            }
        }

        /// <summary>
        /// Turns a seat code into a card label: the first character is the suit index and the rest
        /// is the rank. For example, "011" becomes suit "H" and rank 11+1=12, giving "HQ", and "35"
        /// becomes "C6". The input needs at least two characters for the Substring calls. An
        /// unknown suit or rank adds nothing to the label.
        /// </summary>
        string ResultProcess52CTxt(string data)
        {

            string suit = string.Empty;
            string rank = string.Empty;

            // For a two-character code the rank is the single second character, and the
            // three-character case below widens it to two digits.
            var first = data.Substring(0, 1);
            var second = data.Substring(1, 1);

            if (data.Length == 3)
            {
                second = data.Substring(1, 2);
            }
            // The rank comes as 0-12 (A..K), as the history rows read it; the cases below count 1-13.
            second = (int.Parse(second) + 1).ToString();

            // Suit indexes 0 to 3 map to H, S, D and C in that order.
            switch (first)
            {
                case "0":
                    suit = "H";
                    break;
                case "1":
                    suit = "S";
                    break;
                case "2":
                    suit = "D";
                    break;
                case "3":
                    suit = "C";
                    break;
                default:
                    break;
            }


            switch (second)
            {
                case "1":
                    rank = "A";
                    break;
                case "2":
                    rank = "2";
                    break;
                case "3":
                    rank = "3";
                    break;
                case "4":
                    rank = "4";
                    break;
                case "5":
                    rank = "5";
                    break;
                case "6":
                    rank = "6";
                    break;
                case "7":
                    rank = "7";
                    break;
                case "8":
                    rank = "8";
                    break;
                case "9":
                    rank = "9";
                    break;
                case "10":
                    rank = "10";
                    break;
                case "11":
                    rank = "J";
                    break;
                case "12":
                    rank = "Q";
                    break;
                case "13":
                    rank = "K";
                    break;


                default:
                    break;
            }

            // A code with an unknown suit, such as "411", yields only the rank, here "Q".
            return suit + rank;
        }

        /// <summary>
        /// Records the picked history row and sets the ticket buttons from its state. Details is
        /// always enabled for a match. With no lucky number yet, only cancel is allowed; once a
        /// number exists, neither is. A winning, unclaimed and uncancelled ticket then overrides
        /// this to allow only claim, and a winning ticket that is already claimed allows neither.
        /// </summary>
        internal void GHClicked(string ticket)
        {
            selectedTicket = ticket;
            if (ticket != string.Empty && ticket != null)
            {
                GameController gameController = GameController.Instance;
                foreach (GameHistory gameHistory in gameController.gameHistory)
                {

                    if (gameHistory.ticketId == int.Parse(ticket))
                    {
                        detailsButton.interactable = true;
                        if (gameHistory.luckyNo == string.Empty)
                        {
                            claimButton.interactable = false;
                            cancelButton.interactable = true;
                        }
                        else
                        {
                            claimButton.interactable = false;
                            cancelButton.interactable = false;
                        }

                        if (gameHistory.winChips > 0 && !gameHistory.claimed && !gameHistory.cancelled)
                        {
                            claimButton.interactable = true;
                            cancelButton.interactable = false;
                        }
                        else if (gameHistory.winChips > 0 && gameHistory.claimed && !gameHistory.cancelled)
                        {
                            claimButton.interactable = false;
                            cancelButton.interactable = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the history query for the two calendar dates from page 1. It closes the calendars'
        /// first child objects and disables the view button until LoadData re-enables it.
        /// </summary>
        public void ViewHistoryClicked()
        {
            gameS.PlayMusic(Music.INFO_BTN);
            historyViewBtn.interactable = false;
            historyloadingpanel.SetActive(true);
            currentOffset = 0;
            currentpageNumber = 1;
            gameHistory0.transform.GetChild(0).gameObject.SetActive(false);
            gameHistory1.transform.GetChild(0).gameObject.SetActive(false);

            // The calendars' date strings are passed as they are for both ends of the range, while
            // the time parameter is still today's midnight in epoch milliseconds.
            string fromDate = gameHistory0.date;
            string toDate = gameHistory1.date;

            DateTime epochStart = new DateTime(1970, 01, 01);
            DateTime today = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
            TimeSpan sinceEpoch = today - epochStart;

            string milliseconds = sinceEpoch.TotalMilliseconds.ToString("####");

            string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate="
              + fromDate + "&toDate=" + toDate + "&time=" + milliseconds;
            WWW www = new WWW(url);
            StartCoroutine(LoadData(www));
        }

        /// <summary>
        /// The result and rules tabs only play a sound and switch the visible panel, with no data
        /// load.
        /// </summary>
        private void OnResultClicked()
        {
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.RESULT, true);
        }

        private void OnRuleClicked()
        {
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.RULES, true);
        }

        /// <summary>
        /// Opens the report tab and requests today's totals. Both range ends are today's midnight
        /// in epoch milliseconds, formatted the same way as the history time parameter.
        /// </summary>
        private void OnReportClicked()
        {
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.REPORT, true);

            reportloadingpanel.SetActive(true);
            DateTime epochStart = new DateTime(1970, 01, 01);
            DateTime today = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
            TimeSpan sinceEpoch = today - epochStart;

            string fromDate = sinceEpoch.TotalMilliseconds.ToString("####");
            string toDate = sinceEpoch.TotalMilliseconds.ToString("####");
            string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate="
              + fromDate + "&toDate=" + toDate;
            WWW www = new WWW(url);
            gameObject.SetActive(true);
            StartCoroutine(LoadReportData(www));
        }

        /// <summary>
        /// Requests report totals for the two report calendar dates. View and print stay disabled
        /// until LoadReportData finishes, whether it succeeds or fails.
        /// </summary>
        public void OnViewReportPressed()
        {
            gameS.PlayMusic(Music.INFO_BTN);
            reportViewBtn.interactable = false;
            reportPrintBtn.interactable = false;
            // Closes each calendar's first child object before the request goes out.
            reportCalender0.transform.GetChild(0).gameObject.SetActive(false);
            reportCalender1.transform.GetChild(0).gameObject.SetActive(false);
            string fromDate = reportCalender0.date;
            string toDate = reportCalender1.date;
            string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate="
             + fromDate + "&toDate=" + toDate;

            WWW www = new WWW(url);
            StartCoroutine(LoadReportData(www));
        }

        /// <summary>
        /// Builds a plain-text sale report from the last loaded report row and hands it to the
        /// print job. It uses the calendars' dateM values, not the date values used for the
        /// queries.
        /// </summary>
        private void OnPrintReport()
        {
            if (reportObject != null)
            {
                string fromDate = reportCalender0.dateM;
                string toDate = reportCalender1.dateM;
                string report = "      RETAILER SALE REPORT" + "\n" +
                   "Retailer Name : " + GameController.Instance.userName + "\n" +
                   "From Date : " + fromDate + "\n" +
                   "To Date : " + toDate + "\n" +
                   "Sale Point : " + reportObject.playChips + "\n" +
                   "Win Point : " + reportObject.wonChips + "\n" +
                   "Claim Point : " + reportObject.claimedChips + "\n" +
                   "Commi Point : " + reportObject.stockezPoint + "\n" +
                   "NTP Point : " + reportObject.ntpPoint + "\n"
                    ;
                // A fixed header is put before the report text before printing.
                UIManager.Instance.printJob.CreateReportData("              For Amusement Only\n       JEETO\n" + report);
            }

        }

        /// <summary>
        /// Waits for the report request to finish, then turns the JSON totals into one ReportObject
        /// and redraws the report list. Both buttons are enabled again at the end on either path.
        /// </summary>
        private IEnumerator LoadReportData(WWW url)
        {
            Debug.Log(url.url);
            // Polls once per frame until the request finishes.
            while (!url.isDone)
            {
                yield return null;
            }
            // On a network error the old report rows are kept, and only the buttons and the
            // loading panel are restored.
            if (!string.IsNullOrEmpty(url.error))
            {
                reportViewBtn.interactable = true;
                reportPrintBtn.interactable = true;
                reportloadingpanel.SetActive(false);
                yield break;
            }
            string data = jsonData(url);
            JsonData reportData = JsonMapper.ToObject(data);
            // The list is cleared so it only ever holds the newest response's single entry.
            reportHistory.Clear();
            {
                // The row is stamped with today's local date, whatever range was requested.
                string _date = System.DateTime.Now.ToString("dd-MM-yyyy");
                // These counts are read with LitJson's int cast, so the response must send them as
                // JSON integers.
                double _playChips = (int)reportData["playedChips"];
                double _winChips = (int)reportData["winChips"];
                double _claimedChips = (int)reportData["claimedChips"];
                double _unClaimed = (int)reportData["unClaimedChips"];
                // Points may arrive as a JSON double or an int, and IsDouble picks the cast that
                // matches how LitJson stored the number.
                double _commi = reportData["stokezPoints"].IsDouble ? (double)reportData["stokezPoints"] : (int)reportData["stokezPoints"];
                double _ntp = reportData["ntp"].IsDouble ? (double)reportData["ntp"] : (int)reportData["ntp"];
                reportHistory.Add(new ReportObject(_date, _playChips, _winChips, _claimedChips, _unClaimed, _commi, _ntp));
            }
            // Redraws the rows before the buttons come back, so a print cannot run until
            // reportObject has been updated.
            PrepareReport();
            reportViewBtn.interactable = true;
            reportPrintBtn.interactable = true;
        }

        /// <summary>
        /// Replaces whatever rows are on screen with one row per reportHistory entry.
        /// </summary>
        void PrepareReport()
        {
            ClearReportObjects(reportCont);
            PopulateReport(reportHistory);
        }

        /// <summary>
        /// Destroys every row under the container's first grandchild, which is where PopulateReport
        /// places them.
        /// </summary>
        void ClearReportObjects(GameObject reportContainer)
        {
            foreach (Transform item in reportContainer.transform.GetChild(0).GetChild(0))
            {
                Destroy(item.gameObject);
            }
        }



        /// <summary>
        /// Sizes the content to hold every row and places one Report_FC prefab per entry. It ends
        /// by hiding the report loading panel.
        /// </summary>
        void PopulateReport(List<ReportObject> reportList)
        {
            Vector2 containerSize = new Vector2(reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, reportPrefab.GetComponent<RectTransform>().sizeDelta.y);
            Debug.Log("count: " + reportList.Count);
            // Each row takes the prefab height plus a 10 unit gap, so one 40-unit row makes a
            // 50-unit tall content.
            reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerSize.x, (containerSize.y + 10) * reportList.Count);


            foreach (var item in reportList)
            {
                GameObject repo = Instantiate(reportPrefab);
                repo.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false);
                // reportObject ends up as the last entry, which is the one OnPrintReport prints.
                reportObject = item;
                repo.GetComponent<Report_FC>().UpdateReport(item);

            }

            reportloadingpanel.SetActive(false);
        }

        /// <summary>
        /// Waits for a history request, then replaces the shared history list with the parsed rows,
        /// recomputes the page count and paging buttons, and redraws the history rows. An error
        /// leaves the old list and rows in place and only unlocks the controls.
        /// </summary>
        private IEnumerator LoadData(WWW url)
        {
            while (!url.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(url.error))
            {
                historyViewBtn.interactable = true;
                hisPageControl.EnableBlocker(false);
                historyloadingpanel.SetActive(false);
                yield break;
            }
            string data = jsonData(url);
            JsonData historyData = JsonMapper.ToObject(data);
            // The shared list is cleared here, so ticket lookups in ClaimTicket, DeleteTicket and
            // GHClicked only see the page just loaded.
            GameController.Instance.gameHistory.Clear();
            totalCurrentEntry = 0;


            JsonData historyDataList = historyData["data"];

            // Counts pages of up to 100 rows by repeated subtraction. A total of 250 gives 3
            // pages, 200 gives 2, and 0 gives 0.
            int totalEntrys = (int)historyData["totalCount"];
            totalPages = 0;
            Debug.Log(totalEntrys + " total entrys");
            while (totalEntrys > 100)
            {
                totalPages += 1;
                totalEntrys -= 100;
            }
            if (totalEntrys > 0)
            {
                totalPages += 1;
            }

            // Each entry of the data array is parsed by parseGameHis, which throws if a required
            // field is missing or has the wrong JSON type.
            for (int i = 0; i < historyDataList.Count; i++)
            {
                GameController.Instance.gameHistory.Add(parseGameHis(historyDataList[i]));
            }

            // With more than one row the buttons follow the position: page 1 of several allows
            // only next, a single page allows neither, the last page beyond 1 allows only
            // previous, and any middle page allows both. With one row or none, both buttons are
            // disabled.
            if (GameController.Instance.gameHistory.Count > 1)
            {
                if (currentpageNumber == 1 && totalPages > 1)
                {

                    hisPageControl.decreaseBtn.interactable = false;
                    hisPageControl.increaseBtn.interactable = true;

                }
                else if (currentpageNumber == 1 && currentpageNumber == totalPages)
                {
                    hisPageControl.decreaseBtn.interactable = false;
                    hisPageControl.increaseBtn.interactable = false;
                }
                else if (currentpageNumber == totalPages && currentpageNumber > 1)
                {
                    hisPageControl.decreaseBtn.interactable = true;
                    hisPageControl.increaseBtn.interactable = false;
                }
                else
                {
                    hisPageControl.decreaseBtn.interactable = true;
                    hisPageControl.increaseBtn.interactable = true;
                }
            }
            else
            {
                hisPageControl.decreaseBtn.interactable = false;
                hisPageControl.increaseBtn.interactable = false;
                hisPageControl.pageNumberTxt.text = "0";
            }

            // The page label always ends up showing currentpageNumber, whichever branch ran above.
            hisPageControl.pageNumberTxt.text = currentpageNumber.ToString();
            hisPageControl.EnableBlocker(false);
            PrepareGameHistory();
        }

        /// <summary>
        /// Converts one JSON history entry into a GameHistory. Bets are split by the length of
        /// seatNo: one character goes to singles, two to doubles and three to triples, and any
        /// other length is not kept. Group bets are kept in response order. Every field is read
        /// with an explicit LitJson cast, so a JSON type mismatch throws.
        /// </summary>
        internal static GameHistory parseGameHis(JsonData data)
        {
            int ticketID = (int)data["ticketId"];
            int playedChips = (int)data["playedChips"];
            int winChips = (int)data["winChips"];
            bool claimed = (bool)data["claimed"];
            int gameId = (int)data["gameId"];
            int bonusVal = (int)data["bonusSpinVal"];
            string luckyNo = (string)data["luckyNo"];
            // Points and prizes may come as a JSON double or an int, and the IsDouble test picks
            // the matching cast before widening to double.
            double stokezPoints = data["stokezPoints"].IsDouble ? (double)data["stokezPoints"]
                                                                        : (int)data["stokezPoints"];
            string spinTime = (string)data["spinTime"];
            string ticketTime = (string)data["ticketTime"];
            bool cancelled = (bool)data["cancelled"];

            List<GameUtil.Bets> singleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> doubleBets = new List<GameUtil.Bets>();
            List<GameUtil.Bets> tripleBets = new List<GameUtil.Bets>();

            string gameID = gameId.ToString();

            for (int i = 0; i < data["bets"].Count; i++)
            {
                string seatNo = (string)data["bets"][i]["seatNo"];
                int chips = (int)data["bets"][i]["chips"];
                double prize = data["bets"][i]["prize"].IsDouble ? (double)data["bets"][i]["prize"] : (int)data["bets"][i]["prize"];

                GameUtil.Bets tbets = new GameUtil.Bets(seatNo, chips, prize);

                if (seatNo.Length == 1)
                {
                    singleBets.Add(tbets);
                }
                else if (seatNo.Length == 2)
                {
                    doubleBets.Add(tbets);
                }
                else if (seatNo.Length == 3)
                {
                    tripleBets.Add(tbets);
                }
            }
            // Each list holds seat numbers of one length only, so plain string comparison puts
            // digit seat numbers in numeric order, for example "07" before "12".
            singleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
            doubleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
            tripleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));

            List<GroupBets> gbets = new List<GroupBets>();
            // Group bets store their group name and seat number together with the chips and prize.
            for (int i = 0; i < data["groupBets"].Count; i++)
            {
                string group = (string)data["groupBets"][i]["group"];
                string seatNo = (string)data["groupBets"][i]["seatNo"];
                int chips = (int)data["groupBets"][i]["chips"];
                double prize = data["groupBets"][i]["prize"].IsDouble ? (double)data["groupBets"][i]["prize"] : (int)data["groupBets"][i]["prize"];
                GameUtil.GroupBets gb = new GameUtil.GroupBets(group, seatNo, chips, prize);
                gbets.Add(gb);
            }
            return new GameHistory(playedChips, winChips, gameID, claimed, ticketID, singleBets, doubleBets, tripleBets, luckyNo, bonusVal, spinTime, ticketTime, cancelled, stokezPoints, gbets);
        }

        /// <summary>
        /// Redraws the history rows from the shared list that LoadData just filled.
        /// </summary>
        void PrepareGameHistory()
        {
            ClearGameHistory(gameHistoryCont);
            GameController gameController = GameController.Instance;
            PopulateGameHistory(gameController.gameHistory);
        }

        /// <summary>
        /// Removes every child under the container's first grandchild. OnDetailsClicked also uses
        /// it to clear the bet details container.
        /// </summary>
        void ClearGameHistory(GameObject gameHistoryContainer)
        {
            foreach (Transform item in gameHistoryContainer.transform.GetChild(0).GetChild(0))
            {
                Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// Builds one HistoryItem_FC row per entry, numbered from 1, and sums played, won and
        /// played-minus-won for the footer texts. It also re-enables the view button and hides the
        /// loading panel.
        /// </summary>
        void PopulateGameHistory(List<GameHistory> gameHistoryList)
        {
            historyViewBtn.interactable = true;

            int i = 0;
            int totalPlayed = 0;
            int totalWon = 0;
            int totalEndP = 0;
            Vector2 containerSize = new Vector2(gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
            Debug.Log("count: " + gameHistoryList.Count);
            // The content height gives each row 50 units plus a 10 unit gap, so 4 rows need 240.
            gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerSize.x, containerSize.y * gameHistoryList.Count + (gameHistoryList.Count * 10));


            foreach (var item in gameHistoryList)
            {
                GameObject his = Instantiate(historyPrefab);
                his.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false);
                his.GetComponent<HistoryItem_FC>().UpdateHistory(i + 1, item);
                totalPlayed += item.playedChips;
                totalWon += item.winChips;
                // For example, 100 played and 30 won adds 70 to the third total.
                int endP = item.playedChips - item.winChips;
                totalEndP += endP;
                his.name = item.ticketId + "H";
                his.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Rows are placed at x 50 and step down by their own height plus 10. Each row is
                // named by its ticket id followed by "H".
                his.transform.localPosition = new Vector3(50, -(i * his.GetComponent<RectTransform>().sizeDelta.y + (i * 10)), 0);
                i++;
            }

            // The implicit Unity bool test skips any total text left unassigned in the Inspector.
            if (playTotalT)
            {
                playTotalT.text = totalPlayed.ToString();
            }
            if (wonTotalT)
            {
                wonTotalT.text = totalWon.ToString();
            }
            if (endPTotalT)
            {
                endPTotalT.text = totalEndP.ToString();
            }

            historyloadingpanel.SetActive(false);
        }

        /// <summary>
        /// Returns the response text once the request is done and "not loaded" otherwise. Both
        /// shown callers call it only after their isDone loop has ended.
        /// </summary>
        string jsonData(WWW url)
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
        /// Hides every tab panel and the bet details panel and resets every tab sprite before
        /// showing the chosen one. Switching tabs therefore always closes the details view. With
        /// enable false, the chosen tab is still highlighted but no panel is shown.
        /// </summary>
        private void EnablePanel(PanelState panelState, bool enable)
        {
            historyPanel.SetActive(false);
            resultPanel.SetActive(false);
            rulesPanel.SetActive(false);
            reportPanel.SetActive(false);
            betDetailsPanel.SetActive(false);


            historyBtn.image.sprite = disableBtnBg;
            resultBtn.image.sprite = disableBtnBg;
            rulesBtn.image.sprite = disableBtnBg;
            reportBtn.image.sprite = disableBtnBg;

            // The chosen tab gets the enabled sprite, and its panel follows the enable flag.
            switch (panelState)
            {
                case PanelState.HISTORY:
                    historyPanel.SetActive(enable);
                    historyBtn.image.sprite = enableBtnBg;
                    break;
                case PanelState.RESULT:
                    resultPanel.SetActive(enable);
                    resultBtn.image.sprite = enableBtnBg;
                    break;
                case PanelState.RULES:
                    rulesPanel.SetActive(enable);
                    rulesBtn.image.sprite = enableBtnBg;
                    break;
                case PanelState.REPORT:
                    reportPanel.SetActive(enable);
                    reportBtn.image.sprite = enableBtnBg;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the whole panel and then always switches to the rules tab with its sound.
        /// As a result, closing leaves the rules tab selected for the next time the panel opens.
        /// </summary>
        internal void EnablePanel(bool enable)
        {
            gameObject.SetActive(enable);
            OnRuleClicked();
        }
    }
}
