/*
 * Runs an info panel inside a GameSTW game with four tabs: game history, results, rules and a sale
 * report. The history and report tabs fetch JSON over HTTP with WWW, wait for it in a coroutine,
 * parse it with LitJson, and rebuild rows from prefabs under each container's first grandchild.
 * Parsed tickets go into the shared GameController.Instance.gameHistory list. The claim, cancel,
 * details and row-selection code later search that list by ticket id. Paging state is kept in
 * fields: the page buttons change it before a reload, and LoadData recomputes it afterwards.
 * Opening the panel through EnablePanel(true) always loads today's history first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using GameUtil;
using Aptitude;
using LitJson;

public class InfoPanel_STW : MonoBehaviour
{
    private GameSTW gameS
    {
        // Each access repeats the search of this object and its parents, and gives null when no
        // GameSTW is above the panel.
        get
        {
            return GetComponentInParent<GameSTW>();
        }
    }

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
    /// <summary>
    /// Its first grandchild is the content rect that OnDetailsClicked resizes and fills with one
    /// row per bet.
    /// </summary>
    public GameObject betDetailsConstant;
    public GameObject resultCont;
    public GameObject reportCont;

    public Text playTotalT;
    public Text wonTotalT;
    public Text endPTotalT;

    [Header("Calender")]
    public CalendarController gameHistory0;
    public CalendarController gameHistory1;
    [Space]
    public Button historyViewBtn;

    [Header("Game History Buttons")]
    public Button claimButton;
    public Button cancelButton;
    public Button detailsButton;
    [Space]
    public string selectedTicket;

    [Space]
    public PageControl hisPageControl;
    [Space]
    public int totalPages;
    public int currentpageNumber;
    /// <summary>
    /// LoadData resets this to zero; in the shown code it is otherwise only logged.
    /// </summary>
    public int totalCurrentEntry;
    /// <summary>
    /// Entry offset sent to the server. It moves in steps of 100, the same page size LoadData uses
    /// to count pages, so page n starts at offset (n-1)*100.
    /// </summary>
    public int currentOffset;

    public List<ReportObject> reportHistory = new List<ReportObject>();
    public Button reportViewBtn;
    public Button reportPrintBtn;

    public CalendarController reportCalender0;
    public CalendarController reportCalender1;

    /// <summary>
    /// The last ReportObject placed by PopulateReport, read by OnPrintReport. It stays null until a
    /// report load succeeds, so printing before then does nothing.
    /// </summary>
    ReportObject reportObject;

    void Awake()
    {
        // RemoveAllListeners only drops listeners added from script, so any listeners set in the
        // Inspector still run alongside these.
        historyViewBtn.onClick.RemoveAllListeners();
        historyViewBtn.onClick.AddListener(ViewHistoryClicked);

        historyBtn.onClick.RemoveAllListeners();
        resultBtn.onClick.RemoveAllListeners();
        rulesBtn.onClick.RemoveAllListeners();
        reportBtn.onClick.RemoveAllListeners();

        // The lambda passes false, so the tab always queries today's date and not the calendar
        // picks.
        historyBtn.onClick.AddListener(() => { OnHistoryClicked(false); });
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

        // The blocker stays off until a page change is requested; ChangeReportPage turns it on and
        // LoadData turns it off again.
        hisPageControl.EnableBlocker(false);
        hisPageControl.RemoveListeners();

        // The second argument chooses the button: true wires the increase button and false the
        // decrease button, each reloading history one page over.
        hisPageControl.AddListeners(() =>
        {
            ChangeReportPage(true);
        }, true);

        hisPageControl.AddListeners(() =>
        {
            ChangeReportPage(false);
        }, false);

        reportViewBtn.onClick.AddListener(OnViewReportPressed);
        reportPrintBtn.onClick.AddListener(OnPrintReport);
    }

    /// <summary>
    /// Requests the next or previous page of game history for the calendar date range. It moves
    /// offset and page number together only while the current page stays inside the bounds LoadData
    /// last computed. Example: with totalPages 3 on page 1, increasing gives offset 100 and page 2.
    /// On page 3, increasing changes nothing and the same page is fetched again.
    /// </summary>
    public void ChangeReportPage(bool increase)
    {
        // Disabled here so a second request can't start while this one loads; LoadData enables it
        // again on success or error.
        historyViewBtn.interactable = false;

        DateTime unixRoot = new DateTime(1970, 1, 1);
        // Midnight of today's local date, so every call on the same day gives the same value.
        DateTime currDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan sinceEpoch = currDate - unixRoot;

        string fromDate = gameHistory0.date;
        string toDate = gameHistory1.date;

        Debug.Log(fromDate + " " + toDate);

        if (increase)
        {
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
        // The "####" format prints the milliseconds as a whole number with no decimals. Example: a
        // date 10 days after 1 January 1970 gives "864000000".
        string timeStamp = sinceEpoch.TotalMilliseconds.ToString("####");
        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp + "&offset=" + currentOffset + "&page=" + currentpageNumber;
        Debug.Log(url);
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www));

        // Turned on after the coroutine starts. WWW completes asynchronously, so LoadData's later
        // EnableBlocker(false) still runs after this line.
        hisPageControl.EnableBlocker(true);
    }

    /// <summary>
    /// Sends a claim for the selected ticket to the server only if it won chips and is neither
    /// claimed nor cancelled. It must also not belong to the current spin. Otherwise a status
    /// message explains the refusal. If the same id appears more than once in the list, each match
    /// is checked and may send its own request.
    /// </summary>
    public void ClaimTicket()
    {
        if (selectedTicket != string.Empty && selectedTicket != null)
        {
            GameController gameController = GameController.Instance;

            foreach (var item in gameController.gameHistory)
            {
                if (item.ticketId == int.Parse(selectedTicket))
                {
                    // A ticket whose game is the current spin can't be claimed yet; that case gets
                    // its own message and never reaches the win check.
                    if (item.gameId != gameS.spinID)
                    {
                        if (item.winChips > 0 && !item.claimed && !item.cancelled)
                        {
                            SFSObject request = new SFSObject();
                            request.PutUtfString("cmd", "claim_ticket");
                            request.PutLong("ticket_id", item.ticketId);
                            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", request);
                        }
                        else
                        {
                            // An empty luckyNo means the game has no result yet. A ticket that has
                            // a result but no unclaimed win gets the invalid-claim message.
                            if (item.luckyNo == string.Empty)
                            {
                                gameS.UpdateStatusMsg(Constants_STW.NO_RESULT);
                            }
                            else
                            {
                                gameS.UpdateStatusMsg(Constants_STW.INVALID_CLAIM);
                            }
                        }
                    }
                    else
                    {
                        gameS.UpdateStatusMsg(Constants_STW.LAST_SPIN_CANT_CLAIM);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels the selected ticket, but only if its game is the current spin. A ticket from an
    /// earlier game shows the cancel-failed message instead. The loop records the id of a matching
    /// ticket. If none qualified it stays 0 and the method returns without sending anything.
    /// </summary>
    public void DeleteTicket()
    {
        if (selectedTicket != string.Empty && selectedTicket != null)
        {
            SFSObject obj = new SFSObject();
            long ticketId = 0;
            foreach (var item in Aptitude.GameController.Instance.gameHistory)
            {
                if (item.ticketId == int.Parse(selectedTicket))
                {
                    if (item.gameId == gameS.spinID)
                    {
                        ticketId = item.ticketId;
                    }
                    else
                    {
                        gameS.UpdateStatusMsg(Constants_STW.TICKET_CANCEL_FAILED);
                    }
                }
            }
            if (ticketId == 0)
                return;
            obj.PutLong("ticket_id", ticketId);
            obj.PutUtfString("cmd", "delete");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", obj);
        }
    }

    /// <summary>
    /// Shows the history tab and loads one day of history from the first page. The claim, cancel
    /// and details buttons start disabled until GHClicked picks a row. With useDate false, both
    /// ends of the range are today's millisecond value. With true, the calendar dates are read
    /// first and only then reset, so the reset does not change the range already taken.
    /// </summary>
    internal void OnHistoryClicked(bool useDate = false)
    {
        gameS.PlayMusic(Music.CHIPS);
        EnablePanel(PanelState.HISTORY, true);
        claimButton.interactable = false;
        cancelButton.interactable = false;
        detailsButton.interactable = false;

        historyloadingpanel.SetActive(true);

        DateTime unixRoot = new DateTime(1970, 1, 1);
        DateTime currDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan sinceEpoch = currDate - unixRoot;

        string fromDate = sinceEpoch.TotalMilliseconds.ToString("####");
        string toDate = sinceEpoch.TotalMilliseconds.ToString("####");

        if (useDate == true)
        {
            fromDate = gameHistory0.date;
            toDate = gameHistory1.date;
        }

        gameHistory0.Reset();
        gameHistory1.Reset();

        historyViewBtn.interactable = false;
        // Paging restarts at page 1 with offset 0. Unlike ChangeReportPage, this URL carries no
        // offset or page parameter.
        currentOffset = 0;
        currentpageNumber = 1;

        Debug.Log(fromDate + " " + toDate);
        historyloadingpanel.SetActive(true);
        string timeStamp = sinceEpoch.TotalMilliseconds.ToString("####");

        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp;
        Debug.Log(url);
        WWW www = new WWW(url);
        // The object must be active before StartCoroutine, because Unity can't start a coroutine
        // on an inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine(LoadData(www));
    }

    /// <summary>
    /// Fills the bet details panel with every single, double and triple bet of the selected ticket.
    /// If several entries share the id, the last one wins. If none match, the panel closes again.
    /// The content height is 60 per bet. Rows are placed 60 apart at y = -(count*h + count*10 +
    /// 20), where h is the prefab height. Example with h = 50: rows at -20, -80, -140. Group bets
    /// are not listed.
    /// </summary>
    public void OnDetailsClicked()
    {
        betDetailsPanel.SetActive(true);
        // Old rows are destroyed before the lookup. An unknown ticket therefore still leaves an
        // empty list behind the closed panel.
        ClearGameHistory(betDetailsConstant);
        GameHistory history = null;
        foreach (var item in GameController.Instance.gameHistory)
        {
            if (item.ticketId == int.Parse(selectedTicket))
            {
                history = item;
            }
        }
        if (history == null)
        {
            betDetailsPanel.SetActive(false);
            return;
        }

        int count = 0;

        Vector2 size = new Vector2(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
        List<GameObject> detList = new List<GameObject>();

        float scrollableLength = history.BetS.Count * 60 + history.BetD.Count * 60 + history.BetT.Count * 60;

        betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, scrollableLength);

        // Resetting the content position scrolls the list back to the top for each ticket.
        betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);

        foreach (var item in history.BetS)
        {
            GameObject newItem = Instantiate(betDetailsPrefab);
            newItem.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);

            string betType = string.Empty;

            // The label follows seat number length: one character is a single, two a double, three
            // a triple. Any other length gets no label.
            if (item.seatNo.Length == 1)
            {
                betType = "Single : ";
            }
            else if (item.seatNo.Length == 2)
            {
                betType = "Double : ";
            }
            else if (item.seatNo.Length == 3)
            {
                betType = "Triple :";
            }

            newItem.transform.GetChild(0).GetComponent<Text>().text = betType + item.seatNo;
            newItem.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            newItem.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            // Every row is named seatNo plus "D", in all three loops.
            newItem.name = item.seatNo + "D";
            detList.Add(newItem);
            newItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            newItem.transform.localPosition = new Vector3(322, -(count * newItem.GetComponent<RectTransform>().sizeDelta.y + count * 10 + 20), 0);
            count++;
        }

        // Double bets continue the same count, so they are stacked directly under the singles, and
        // triples under both.
        foreach (var item in history.BetD)
        {
            GameObject newItem = Instantiate(betDetailsPrefab);
            newItem.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);

            string betType = string.Empty;

            if (item.seatNo.Length == 1)
            {
                betType = "Single : ";
            }
            else if (item.seatNo.Length == 2)
            {
                betType = "Double : ";
            }
            else if (item.seatNo.Length == 3)
            {
                betType = "Triple :";
            }

            newItem.transform.GetChild(0).GetComponent<Text>().text = betType + item.seatNo;
            newItem.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            newItem.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            newItem.name = item.seatNo + "D";
            detList.Add(newItem);
            newItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            newItem.transform.localPosition = new Vector3(322, -(count * newItem.GetComponent<RectTransform>().sizeDelta.y + count * 10 + 20), 0);
            count++;
        }

        foreach (var item in history.BetT)
        {
            GameObject newItem = Instantiate(betDetailsPrefab);
            newItem.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);

            string betType = string.Empty;

            if (item.seatNo.Length == 1)
            {
                betType = "Single : ";
            }
            else if (item.seatNo.Length == 2)
            {
                betType = "Double : ";
            }
            else if (item.seatNo.Length == 3)
            {
                betType = "Triple :";
            }

            newItem.transform.GetChild(0).GetComponent<Text>().text = betType + item.seatNo;
            newItem.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            newItem.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            newItem.name = item.seatNo + "D";
            detList.Add(newItem);
            newItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            newItem.transform.localPosition = new Vector3(322, -(count * newItem.GetComponent<RectTransform>().sizeDelta.y + count * 10 + 20), 0);
            count++;
        }
    }

    /// <summary>
    /// Stores the clicked row's ticket and sets the claim and cancel buttons from its state. The
    /// details button is enabled only inside the loop, so it stays off when the history list is
    /// empty.
    /// </summary>
    internal void GHClicked(string ticket)
    {
        selectedTicket = ticket;

        if (ticket != string.Empty && ticket != null)
        {
            GameController gameController = GameController.Instance;
            foreach (var item in gameController.gameHistory)
            {
                detailsButton.interactable = true;
                if (item.ticketId == int.Parse(ticket))
                {
                    // The first rule allows cancelling a ticket that has no result yet and blocks
                    // it once a result exists. The win checks below then override that. An
                    // unclaimed, uncancelled win enables only claim, and a claimed win disables
                    // both.
                    if (item.luckyNo == string.Empty)
                    {
                        claimButton.interactable = false;
                        cancelButton.interactable = true;
                    }
                    else
                    {
                        claimButton.interactable = false;
                        cancelButton.interactable = false;
                    }

                    if (item.winChips > 0 && !item.claimed && !item.cancelled)
                    {
                        claimButton.interactable = true;
                        cancelButton.interactable = false;
                    }
                    else if (item.winChips > 0 && item.claimed && !item.cancelled)
                    {
                        claimButton.interactable = false;
                        cancelButton.interactable = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reloads history for the calendar's date range from page 1. The date pickers are hidden by
    /// turning off their first child. Unlike OnHistoryClicked, the calendars are not reset, so the
    /// chosen dates stay shown.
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

        DateTime unixRoot = new DateTime(1970, 1, 1);
        DateTime currDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan sinceEpoch = currDate - unixRoot;
        string timeStamp = sinceEpoch.TotalMilliseconds.ToString("####");
        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + timeStamp;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www));
    }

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
    /// Opens the report tab and requests today's summary. The same day's millisecond value is sent
    /// as both from and to. Unlike the history URL, no game id or page parameters are included.
    /// </summary>
    private void OnReportClicked()
    {
        gameS.PlayMusic(Music.CHIPS);
        EnablePanel(PanelState.REPORT, true);

        reportloadingpanel.SetActive(true);

        DateTime unixRoot = new DateTime(1970, 1, 1);
        DateTime currDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        TimeSpan sinceEpoch = currDate - unixRoot;

        string fromDate = sinceEpoch.TotalMilliseconds.ToString("####");
        string toDate = sinceEpoch.TotalMilliseconds.ToString("####");

        string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;
        WWW www = new WWW(url);
        gameObject.SetActive(true);
        StartCoroutine(LoadReportData(www));
    }

    /// <summary>
    /// Reloads the report for the dates picked on the report calendars. View and print stay
    /// disabled until LoadReportData finishes, whether it succeeds or fails.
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

        string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;
        WWW www = new WWW(url);
        StartCoroutine(LoadReportData(www));
    }

    /// <summary>
    /// Builds a fixed text layout from the last loaded report and hands it to the print job. The
    /// dates come from the calendars' dateM values, not the date values used for the query. The
    /// points are whatever the last successful load stored, even if the calendars were changed
    /// afterwards.
    /// </summary>
    private void OnPrintReport()
    {
        if (reportObject != null)
        {
            string fromDate = reportCalender0.dateM;
            string toDate = reportCalender1.dateM;

            string details = "      RETAILER SALE REPORT" + "\n" + "Retailer Name : " + GameController.Instance.userName + "\n" + "From Date : " + fromDate + "\n" + "To Date : " + toDate + "\n" + "Sale Point : " + reportObject.playChips + "\n" + "Win Point : " + reportObject.wonChips + "\n" + "Claim Point : " + reportObject.claimedChips + "\n" + "Commi Point : " + reportObject.stockezPoint + "\n" + "NTP Point : " + reportObject.ntpPoint + "\n";

            Aptitude.UIManager.Instance.printJob.CreateReportData("              For Amusement Only" + "\n" + "       JEETO" + "\n" + details);
        }
    }

    /// <summary>
    /// Waits for the report request to finish by polling isDone once per frame. On a network error
    /// it re-enables the buttons, hides the loading panel and stops. On success it turns the JSON
    /// summary into a single ReportObject dated today and redraws the report list.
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
        JsonData itemData = JsonMapper.ToObject(data);
        reportHistory.Clear();

        // The row is dated with today's date even when a calendar range was queried.
        string date = DateTime.Now.ToString("dd-MM-yyyy");

        // LitJson's explicit casts need the JSON value to hold exactly that type. These four
        // counts are expected as integers, while stokezPoints and ntp may be either an int or a
        // double, which is checked with IsDouble.
        double pChips = (int)itemData["playedChips"];
        double wChips = (int)itemData["winChips"];
        double claim = (int)itemData["claimedChips"];
        double unclaim = (int)itemData["unClaimedChips"];
        double sPoints = itemData["stokezPoints"].IsDouble ? (double)itemData["stokezPoints"] : (int)itemData["stokezPoints"];
        double ntp = itemData["ntp"].IsDouble ? (double)itemData["ntp"] : (int)itemData["ntp"];

        // The list is cleared above, so it always holds exactly one entry after a successful load.
        reportHistory.Add(new ReportObject(date, pChips, wChips, claim, unclaim, sPoints, ntp));

        PrepareReport();

        reportViewBtn.interactable = true;
        reportPrintBtn.interactable = true;
    }

    private void PrepareReport()
    {
        ClearReportObjects(reportCont);
        PopulateReport(reportHistory);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame. The old rows are still children while new ones
    /// are added, but they are gone before the next frame draws.
    /// </summary>
    private void ClearReportObjects(GameObject reportContainer)
    {
        foreach (Transform item in reportContainer.transform.GetChild(0).GetChild(0))
        {
            UnityEngine.GameObject.Destroy(item.gameObject);
        }
    }

    void PopulateReport(List<ReportObject> reportList)
    {
        Vector2 size = new Vector2(reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, reportPrefab.GetComponent<RectTransform>().sizeDelta.y);

        Debug.Log("count: " + reportList.Count);

        // Content height is (prefab height + 10) per report. With one report of height 80, that
        // gives 90.
        reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, (size.y + 10) * (reportList.Count));

        foreach (var report in reportList)
        {
            GameObject newRep = Instantiate(reportPrefab);
            newRep.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false);

            // Overwritten on each pass, so after the loop it holds the last report in the list,
            // which is the one printing uses.
            reportObject = report;

            newRep.GetComponent<ReportObj_STW>().UpdateReport(report);
        }

        // The loading panel is hidden here rather than in LoadReportData, so it stays up if
        // parsing throws before this point.
        reportloadingpanel.SetActive(false);
    }

    /// <summary>
    /// Finishes every history request: it waits for completion, parses the response into
    /// GameController.Instance.gameHistory, and recomputes paging. It then sets the page buttons
    /// and redraws the rows. On error, only the view button, page blocker and loading panel are
    /// restored; the existing list and rows stay as they were.
    /// </summary>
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
        JsonData itemData = JsonMapper.ToObject(data);
        // The shared list is cleared before parsing. A failure while parsing an entry leaves it
        // partly filled.
        GameController.Instance.gameHistory.Clear();
        totalCurrentEntry = 0;
        JsonData jsonitem = itemData["data"];
        int totalEntrys = (int)itemData["totalCount"];

        totalPages = 0;

        Debug.Log(totalEntrys + " total entrys");

        // Counts pages of 100 by repeated subtraction, which is the ceiling of totalCount / 100.
        // Example: 250 gives 100 + 100 + 50, so 3 pages. Exactly 100 gives 1 page, and 0 gives 0
        // pages.
        while (totalEntrys > 100)
        {
            totalPages += 1;
            totalEntrys -= 100;
        }

        if (totalEntrys > 0)
        {
            totalPages += 1;
        }

        for (int i = 0; i < jsonitem.Count; i++)
        {
            GameController.Instance.gameHistory.Add(parseGameHis(jsonitem[i]));
        }

        // With zero or one entry, both page buttons are disabled. With more, the first-page,
        // last-page and middle cases decide which of the two buttons can be used.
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

        // Runs in every case, so the label always ends up showing currentpageNumber.
        hisPageControl.pageNumberTxt.text = currentpageNumber.ToString();

        hisPageControl.EnableBlocker(false);
        PrepareGameHistory();
    }

    /// <summary>
    /// Turns one ticket's JSON into a GameHistory. Each cast requires the field to exist with that
    /// type. Bets are sorted into singles, doubles and triples by seat-number length, and bets of
    /// any other length are dropped. Each group is sorted by seatNo with string.CompareTo, a
    /// culture-aware text comparison, so "10" comes before "9". Group bets are kept as one list in
    /// the order received.
    /// </summary>
    GameHistory parseGameHis(JsonData data)
    {
        int tID = (int)data["ticketId"];
        int pChips = (int)data["playedChips"];
        int wChips = (int)data["winChips"];
        bool claimed = (bool)data["claimed"];
        int gameId = (int)data["gameId"];
        int bonusSpinVal = (int)data["bonusSpinVal"];
        string luckyNo = (string)data["luckyNo"];
        double stockezPoint = data["stokezPoints"].IsDouble ? (double)data["stokezPoints"] : (int)data["stokezPoints"];
        string spinTime = (string)data["spinTime"];
        string ticketTime = (string)data["ticketTime"];
        bool cancelled = (bool)data["cancelled"];

        List<Bets> betS = new List<Bets>();
        List<Bets> betD = new List<Bets>();
        List<Bets> betT = new List<Bets>();

        for (int i = 0; i < data["bets"].Count; i++)
        {
            string seatNo = (string)data["bets"][i]["seatNo"];
            int chips = (int)data["bets"][i]["chips"];
            double prize = data["bets"][i]["prize"].IsDouble ? (double)data["bets"][i]["prize"] : (int)data["bets"][i]["prize"];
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

        betS.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
        betD.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
        betT.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));

        List<GroupBets> groups = new List<GroupBets>();

        for (int i = 0; i < data["groupBets"].Count; i++)
        {
            string group = (string)data["groupBets"][i]["group"];
            string seatNo = (string)data["groupBets"][i]["seatNo"];
            int chips = (int)data["groupBets"][i]["chips"];
            double prize = data["groupBets"][i]["prize"].IsDouble ? (double)data["groupBets"][i]["prize"] : (int)data["groupBets"][i]["prize"];
            GroupBets groupBet = new GroupBets(group, seatNo, chips, prize);
            groups.Add(groupBet);
        }

        // gameId is passed on as text, and that text is what ClaimTicket and DeleteTicket compare
        // against the current spin id.
        return new GameHistory(pChips, wChips, gameId.ToString(), claimed, tID, betS, betD, betT, luckyNo, bonusSpinVal, spinTime, ticketTime, cancelled, stockezPoint, groups);
    }

    void PrepareGameHistory()
    {
        ClearGameHistory(gameHistoryCont);

        GameController gameController = GameController.Instance;

        PopulateGameHistory(gameController.gameHistory);
    }

    void ClearGameHistory(GameObject gameHistoryContainer)
    {
        foreach (Transform item in gameHistoryContainer.transform.GetChild(0).GetChild(0))
        {
            UnityEngine.GameObject.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Builds one row per ticket, numbered from 1, and adds up played, won and played-minus-won
    /// chips for the footer. Example: played 100 and won 40 on one ticket adds 60 to the third
    /// total. Rows are placed at x 50, y = -(count*h + count*10). The content height is count*(50 +
    /// 10), which matches the rows when the prefab is 50 high.
    /// </summary>
    void PopulateGameHistory(List<GameHistory> gameHistoryList)
    {
        historyViewBtn.interactable = true;

        int count = 0;
        int playedChipsTotal = 0;
        int winChipsTotal = 0;
        int loseChipsTotal = 0;

        Vector2 size = new Vector2(gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);

        Debug.Log("count: " + gameHistoryList.Count);

        gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y * gameHistoryList.Count + gameHistoryList.Count * 10);

        foreach (var history in gameHistoryList)
        {
            GameObject newHistory = Instantiate(historyPrefab);
            newHistory.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false);
            newHistory.GetComponent<HistoryItem_STW>().UpdateHistory(count + 1, history);
            playedChipsTotal += history.playedChips;
            winChipsTotal += history.winChips;
            int currentCell = history.playedChips - history.winChips;
            loseChipsTotal += currentCell;
            // Rows are named by ticket id plus "H".
            newHistory.name = history.ticketId.ToString() + "H";
            newHistory.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            newHistory.transform.localPosition = new Vector3(50, -(count * newHistory.GetComponent<RectTransform>().sizeDelta.y + count * 10), 0);
            count++;
        }

        // The Unity object check skips any total label that isn't assigned, so the panel also
        // works without a footer.
        if (playTotalT)
        {
            playTotalT.text = playedChipsTotal.ToString();
        }

        if (wonTotalT)
        {
            wonTotalT.text = winChipsTotal.ToString();
        }

        if (endPTotalT)
        {
            endPTotalT.text = loseChipsTotal.ToString();
        }

        historyloadingpanel.SetActive(false);
    }

    /// <summary>
    /// Every caller has already waited for isDone, so in practice this returns the response text.
    /// The "not loaded" branch would make JsonMapper throw.
    /// </summary>
    string jsonData(WWW url)
    {
        if(url.isDone)
        {
            return url.text;
        }
        else
        {
            return "not loaded";
        }        
    }



    private enum PanelState
    {
        HISTORY,
        RESULT,
        RULES,
        REPORT
    }

    /// <summary>
    /// Hides every panel, including bet details, and resets all tab sprites. It then shows only the
    /// chosen panel. The chosen tab's sprite is set even when enable is false, which leaves all
    /// panels hidden.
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
    /// Shows or hides the whole info panel. Showing it always triggers a fresh load of today's
    /// history, which also selects the history tab.
    /// </summary>
    internal void EnablePanel(bool enable)
    {
        gameObject.SetActive(enable);

        if (enable == true)
        {
            OnHistoryClicked();
        }
    }
}
