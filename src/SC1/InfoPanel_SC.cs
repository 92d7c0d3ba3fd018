/*
 * Runs an in-game info panel with four tabs (history, result, rules, report) that share one toggle
 * routine, which hides every panel and highlights only the chosen tab button. The history and
 * report tabs send HTTP GET requests through WWW and poll them in coroutines. History rows are
 * parsed into GameHistory objects and stored in GameController.Instance.gameHistory. Ticket
 * selection, claim, cancel and the bet-details view then look tickets up by id in that list.
 * Paging state is reset by the history fetchers and recomputed from each response's total count in
 * pages of 100 entries, while claim and cancel go to the server as SFS extension requests instead
 * of HTTP.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtil;
using Aptitude;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SC1
{
    public class InfoPanel_SC : MonoBehaviour
    {
        // Top buttons
        [Space]
        public Button closeBtn;
        [Header("Buttons")]
        public Button historyBtn;
        /// <summary>
        /// Tab buttons; Awake wires each one to the handler that swaps the visible panel.
        /// </summary>
        public Button resultBtn, rulesBtn, reportBtn;

        // Sprite
        [Header("Sprite")]
        public Sprite enableBtnBg;
        /// <summary>
        /// Every tab button gets this sprite first, then only the active tab is switched to
        /// enableBtnBg, so exactly one tab looks selected.
        /// </summary>
        public Sprite disableBtnBg;

        // Panels
        [Header("Panels")]
        public GameObject historyPanel;
        public GameObject betDetailsPanel;
        [Space]
        public GameObject resultPanel, rulesPanel, reportPanel;

        // Loading panel
        [Header("Loading panels")]
        public GameObject historyloadingpanel;
        /// <summary>
        /// Shown while a request is in flight and hidden by the loader coroutine on both the
        /// success and the error path.
        /// </summary>
        public GameObject reportloadingpanel;

        // Prefabs
        [Header("Prefabs")]
        public GameObject historyPrefab;
        public GameObject betDetailsPrefab;
        public GameObject resultPrefab, reportPrefab;

        // Constants
        [Header("Constants")]
        public GameObject gameHistoryCont;
        /// <summary>
        /// Each container's scroll content is reached as transform.GetChild(0).GetChild(0); rows
        /// are parented there and that RectTransform is resized to fit them.
        /// </summary>
        public GameObject betDetailsConstant;
        public GameObject resultCont, reportCont;
        public Text playTotalT;
        public Text wonTotalT;
        public Text endPTotalT;

        // calendar
        [Header("Calender")]
        public CalendarController gameHistory0;
        /// <summary>
        /// The date string of each calendar becomes the fromDate and toDate query values for
        /// history requests.
        /// </summary>
        public CalendarController gameHistory1;

        [Space]
        public Button historyViewBtn;

        [Header("Game History Buttons")]
        public Button claimButton;
        public Button cancelButton, detailsButton;

        /// <summary>
        /// Ticket id as text, set by GHClicked; claim, cancel and details parse it with
        /// Int32.Parse, so it must hold a number that fits an int when those buttons are used.
        /// </summary>
        [Space]
        public string selectedTicket;

        //History Page Control
        [Space]
        public PageControl hisPageControl;
        [Space]
        public int totalPages;
        /// <summary>
        /// currentpageNumber is 1-based and currentOffset moves by 100 per page, so page 3 pairs
        /// with offset 200; totalPages is recomputed in LoadData from each response.
        /// </summary>
        public int currentpageNumber, totalCurrentEntry, currentOffset;

        // Report Properties
        public List<ReportObject> reportHistory = new List<ReportObject>();
        // Report Buttons
        public Button reportViewBtn;
        public Button reportPrintBtn;
        // Report Calendar
        public CalendarController reportCalender0;
        public CalendarController reportCalender1;

        /// <summary>
        /// Holds the last ReportObject shown by PopulateReport; OnPrintReport does nothing until a
        /// report has loaded and set it.
        /// </summary>
        private ReportObject reportObject;

        /// <summary>
        /// Looked up with GetComponentInParent on every access, so this panel must sit under a
        /// GameSC in the hierarchy.
        /// </summary>
        private GameSC gameS
        {
            get { return GetComponentInParent<GameSC>(); }
        }

        /// <summary>
        /// Each button's listeners are cleared before one is added, so a button fires only the
        /// handler registered here.
        /// </summary>
        private void Awake()
        {
            historyViewBtn.onClick.RemoveAllListeners();
            historyViewBtn.onClick.AddListener(ViewHistoryClicked);
            historyBtn.onClick.RemoveAllListeners();
            resultBtn.onClick.RemoveAllListeners();
            rulesBtn.onClick.RemoveAllListeners();
            reportBtn.onClick.RemoveAllListeners();
            historyBtn.onClick.AddListener(() => { OnHistoryClicked(); });
            resultBtn.onClick.AddListener(OnResultClicked);
            rulesBtn.onClick.AddListener(OnRuleClicked);
            reportBtn.onClick.AddListener(OnReportClicked);

            closeBtn.onClick.RemoveAllListeners();
            closeBtn.onClick.AddListener(() => { EnablePanel(false); });

            claimButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            detailsButton.onClick.RemoveAllListeners();
            claimButton.onClick.AddListener(ClaimTicket);
            cancelButton.onClick.AddListener(DeleteTicket);
            detailsButton.onClick.AddListener(OnDetailsClicked);

            // The page-control blocker starts off; ChangeReportPage turns it on while a page loads
            // and LoadData turns it off again.
            hisPageControl.EnableBlocker(false);
            hisPageControl.RemoveListeners();
            // Both page buttons page the history list through ChangeReportPage: true moves
            // forward, false moves back.
            hisPageControl.AddListeners(() => ChangeReportPage(true), true);
            hisPageControl.AddListeners(() => ChangeReportPage(false), false);

            reportViewBtn.onClick.AddListener(OnViewReportPressed);

            reportPrintBtn.onClick.AddListener(OnPrintReport);
        }

        /// <summary>
        /// Moves one history page forward or back, then re-requests history using the calendar
        /// dates, offset and page number. Forward needs 0 &lt; page &lt; totalPages; for example
        /// page 1 of 3 becomes page 2 with offset 100. Back needs 0 &lt; page &lt;= totalPages. The
        /// request is sent even when the guard blocks the move, which simply reloads the current
        /// page. The view button stays disabled until LoadData finishes.
        /// </summary>
        public void ChangeReportPage(bool increase)
        {
            historyViewBtn.interactable = false;
            DateTime origin = new DateTime(1970, 1, 1);
            // Local midnight today; subtracting 1970-01-01 gives the day start as milliseconds
            // since the epoch, used as the time value.
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            TimeSpan normalTime = now - origin;
            string fromDate = gameHistory0.date;
            string toDate = gameHistory1.date;

            Debug.Log(fromDate + " " + toDate);
            if (increase)
            {
                if (currentpageNumber < totalPages && currentpageNumber > 0)
                {
                    currentOffset += 100;
                    currentpageNumber++;
                }

            }
            else
            {
                if (currentpageNumber > 0 && currentpageNumber <= totalPages)
                {
                    Debug.Log(currentpageNumber + " page no " + totalCurrentEntry);

                    currentOffset -= 100;
                    currentpageNumber--;
                }
            }
            // The "####" custom format prints the millisecond count as a whole number with no
            // group separators or decimals.
            string timeStamp = normalTime.TotalMilliseconds.ToString("####");
            string nextPageAdd = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp + "&offset=" + currentOffset + "&page=" + currentpageNumber;
            Debug.Log(nextPageAdd);
            WWW nextPageR = new WWW(nextPageAdd);
            StartCoroutine(LoadData(nextPageR));

            // Blocks the page buttons until LoadData clears the blocker, so a second page request
            // cannot start while one is in flight.
            hisPageControl.EnableBlocker(true);
        }

        /// <summary>
        /// Sends a claim request for the selected ticket after checks against the cached history. A
        /// ticket from the current spin (gameId equals spinID) is refused with a status message.
        /// Otherwise the ticket must have winChips &gt; 0 and be neither claimed nor cancelled. A
        /// refused ticket with an empty luckyNo gets the no-result message; any other refused
        /// ticket gets the invalid-claim message. This method does not change local state.
        /// </summary>
        public void ClaimTicket()
        {
            if (!string.IsNullOrEmpty(selectedTicket))
            {
                GameController game = GameController.Instance;
                foreach (GameHistory obj in game.gameHistory)
                {
                    if (obj.ticketId == System.Int32.Parse(selectedTicket))
                    {
                        if (obj.gameId != gameS.spinID)
                        {
                            if (obj.winChips > 0 && !obj.claimed && !obj.cancelled)
                            {
                                SFSObject data = new SFSObject();
                                string ticketId = obj.ticketId.ToString();
                                data.PutUtfString("cmd", "claim_ticket");
                                // The id goes through a string and is sent to the server as a long
                                // value.
                                data.PutLong("ticket_id", Convert.ToInt64(ticketId));
                                SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", data);
                            }
                            else if (obj.luckyNo == string.Empty)
                            {
                                gameS.UpdateStatusMsg(Constants_JJ.NO_RESULT);
                            }
                            else
                            {
                                gameS.UpdateStatusMsg(Constants_JJ.INVALID_CLAIM);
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
        /// Cancels the selected ticket, which is allowed only for a ticket from the current spin
        /// (gameId equals spinID). A ticket from another spin shows the cancel-failed message.
        /// ticketId stays 0 when no ticket matches or the spin check fails, and the early return
        /// below then sends nothing. If several entries match, the last one wins.
        /// </summary>
        public void DeleteTicket()
        {
            if (!string.IsNullOrEmpty(selectedTicket))
            {
                SFSObject data = new SFSObject();
                GameController game = GameController.Instance;

                long ticketId = 0;
                foreach (GameHistory obj in GameController.Instance.gameHistory)
                {
                    if (obj.ticketId == System.Int32.Parse(selectedTicket))
                    {
                        if (obj.gameId == gameS.spinID)
                        {
                            Int64.TryParse(obj.ticketId.ToString(), out ticketId);
                        }
                        else
                        {
                            gameS.UpdateStatusMsg(Constants_JJ.TICKET_CANCEL_FAILED);
                        }
                    }
                }

                // A zero id means no cancellable ticket was found.
                if (ticketId == 0)
                    return;
                data.PutLong("ticket_id", ticketId);
                data.PutUtfString("cmd", "delete");
                SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", data);
            }
        }

        /// <summary>
        /// Opens the history tab and requests history. By default fromDate and toDate are both
        /// today's midnight in epoch milliseconds; with useDate the calendar dates are used. Paging
        /// restarts at page 1, offset 0. Claim, cancel and details stay disabled until GHClicked
        /// selects a row.
        /// </summary>
        public void OnHistoryClicked(bool useDate = false)
        {
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.HISTORY, true);
            //Show loading panel
            claimButton.interactable = false;
            cancelButton.interactable = false;
            detailsButton.interactable = false;
            historyloadingpanel.SetActive(true);
            DateTime origin = new DateTime(1970, 1, 1);
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            TimeSpan normalTime = now - origin;
            string fromDate = normalTime.TotalMilliseconds.ToString("####");
            string toDate = normalTime.TotalMilliseconds.ToString("####");
            if (useDate)
            {
                fromDate = gameHistory0.date;
                toDate = gameHistory1.date;
            }
            // The calendars are reset only after their dates were read above, so the request still
            // uses the chosen range.
            gameHistory0.Reset();
            gameHistory1.Reset();
            historyViewBtn.interactable = false;
            currentOffset = 0;
            currentpageNumber = 1;
            historyloadingpanel.SetActive(true);
            string timeStamp = normalTime.TotalMilliseconds.ToString("####");
            string historyAdd = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp;
            Debug.Log(historyAdd);
            WWW historyReq = new WWW(historyAdd);
            // The object is activated before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(LoadData(historyReq));
        }

        /// <summary>
        /// Fills the bet-details list for the selected ticket with one row per group bet. If no
        /// cached ticket matches, the panel is closed again. The content height reserves 60 units
        /// per entry across BetS, BetD, BetT and GroupBs, but only group-bet rows are created here.
        /// </summary>
        public void OnDetailsClicked()
        {
            betDetailsPanel.SetActive(true);
            ClearGameHistory(betDetailsConstant);

            GameHistory gh = null;
            foreach (GameHistory obj in GameController.Instance.gameHistory)
            {
                if (obj.ticketId == System.Int32.Parse(selectedTicket))
                {
                    gh = obj;
                }
            }
            if (gh == null)
            {
                betDetailsPanel.SetActive(false);
                return;
            }

            int i = 0;
            // Row height is fixed at 50; the width is taken from the content RectTransform.
            Vector2 cellSize = new Vector2(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
            List<GameObject> items = new List<GameObject>();

            Debug.Log(gh.GroupBs.Count + " group bets");
            float contentHeight = (gh.BetS.Count * 60) + (gh.BetD.Count * 60) + (gh.BetT.Count * 60) + (gh.GroupBs.Count * 60);
            betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.x, contentHeight);
            betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            foreach (GroupBets obj in gh.GroupBs)
            {
                GameObject containerPrefab = Instantiate(betDetailsPrefab);
                containerPrefab.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
                // The seat code is turned into card text, for example "21" becomes "QS".
                string seatNo = SCResultProcess(obj.seatNo);
                containerPrefab.transform.GetChild(0).GetComponent<Text>().text = seatNo; //seatNo
                containerPrefab.transform.GetChild(1).GetComponent<Text>().text = obj.chips.ToString(); //chips
                containerPrefab.transform.GetChild(2).GetComponent<Text>().text = obj.prize.ToString(); //prize
                containerPrefab.name = obj.seatNo + "D";
                items.Add(containerPrefab);
                containerPrefab.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Rows are stacked downward with a 10-unit gap and a 20-unit top margin; with
                // height 50, row 0 sits at y = -20 and row 1 at y = -80.
                containerPrefab.transform.localPosition = new Vector3(322, -((i * containerPrefab.GetComponent<RectTransform>().sizeDelta.y) + (i * 10) + 20), 0);
                i++;
            }

        }

        /// <summary>
        /// Turns a two-character code into card text: the first character 0..3 maps to A, J, Q or K
        /// and the second 0..3 maps to H, S, D or C, so "03" gives "AC". Any other length returns
        /// empty text, and an unmatched character leaves its part empty.
        /// </summary>
        String SCResultProcess(string resultData)
        {
            string card = string.Empty, suit = string.Empty;

            if (resultData.Length == 2)
            {
                switch (resultData.Substring(0, 1))
                {
                    case "0":
                        card = "A";
                        break;
                    case "1":
                        card = "J";
                        break;
                    case "2":
                        card = "Q";
                        break;
                    case "3":
                        card = "K";
                        break;
                }
                switch (resultData.Substring(1, 1))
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
                }
            }
            return card + suit;
        }

        /// <summary>
        /// Sets the claim, cancel and details buttons for the clicked ticket. A ticket with no
        /// luckyNo yet can only be cancelled; a ticket with a result allows neither. A win that is
        /// neither claimed nor cancelled then overrides this to claim only, so winChips 50,
        /// unclaimed and uncancelled enables claim and disables cancel. A claimed win keeps both
        /// off.
        /// </summary>
        internal void GHClicked(string ticket)
        {
            selectedTicket = ticket;
            if (!string.IsNullOrEmpty(ticket))
            {
                GameController game = GameController.Instance;
                foreach (GameHistory obj in game.gameHistory)
                {
                    if (obj.ticketId == System.Int32.Parse(ticket))
                    {
                        detailsButton.interactable = true;
                        if (obj.luckyNo == string.Empty)
                        {
                            claimButton.interactable = false;
                            cancelButton.interactable = true;
                        }
                        else
                        {
                            claimButton.interactable = false;
                            cancelButton.interactable = false;
                        }

                        if (obj.winChips > 0 && !obj.claimed && !obj.cancelled)
                        {
                            claimButton.interactable = true;
                            cancelButton.interactable = false;
                        }
                        else
                        {
                            if (obj.winChips > 0 && obj.claimed && !obj.cancelled)
                            {
                                claimButton.interactable = false;
                                cancelButton.interactable = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads history from page 1 for the calendar range without resetting the calendars or
        /// switching tabs, and hides the first child of each calendar object first.
        /// </summary>
        public void ViewHistoryClicked()
        {
            gameS.PlayMusic(Music.INFO_BTN);
            historyViewBtn.interactable = false;
            currentOffset = 0;
            currentpageNumber = 1;
            historyloadingpanel.SetActive(true);
            gameHistory0.transform.GetChild(0).gameObject.SetActive(false);
            gameHistory1.transform.GetChild(0).gameObject.SetActive(false);

            string fromDate = gameHistory0.date;
            string toDate = gameHistory1.date;
            DateTime origin = new DateTime(1970, 1, 1);
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            TimeSpan normalTime = now - origin;
            string timeStamp = normalTime.TotalMilliseconds.ToString("####");
            string historyAdd = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp;
            WWW viewHistoryReq = new WWW(historyAdd);
            StartCoroutine(LoadData(viewHistoryReq));
        }

        /// <summary>
        /// Result panel related
        /// </summary>
        private void OnResultClicked()
        {
            gameS.PlayMusic(Music.CHIPS);
            // The result tab only switches panels and starts no request.
            EnablePanel(PanelState.RESULT, true);
        }

        /// <summary>
        /// Rules panel
        /// </summary>
        private void OnRuleClicked()
        {
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.RULES, true);
        }

        /// <summary>
        /// Report Panel related
        /// </summary>
        private void OnReportClicked()
        {
            // Opens the report tab and requests today's totals, with fromDate and toDate both set
            // to today's midnight in epoch milliseconds. Unlike the history request, this one
            // sends no time or paging values.
            gameS.PlayMusic(Music.CHIPS);
            EnablePanel(PanelState.REPORT, true);
            //Show loading panel
            reportloadingpanel.SetActive(true);
            DateTime origin = new DateTime(1970, 1, 1);
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            TimeSpan normalTime = now - origin;
            string fromDate = normalTime.TotalMilliseconds.ToString("####");
            string toDate = normalTime.TotalMilliseconds.ToString("####");
            string reportAdd = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;

            WWW reportReq = new WWW(reportAdd);
            gameObject.SetActive(true);
            StartCoroutine(LoadReportData(reportReq));
        }

        /// <summary>
        /// View and print stay disabled until LoadReportData re-enables them on either its success
        /// or its error path.
        /// </summary>
        public void OnViewReportPressed()
        {
            gameS.PlayMusic(Music.INFO_BTN);
            reportViewBtn.interactable = false;
            reportPrintBtn.interactable = false;
            reportCalender0.transform.GetChild(0).gameObject.SetActive(false);
            reportCalender1.transform.GetChild(0).gameObject.SetActive(false);

            string fromDate = reportCalender0.date;
            string toDate = reportCalender1.date;
            string viewGamesAdd = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;
            WWW viewGamesReq = new WWW(viewGamesAdd);
            StartCoroutine(LoadReportData(viewGamesReq));
        }

        /// <summary>
        /// Builds a plain-text sale report from the last loaded ReportObject and hands it to the
        /// print job. It uses the calendars' dateM strings rather than date, and the unclaimed
        /// total is not printed.
        /// </summary>
        void OnPrintReport()
        {
            if (reportObject != null)
            {
                string fromDate = reportCalender0.dateM;
                string toDate = reportCalender1.dateM;
                string reportData = "      RETAILER SALE REPORT\nRetailer Name : " + GameController.Instance.userName
                    + "\nFrom Date : " + fromDate + "\nTo Date : " + toDate + "\nSale Point : " + reportObject.playChips
                    + "\nWin Point : " + reportObject.wonChips + "\nClaim Point : " + reportObject.claimedChips
                    + "\nCommi Point : " + reportObject.stockezPoint + "\nNTP Point : " + reportObject.ntpPoint  + "\n";
                UIManager.Instance.printJob.CreateReportData("              For Amusement Only\n       JEETO\n" + reportData);
            }
        }


        /// <summary>
        /// Waits one frame at a time until the request is done. On error it restores the buttons
        /// and hides the loading panel. Otherwise it reads the top-level totals into a single
        /// ReportObject. The explicit int casts need those JSON fields to be integers, while
        /// stokezPoints and ntp accept either an integer or a double.
        /// </summary>
        IEnumerator LoadReportData(WWW url)
        {
            Debug.Log(url.url);
            while (!url.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(url.error))
            {
                reportViewBtn.interactable = true;
                reportPrintBtn.interactable = true;
                reportloadingpanel.SetActive(false);
                yield break;
            }

            string data = jsonData(url);
            LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(data);
            // Cleared first, so the list always holds exactly the one entry built below.
            reportHistory.Clear();

            //Date
            string date = System.DateTime.Now.ToString("dd-MM-yyyy");

            //Play chips
            double pChips = (int)jsonObj["playedChips"];
            //Won chips
            double wChips = (int)jsonObj["winChips"];
            //Claim chips
            double claim = (int)jsonObj["claimedChips"];
            //UnClaim chips
            double unclaim = (int)jsonObj["unClaimedChips"];
            //Stockez point
            double sPoints = jsonObj["stokezPoints"].IsDouble ? (double)jsonObj["stokezPoints"] : (int)jsonObj["stokezPoints"];
            //NTP chips
            double ntp = jsonObj["ntp"].IsDouble ? (double)jsonObj["ntp"] : (int)jsonObj["ntp"];

            // The entry is dated with the device's current day, not with the requested range.
            reportHistory.Add(new ReportObject(date, pChips, wChips, claim, unclaim, sPoints, ntp));
            PrepareReport();

            reportViewBtn.interactable = true;
            reportPrintBtn.interactable = true;
        }

        void PrepareReport()
        {
            ClearReportObjects(reportCont);
            PopulateReport(reportHistory);
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so old rows are gone once the new rows
        /// from the same frame are visible.
        /// </summary>
        void ClearReportObjects(GameObject reportContainer)
        {
            foreach (Transform child in reportContainer.transform.GetChild(0).GetChild(0))
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Sizes the content to (prefab height + 10) per entry, so one entry with a prefab height
        /// of 80 gives a height of 90, then creates one row per entry. reportObject ends up as the
        /// last entry, which OnPrintReport prints.
        /// </summary>
        void PopulateReport(List<ReportObject> reportList)
        {
            Vector2 objVector = new Vector2(reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, reportPrefab.GetComponent<RectTransform>().sizeDelta.y);
            Debug.Log("count: " + reportList.Count);
            reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(objVector.x, (objVector.y + 10) * reportList.Count);

            foreach (ReportObject obj in reportList)
            {
                GameObject containerPrefab = Instantiate(reportPrefab);
                containerPrefab.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false);
                reportObject = obj;
                containerPrefab.GetComponent<Report_SC>().UpdateReport(obj);
            }
            reportloadingpanel.SetActive(false);
        }

        /// <summary>
        /// Load history data from server
        /// </summary>
        /// <param name="url">API call with url</param>
        /// <returns></returns>
        IEnumerator LoadData(WWW url)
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
            LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(data);
            GameController.Instance.gameHistory.Clear();

            totalCurrentEntry = 0;
            LitJson.JsonData tickets = jsonObj["data"];
            //total entries
            int totalEntrys = (int)jsonObj["totalCount"];
            //current entries on the history page
            totalPages = 0;

            Debug.Log(totalEntrys + " total entrys");
            // This computes the ceiling of totalCount / 100: 250 leaves 50 after two passes and
            // gives 3 pages, 200 gives 2, and 0 gives 0.
            while (totalEntrys > 100)
            {
                totalPages++;
                totalEntrys -= 100;
            }

            if (totalEntrys > 0)
            {
                totalPages++;
            }

            for (int i = 0; i < tickets.Count; i++)
            {
                GameController.Instance.gameHistory.Add(parseGameHis(tickets[i]));
            }

            // The page buttons follow the position: on page 1 of several only next is enabled, on
            // a single page neither, on the last page only previous, and on middle pages both. A
            // page with one or no entries disables both.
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
            // This page-number write always runs last, so the label shows currentpageNumber in
            // every case.
            hisPageControl.pageNumberTxt.text = currentpageNumber.ToString();
            hisPageControl.EnableBlocker(false);
            PrepareGameHistory();
        }

        /// <summary>
        /// Converts one ticket's JSON into a GameHistory, with each explicit cast requiring the
        /// matching JSON type. Bets are split by seat-number length into BetS (1), BetD (2) and
        /// BetT (3), and any other length is dropped. Each list is sorted by seat number; within a
        /// list all keys have the same length, so the order follows them character by character.
        /// Group bets are kept in response order.
        /// </summary>
        GameHistory parseGameHis(LitJson.JsonData data)
        {
            //Parse each data

            int ticketId = (int)data["ticketId"];
            int playedChips = (int)data["playedChips"];
            int winChips = (int)data["winChips"];
            bool claim = (bool)data["claimed"];
            int gamId = (int)data["gameId"];
            int bonusSpinVal = (int)data["bonusSpinVal"];
            string luckyNo = (string)data["luckyNo"];
            double commission = data["stokezPoints"].IsDouble ? (double)data["stokezPoints"] : (int)data["stokezPoints"];
            string spinTime = (string)data["spinTime"];
            string ticketTime = (string)data["ticketTime"];
            bool cancel = (bool)data["cancelled"];

            List<Bets> betS = new List<Bets>();
            List<Bets> betD = new List<Bets>();
            List<Bets> betT = new List<Bets>();

            string gameId = gamId.ToString();

            for (int j = 0; j < data["bets"].Count; j++)
            {
                string seatNo = (string)data["bets"][j]["seatNo"];
                int chips = (int)data["bets"][j]["chips"];
                double prize = data["bets"][j]["prize"].IsDouble ? (double)data["bets"][j]["prize"] : (int)data["bets"][j]["prize"];
                Bets bet = new Bets(seatNo, chips, prize);
                if (seatNo.Length == 1)
                {
                    betS.Add(bet);
                }
                else if (seatNo.Length == 2)
                {
                    betD.Add(bet);
                }
                else if (seatNo.Length == 3)
                {
                    betT.Add(bet);
                }
            }

            //Bets ascending
            betS.Sort(delegate (Bets x, Bets y)
            {
                return x.seatNo.CompareTo(y.seatNo);
            });
            betD.Sort(delegate (Bets x, Bets y)
            {
                return x.seatNo.CompareTo(y.seatNo);
            });
            betT.Sort(delegate (Bets x, Bets y)
            {
                return x.seatNo.CompareTo(y.seatNo);
            });

            List<GroupBets> groupB = new List<GroupBets>();

            for (int j = 0; j < data["groupBets"].Count; j++)
            {
                string group = (string)data["groupBets"][j]["group"];
                string seatNo = (string)data["groupBets"][j]["seatNo"];
                int chips = (int)data["groupBets"][j]["chips"];
                double prize = data["groupBets"][j]["prize"].IsDouble ? (double)data["groupBets"][j]["prize"] : (int)data["groupBets"][j]["prize"];
                GroupBets bet = new GroupBets(group, seatNo, chips, prize);
                groupB.Add(bet);
            }

            // The numeric game id is passed as a string.
            return new GameHistory(playedChips, winChips, gameId, claim, ticketId, betS, betD, betT, luckyNo, bonusSpinVal, spinTime, ticketTime, cancel, commission, groupB);
        }

        /// <summary>
        /// Clears the existing rows, then rebuilds them from the global gameHistory that LoadData
        /// just refilled.
        /// </summary>
        void PrepareGameHistory()
        {
            ClearGameHistory(gameHistoryCont);
            GameController game = GameController.Instance;
            PopulateGameHistory(game.gameHistory);
        }

        /// <summary>
        /// clears existing History prefab in the container
        /// </summary>
        /// <param name="gameHistoryContainer">History container object</param>
        void ClearGameHistory(GameObject gameHistoryContainer)
        {
            foreach (Transform child in gameHistoryContainer.transform.GetChild(0).GetChild(0))
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Populate the history on the history container based on the gameHistory list
        /// </summary>
        /// <param name="gameHistoryList">History list</param>
        void PopulateGameHistory(List<GameHistory> gameHistoryList)
        {

            // Re-enabled here because every history request disables the view button until rows
            // are redrawn.
            historyViewBtn.interactable = true;

            int i = 0;
            int playTot = 0, wonTot = 0, endPTot = 0;
            Vector2 objVector = new Vector2(gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
            Debug.Log("count: " + gameHistoryList.Count);
            // Each row takes 50 plus a 10-unit gap, so 100 entries give a content height of 6000.
            gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(objVector.x, objVector.y * gameHistoryList.Count + (gameHistoryList.Count * 10));

            foreach (GameHistory obj in gameHistoryList)
            {
                GameObject containerPrefab = Instantiate(historyPrefab);
                containerPrefab.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false);
                // Row numbers passed to the item are 1-based and restart on every page.
                containerPrefab.GetComponent<HistoryItem_SC>().UpdateHistory(i + 1, obj);

                playTot += obj.playedChips;
                wonTot += obj.winChips;
                // The end-point total sums played minus won per ticket; played 100 with won 30
                // adds 70.
                int pWDif = obj.playedChips - obj.winChips;
                endPTot += pWDif;
                containerPrefab.name = obj.ticketId + "H";
                containerPrefab.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Rows are stacked downward from y = 0 at x = 50, each one (height + 10) below the
                // last.
                containerPrefab.transform.localPosition = new Vector3(50, -((i * containerPrefab.GetComponent<RectTransform>().sizeDelta.y) + (i * 10)), 0);
                i++;
            }
            // Unity's implicit bool check skips Text fields that are not assigned.
            if (playTotalT)
            {
                playTotalT.text = playTot.ToString();
            }
            if (wonTotalT)
            {
                wonTotalT.text = wonTot.ToString();
            }
            if (endPTotalT)
            {
                endPTotalT.text = endPTot.ToString();
            }

            historyloadingpanel.SetActive(false);
        }

        /// <summary>
        /// API response message
        /// </summary>
        /// <param name="url">API url to process</param>
        /// <returns></returns>
        string jsonData(WWW url)
        {
            // Both callers wait until isDone first, so in practice this returns the response body.
            if (url.isDone)
            {
                return url.text;
            }

            return "not loaded";
        }

        /// <summary>
        /// Which panel enable
        /// </summary>
        /// <param name="panelState">panelState param</param>
        /// <param name="enable">true is enable and false is disable</param>
        private void EnablePanel(PanelState panelState, bool enable)
        {
            // Every panel, including bet details, is hidden and every tab sprite reset first, so
            // at most the one selected panel is shown. With enable false, all panels stay hidden
            // but the chosen tab still gets the selected sprite.
            historyPanel.SetActive(false);
            resultPanel.SetActive(false);
            rulesPanel.SetActive(false);
            reportPanel.SetActive(false);
            betDetailsPanel.SetActive(false);

            historyBtn.image.sprite = disableBtnBg;
            resultBtn.image.sprite = disableBtnBg;
            rulesBtn.image.sprite = disableBtnBg;
            reportBtn.image.sprite = disableBtnBg;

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
            }
        }

        /// <summary>
        /// Opening always lands on the history tab and starts a fetch. Closing only deactivates the
        /// object, which also stops any coroutines running on it.
        /// </summary>
        internal void EnablePanel(bool enable)
        {
            gameObject.SetActive(enable);
            if (enable)
            {
                OnHistoryClicked();
            }
        }

        /// <summary>
        /// Selects the panel and tab button in the private EnablePanel overload.
        /// </summary>
        private enum PanelState
        {
            HISTORY,
            RESULT,
            RULES,
            REPORT
        }
    }
}
