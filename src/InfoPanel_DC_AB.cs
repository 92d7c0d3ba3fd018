/*
 * Runs the in-game information panel with five tabs (payslip, history, result, rules, report);
 * EnablePanel shows one tab, hides the rest and swaps the tab button sprites. The history and
 * report tabs fetch JSON over HTTP with WWW, wait for it in coroutines, parse it with LitJson, and
 * rebuild prefab rows under the first grandchild of each container. Parsed history replaces the
 * shared GameController.Instance.gameHistory list. The select, claim, cancel and details actions
 * later search that list for the ticket id stored in selectedTicket. History is paged 100 entries
 * at a time, and ChangeReportPage and LoadData keep currentOffset, currentpageNumber and
 * totalPages in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Aptitude;
using SimpleJSON;
using LitJson;
using GameUtil;

/// <summary>
/// Panel component; it reaches the owning game through gameS, and every container's rows live under
/// transform.GetChild(0).GetChild(0).
/// </summary>
public class InfoPanel_DC_AB : MonoBehaviour
{

    //Button
    [Space]
    public UnityEngine.UI.Button closeBtn;

    //Button
    [Header("Buttons")]
    public UnityEngine.UI.Button paySlipBtn;
    public UnityEngine.UI.Button historyBtn;
    public UnityEngine.UI.Button resultBtn;
    public UnityEngine.UI.Button rulesBtn;
    public UnityEngine.UI.Button reportBtn;

    //Sprites
    [Header("Sprite")]
    public Sprite enableBtnBg;
    /// <summary>
    /// Tab button sprite for the tabs that are not selected; EnablePanel gives every tab this
    /// sprite before marking the selected one with enableBtnBg.
    /// </summary>
    public Sprite disableBtnBg;

    // Panels
    [Header("Panels")]
    public GameObject paySlipPanel;
    [Space]
    public GameObject historyPanel;
    /// <summary>
    /// Overlay inside the history tab that lists one ticket's bets; EnablePanel always hides it, so
    /// it closes whenever any tab is opened.
    /// </summary>
    public GameObject betDetailsPanel;
    [Space]
    public GameObject resultPanel;
    public GameObject rulesPanel;
    public GameObject reportPanel;

    //Loading Panels
    [Header("Loading panels")]
    public GameObject historyloadingpanel;
    public GameObject reportloadingpanel;

    //Prefabs
    [Header("Prefabs")]
    public GameObject paySlipPrefab;
    public GameObject historyPrefab;
    public GameObject betDetailsPrefab;
    public GameObject resultPrefab;
    public GameObject reportPrefab;

    //Constants
    [Header("Constants")]
    public GameObject andarPaySlipCont;
    public GameObject baharPaySlipCont;
    public GameObject doublePaySlipCont;
    public GameObject gameHistoryCont;
    public GameObject betDetailsConstant;
    public GameObject resultCont;
    public GameObject reportCont;
    /// <summary>
    /// Footer totals for the history list, filled by PopulateGameHistory; each one is null-checked
    /// before use, so any of them may be left unassigned.
    /// </summary>
    public Text playTotalT, wonTotalT, endPTotalT;
    [Header("Calender")]
    public CalendarController gameHistory0;
    public CalendarController gameHistory1;

    [Space]
    public UnityEngine.UI.Button historyViewBtn;

    /// <summary>
    /// Holds the report rows; LoadReportData clears it and adds exactly one entry per successful
    /// load.
    /// </summary>
    public List<ReportObject> reportHistory = new List<ReportObject>();

    [Header("Game History Buttons")]
    public UnityEngine.UI.Button claimButton;
    public UnityEngine.UI.Button cancelButton;
    public UnityEngine.UI.Button detailsButton;


    [Space]
    public string selectedTicket;

    [Space]
    public PageControl hisPageControl;
    [Space]
    public int totalPages = 0;
    /// <summary>
    /// One-based page number; the history openers reset it to 1 and ChangeReportPage moves it by
    /// one.
    /// </summary>
    public int currentpageNumber;
    public int totalCurrentEntry = 0;
    /// <summary>
    /// Row offset sent to the server; it moves in steps of 100, one page's worth, and stays equal
    /// to (currentpageNumber - 1) * 100 while paging keeps within bounds.
    /// </summary>
    public int currentOffset = 0;

    public UnityEngine.UI.Button reportViewBtn;
    public UnityEngine.UI.Button reportPrintBtn;
    public CalendarController reportCalender0, reportCalender1;

    /// <summary>
    /// Last report entry placed by PopulateReport; OnPrintReport prints only after this has been
    /// set.
    /// </summary>
    private ReportObject reportObject;

    /// <summary>
    /// Looks up GameDC_AB in the parents on every access, so the panel must sit under that game
    /// object.
    /// </summary>
    GameDC_AB gameS
    {
        get { return GetComponentInParent<GameDC_AB>(); }
    }

    #region ClickEvent

    /// <summary>
    /// Each button's listeners are cleared before new ones are added, so wiring runs only once per
    /// button even if Awake is reached again. reportViewBtn and reportPrintBtn are only added to,
    /// never cleared.
    /// </summary>
    void Awake()
    {
        historyViewBtn.onClick.RemoveAllListeners();
        historyViewBtn.onClick.AddListener(() => ViewHistoryClicked());

        //remove existing listeners
        paySlipBtn.onClick.RemoveAllListeners();
        historyBtn.onClick.RemoveAllListeners();
        resultBtn.onClick.RemoveAllListeners();
        rulesBtn.onClick.RemoveAllListeners();

        reportBtn.onClick.RemoveAllListeners();

        //Add listener methods
        paySlipBtn.onClick.AddListener(() => OnPaySlipClicked());
        historyBtn.onClick.AddListener(() => OnHistoryClicked());
        resultBtn.onClick.AddListener(() => OnResultClicked());
        rulesBtn.onClick.AddListener(() => OnRuleClicked());

        reportBtn.onClick.AddListener(() => OnReportClicked());

        closeBtn.onClick.RemoveAllListeners();

        closeBtn.onClick.AddListener(() => EnablePanel(false));

        claimButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        detailsButton.onClick.RemoveAllListeners();

        claimButton.onClick.AddListener(() => ClaimTicket());
        cancelButton.onClick.AddListener(() => DeleteTicket());
        detailsButton.onClick.AddListener(() => OnDetailsClicked());

        // Starts with the page blocker off; LoadData turns it off again after every page request.
        hisPageControl.EnableBlocker(false);
        hisPageControl.RemoveListeners();
        hisPageControl.AddListeners(() =>
        {
            ChangeReportPage(true);
        }, true);
        hisPageControl.AddListeners(() =>
        {
            ChangeReportPage(false);
        }, false);

        reportViewBtn.onClick.AddListener(() => OnViewReportPressed());
        reportPrintBtn.onClick.AddListener(() => OnPrintReport());

    }

    /// <summary>
    /// Requests the next or previous history page. It uses the calendar dates as they stand
    /// (without resetting them) and, unlike the other history requests, adds offset and page
    /// parameters.
    /// </summary>
    public void ChangeReportPage(bool increase)
    {
        historyViewBtn.interactable = false;

        DateTime epochStart = new System.DateTime(1970, 1, 1);

        // Midnight today in local time; the whole-millisecond count since 1970-01-01 is sent as
        // the time parameter.
        DateTime referenceDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

        TimeSpan timeFromEpoch = referenceDate - epochStart;


        string fromDate = gameHistory0.date;
        string toDate = gameHistory1.date;

        Debug.Log(fromDate + " " + toDate);
        if (increase)
        {
            // Moves forward only from a page between 1 and totalPages - 1, so the last page cannot
            // advance. Example: page 2 of 3 becomes page 3 at offset 200.
            if (currentpageNumber < totalPages && currentpageNumber > 0)
            {
                currentOffset += 100;
                currentpageNumber++;
            }
        }
        else
        {
            // Moves back from any page between 1 and totalPages, shifting the offset down by 100
            // to match.
            if (currentpageNumber > 0 && currentpageNumber <= totalPages)
            {
                Debug.Log(currentpageNumber + " page no " + totalCurrentEntry);

                currentOffset -= 100;
                currentpageNumber--;

            }
        }

        // The "####" format writes the millisecond total as a bare integer with no separators or
        // decimals; for example, one day after the epoch gives 86400000.
        string time = timeFromEpoch.TotalMilliseconds.ToString("####");

        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate  + "&toDate=" + toDate + "&time=" + time + "&offset=" + currentOffset + "&page=" + currentpageNumber;
        Debug.Log(url);

        WWW www = new WWW(url);
        StartCoroutine(LoadData(www));
        // Blocks the page buttons until LoadData finishes, so further page clicks cannot change
        // the offset while a request is pending.
        hisPageControl.EnableBlocker(true);

    }

    /// <summary>
    /// Sends a claim for the selected ticket only if it belongs to a finished spin (gameId differs
    /// from the running spinID) and has unclaimed, uncancelled winnings. Otherwise it shows a
    /// status message explaining why the claim cannot be made.
    /// </summary>
    public void ClaimTicket()
    {
        if (!string.IsNullOrEmpty(selectedTicket))
        {
            GameController controller = GameController.Instance;
            foreach (var item in controller.gameHistory)
            {
                // The id is parsed again for every entry, and every matching entry is handled, so
                // duplicate ticket ids would each send a request or message.
                if (item.ticketId == int.Parse(selectedTicket))
                {
                    if(item.gameId != gameS.spinID)
                    {
                        if (item.winChips > 0 && !item.claimed && !item.cancelled)
                        {
                            SFSObject obj = new SFSObject();
                            obj.PutUtfString("cmd", "claim_ticket");
                            obj.PutLong("ticket_id", item.ticketId);
                            SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", obj);
                        }
                        else if (item.luckyNo == string.Empty)
                        {
                            gameS.UpdateStatusMsg(Constants_DC_AB.NO_RESULT);
                        }
                        else
                        {
                            gameS.UpdateStatusMsg(Constants_DC_AB.INVALID_CLAIM);
                        }
                    }
                    else
                    {
                        gameS.UpdateStatusMsg(Constants_DC_AB.LAST_SPIN_CANT_CLAIM);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cancels the selected ticket only when it belongs to the spin now running (gameId equals
    /// spinID). Tickets from other spins produce a failure message and no request.
    /// </summary>
    public void DeleteTicket()
    {
        if (!string.IsNullOrEmpty(selectedTicket))
        {
            SFSObject parameters = new SFSObject();
            long ticketID = 0;
            foreach (var item in GameController.Instance.gameHistory)
            {
                if (item.ticketId == int.Parse(selectedTicket))
                {
                    if(item.gameId == gameS.spinID)
                    {
                        ticketID = item.ticketId;
                    }
                    else
                    {
                        gameS.UpdateStatusMsg(Constants_DC_AB.TICKET_CANCEL_FAILED);
                    }
                }
            }
            // ticketID stays 0 when no matching ticket is in the current spin, which stops the
            // request from being sent.
            if (ticketID == 0)
                return;
            parameters.PutLong("ticket_id", ticketID);
            parameters.PutUtfString("cmd", "delete");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", parameters);

        }
    }

    /// <summary>
    /// Builds the payslip from the game's local bet dictionary; unlike history and report, this tab
    /// makes no request.
    /// </summary>
    void OnPaySlipClicked()
    {
        gameS.PlayMusic(Music.INFO_BTN);
        EnablePanel(PanelState.PAYSLIP, true);
        PreparePayslip();
    }

    /// <summary>
    /// Opens the history tab with today's date range, or with the calendar range when useDate is
    /// true. It also resets paging to page 1 and starts the fetch.
    /// </summary>
    public void OnHistoryClicked(bool useDate = false)
    {
        gameS.PlayMusic(Music.INFO_BTN);
        EnablePanel(PanelState.HISTORY, true);
        // Ticket action buttons stay disabled until GHClicked selects a ticket from the new list.
        claimButton.interactable = false;
        cancelButton.interactable = false;
        detailsButton.interactable = false;

        historyloadingpanel.SetActive(true);

        DateTime epochStart = new System.DateTime(1970, 1, 1);
        DateTime referenceDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

        TimeSpan timeFromEpoch = referenceDate - epochStart;

        // By default both ends of the range are midnight today in milliseconds, so the first view
        // shows only today.
        string fromDate = timeFromEpoch.TotalMilliseconds.ToString("####");
        string toDate = timeFromEpoch.TotalMilliseconds.ToString("####");
        if (useDate)
        {
            // The calendar dates are read before Reset below, so the chosen range is captured
            // before the pickers are cleared.
            fromDate = gameHistory0.date;
            toDate = gameHistory1.date;
        }
        gameHistory0.Reset();
        gameHistory1.Reset();
        historyViewBtn.interactable = false;
        currentOffset = 0;
        currentpageNumber = 1;
        Debug.Log(fromDate + " " + toDate);

        historyloadingpanel.SetActive(true);
        string time = timeFromEpoch.TotalMilliseconds.ToString("####");
        // This first-page request has no offset or page parameters, whereas ChangeReportPage adds
        // them.
        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + time;
        Debug.Log(url);

        WWW www = new WWW(url);
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject, and this method runs when the panel is opened from a hidden
        // state.
        gameObject.SetActive(true);
        StartCoroutine(LoadData(www));

    }
    /// <summary>
    /// Fills the bet details overlay for the selected ticket, listing single, double and triple
    /// seat bets in that order.
    /// </summary>
    public void OnDetailsClicked()
    {
        betDetailsPanel.SetActive(true);
        // Old rows are destroyed before the lookup, so the list is empty even when no ticket
        // matches and the overlay closes.
        ClearGameHistory(betDetailsConstant);
        GameHistory selectGH = null;
        foreach (var item in GameController.Instance.gameHistory)
        {
            if (item.ticketId == int.Parse(selectedTicket))
            {
                // Without a break, the last entry with a matching id wins.
                selectGH = item;
            }
        }
        if (selectGH == null)
        {
            betDetailsPanel.SetActive(false);
            return;
        }

        int offset = 0;
        Vector2 cellSize = new Vector2(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 1);
        List<GameObject> betsObjects = new List<GameObject>();

        Debug.Log(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta);
        // The content height allows 60 units per bet across all three lists; for example, 2
        // singles and 3 doubles give a height of 300.
        float constantHeight = selectGH.BetS.Count * 60 + selectGH.BetD.Count * 60 + selectGH.BetT.Count * 60;
        betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.x, constantHeight);
        betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        foreach (var item in selectGH.BetS)
        {
            GameObject temp = Instantiate(betDetailsPrefab);
            temp.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
            string section = string.Empty;
            // The first seat character picks the label: "A" gives ANDAR, "B" gives BAHAR, and
            // anything else, such as a digit, gives Double.
            if (item.seatNo.Substring(0, 1) == "A")
            {
                section = "ANDAR : ";
            }
            else if (item.seatNo.Substring(0, 1) == "B")
            {
                section = "BAHAR : ";
            }
            else
            {
                section = "Double : ";
            }
            temp.transform.GetChild(0).GetComponent<Text>().text = section + item.seatNo;
            temp.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            temp.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            temp.name = item.seatNo + "D";
            betsObjects.Add(temp);

            temp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            // Rows stack downward from a 20-unit top margin, with a 10-unit gap between rows. For
            // example, with a row height of 50, the third row (offset 2) sits at y = -(100 + 20 +
            // 20) = -140.
            temp.transform.localPosition = new Vector3(322, -(offset * temp.GetComponent<RectTransform>().sizeDelta.y + offset * 10 + 20), 0);
            offset++;
        }
        // Offset keeps counting across the three loops, so double bets continue below the singles
        // instead of starting again at the top.
        foreach (var item in selectGH.BetD)
        {
            GameObject temp = Instantiate(betDetailsPrefab);
            temp.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
            string section = string.Empty;
            if (item.seatNo.Substring(0, 1) == "A")
            {
                section = "ANDAR : ";
            }
            else if (item.seatNo.Substring(0, 1) == "B")
            {
                section = "BAHAR : ";
            }
            else
            {
                section = "Double : ";
            }
            temp.transform.GetChild(0).GetComponent<Text>().text = section + item.seatNo;
            temp.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            temp.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            temp.name = item.seatNo + "D";
            betsObjects.Add(temp);

            temp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            temp.transform.localPosition = new Vector3(322, -(offset * temp.GetComponent<RectTransform>().sizeDelta.y + offset * 10 + 20), 0);

            offset++;
        }
        foreach (var item in selectGH.BetT)
        {
            GameObject temp = Instantiate(betDetailsPrefab);
            temp.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
            string section = string.Empty;
            if (item.seatNo.Substring(0, 1) == "A")
            {
                section = "ANDAR : ";
            }
            else if (item.seatNo.Substring(0, 1) == "B")
            {
                section = "BAHAR : ";
            }
            else
            {
                section = "Double : ";
            }
            temp.transform.GetChild(0).GetComponent<Text>().text = section + item.seatNo;
            temp.transform.GetChild(1).GetComponent<Text>().text = item.chips.ToString();
            temp.transform.GetChild(2).GetComponent<Text>().text = item.prize.ToString();
            temp.name = item.seatNo + "D";
            betsObjects.Add(temp);

            temp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            temp.transform.localPosition = new Vector3(322, -(offset * temp.GetComponent<RectTransform>().sizeDelta.y + offset * 10 + 20), 0);

            offset++;
        }
    }

    /// <summary>
    /// Called with a row's ticket id. It records the selection and sets the claim and cancel
    /// buttons from that ticket's state in the shared history list.
    /// </summary>
    internal void GHClicked(string cellId)
    {
        selectedTicket = cellId;

        if(!string.IsNullOrEmpty(cellId))
        {
            GameController control = GameController.Instance;
            foreach (var item in control.gameHistory)
            {
                // Details is enabled whenever the list has any entry, whether or not the id
                // matches one.
                detailsButton.interactable = true;
                if (item.ticketId == int.Parse(cellId))
                {
                    // A ticket with no result yet can be cancelled but not claimed; once a result
                    // exists, neither starts out enabled.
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
                    // These checks run after the luckyNo ones and override them: unclaimed,
                    // uncancelled winnings enable only claim, and already-claimed winnings disable
                    // both.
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
    /// Refetches history for the calendar range and returns to page 1 with offset 0, leaving paging
    /// parameters off the request.
    /// </summary>
    public void ViewHistoryClicked()
    {
        gameS.PlayMusic(Music.INFO_BTN);
        historyViewBtn.interactable = false;
        currentOffset = 0;
        currentpageNumber = 1;

        historyloadingpanel.SetActive(true);
        // Hides the first child of each calendar so neither picker stays expanded while the list
        // reloads.
        gameHistory0.transform.GetChild(0).gameObject.SetActive(false);
        gameHistory1.transform.GetChild(0).gameObject.SetActive(false);

        string fromDate = gameHistory0.date;
        string toDate = gameHistory1.date;

        #region time stuff
        DateTime epochStart = new System.DateTime(1970, 1, 1);
        DateTime referenceDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

        TimeSpan timeFromEpoch = referenceDate - epochStart;
        #endregion
        string time = timeFromEpoch.TotalMilliseconds.ToString("####");

        string url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + time;
        WWW www = new WWW(url);
        StartCoroutine(LoadData(www));
    }

    void OnResultClicked()
    {
        gameS.PlayMusic(Music.INFO_BTN);
        EnablePanel(PanelState.RESULT, true);
    }

    void OnRuleClicked()
    {
        gameS.PlayMusic(Music.INFO_BTN);
        EnablePanel(PanelState.RULES, true);
    }

    /// <summary>
    /// Opens the report tab with both dates set to midnight today in milliseconds, so it shows
    /// today's totals.
    /// </summary>
    void OnReportClicked()
    {
        gameS.PlayMusic(Music.INFO_BTN);
        EnablePanel(PanelState.REPORT, true);
        reportloadingpanel.SetActive(true);

        DateTime epochStart = new System.DateTime(1970, 1, 1);
        DateTime referenceDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

        TimeSpan timeFromEpoch = referenceDate - epochStart;

        string fromDate = timeFromEpoch.TotalMilliseconds.ToString("####");
        string toDate = timeFromEpoch.TotalMilliseconds.ToString("####");

        string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;

        WWW www = new WWW(url);
        // Activation comes first for the same reason as in OnHistoryClicked: a coroutine cannot
        // start on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(LoadReportData(www));

    }

    /// <summary>
    /// Refetches the report for the report calendars' range; view and print stay disabled until
    /// LoadReportData finishes, whether it succeeds or fails.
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
    /// Prints the last loaded report with the calendars' dateM strings as the range. Nothing
    /// happens until at least one report has been loaded.
    /// </summary>
    void OnPrintReport()
    {
        if(reportObject != null)
        {
            string fromDate = reportCalender0.dateM;
            string toDate = reportCalender1.dateM;
            string report = "      RETAILER SALE REPORT\n" + 
                "Retailer Name : " + GameController.Instance.userName +
                "\nFrom Date : " + fromDate +
                "\nTo Date : " + toDate +
                "\nSale Point : " + reportObject.playChips +
                "\nWin Point : " + reportObject.wonChips +
                "\nClaim Point : " + reportObject.claimedChips +
                "\nCommi Point : " + reportObject.stockezPoint +
                "\nNTP Point : " + reportObject.ntpPoint + "\n";
            UIManager.Instance.printJob.CreateReportData("              For Amusement Only\n       JEETO\n" + report);
        }


    }
    #endregion


    #region JSON DATA

    /// <summary>
    /// Polls each frame until the request completes; on error it re-enables the buttons and hides
    /// the loading panel without touching the old report.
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

        JsonData jsonObj = JsonMapper.ToObject(data);

        // The list is rebuilt from scratch, so it holds a single totals entry dated today in
        // dd-MM-yyyy form.
        reportHistory.Clear();
        string _date = DateTime.Now.ToString("dd-MM-yyyy");
        // These four totals are cast to int before being widened to double, so the JSON must hold
        // whole numbers for them.
        double _playChips = (int)jsonObj["playedChips"];
        double _wonChips = (int)jsonObj["winChips"];
        double _claimChips = (int)jsonObj["claimedChips"];
        double _unclaimChips = (int)jsonObj["unClaimedChips"];
        // Points fields may arrive as either double or int, and IsDouble picks the matching cast.
        double _stockeyP = jsonObj["stokezPoints"].IsDouble ? (double)jsonObj["stokezPoints"] : (int)jsonObj["stokezPoints"];
        double _ntp = jsonObj["ntp"].IsDouble ? (double)jsonObj["ntp"] : (int)jsonObj["ntp"];
        reportHistory.Add(new ReportObject(_date, _playChips, _wonChips, _claimChips, _unclaimChips, _stockeyP, _ntp));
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
    /// Destroys every row under the report container's content node; Destroy takes effect at the
    /// end of the frame, so the old rows are gone before the next render.
    /// </summary>
    void ClearReportObjects(GameObject reportContainer)
    {
        foreach (Transform child in reportContainer.transform.GetChild(0).GetChild(0))
        {
            Destroy(child.gameObject);
        }

    }

    /// <summary>
    /// Sizes the content to (prefab height + 10) per row, then adds one row per report entry. For
    /// example, a 40-unit prefab and one entry give a height of 50.
    /// </summary>
    void PopulateReport(List<ReportObject> reportList)
    {
        //Constant rect values
        Vector2 cellSize = new Vector2(reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x,
                                       reportPrefab.GetComponent<RectTransform>().sizeDelta.y);
        Debug.Log("count: " + reportList.Count);
        reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta =
            new Vector2(cellSize.x, (cellSize.y + 10)  * reportList.Count);

        foreach (var item in reportList)
        {
            GameObject temp = Instantiate(reportPrefab);
            temp.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false);
            // The report last placed becomes the one OnPrintReport prints.
            reportObject = item;
            temp.GetComponent<ReportItem_DC_AB>().UpdateReport(item);
        }
        // Hides the report loading panel, which OnReportClicked shows.
        reportloadingpanel.SetActive(false);
    }

    /// <summary>
    /// Turns the game's current seat bets into payslip entries grouped by section, each with its
    /// stake and possible prize.
    /// </summary>
    void PreparePayslip()
    {
        ClearPayslip(andarPaySlipCont);
        ClearPayslip(baharPaySlipCont);
        ClearPayslip(doublePaySlipCont);

        LinkedList<PayslipSlot> andarSlots = new LinkedList<PayslipSlot>();
        LinkedList<PayslipSlot> baharSlots = new LinkedList<PayslipSlot>();
        LinkedList<PayslipSlot> doubleSlots = new LinkedList<PayslipSlot>();

        Dictionary<string, int> tempDic = gameS.seatBetDict;

        Debug.Log(tempDic.Count);

        foreach (var key in tempDic.Keys)
        {
            int _chip = tempDic[key];
            // The multiplier index is the key length when the key starts with a digit, otherwise
            // 1. For example, "A3" uses index 1 and "27" uses index 2; a 10-chip bet at a
            // multiplier of 90 would show 900.
            int _factor = GameController.Instance.betPriceMap[char.IsDigit(key[0]) ? key.Length : 1];
            PayslipSlot tempPS = new PayslipSlot(key, _chip, (_chip * _factor));
            if (key.Substring(0, 1) == "A")
            {
                andarSlots.AddLast(tempPS);
            }
            else if (key.Substring(0, 1) == "B")
            {
                baharSlots.AddLast(tempPS);
            }
            else
            {
                doubleSlots.AddLast(tempPS);
            }
        }

        // Andar and Bahar keys sort by their second character as a number, so only one digit after
        // the letter is used ("A3" sorts as 3). Double keys sort by their whole value ("27" as
        // 27), and every key must be numeric in those positions for Convert.ToInt32 to succeed.
        List<PayslipSlot> sortedAndarList = andarSlots.OrderBy(t => Convert.ToInt32(t.seat.Substring(1, 1))).ToList();
        List<PayslipSlot> sortedBaharList = baharSlots.OrderBy(t => Convert.ToInt32(t.seat.Substring(1, 1))).ToList();
        List<PayslipSlot> sortedDoubleList = doubleSlots.OrderBy(t => Convert.ToInt32(t.seat)).ToList();

        PopulatePaySlip(sortedAndarList, 1);
        PopulatePaySlip(sortedBaharList, 2);
        PopulatePaySlip(sortedDoubleList, 3);
    }

    /// <summary>
    /// Null containers are skipped, so a section without a container is simply not cleared.
    /// </summary>
    void ClearPayslip(GameObject payslipContainer)
    {
        if (payslipContainer)
        {
            foreach (Transform child in payslipContainer.transform.GetChild(0).GetChild(0))
            {
                Destroy(child.gameObject);
            }
        }

    }

    /// <summary>
    /// Lays out one horizontal payslip row per slot in the container chosen by section; callers
    /// pass 1 for Andar, 2 for Bahar and 3 for Double.
    /// </summary>
    public void PopulatePaySlip(List<PayslipSlot> payslipSlots, int section)
    {
        int offset = 0;
        // A fixed 89 by 69 cell sets the content size: five Andar slots make it 445 wide.
        Vector2 cellSize = new Vector2(89, 69);
        switch (section)
        {
            case 1:
                andarPaySlipCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta =
          new Vector2(cellSize.x * payslipSlots.Count, cellSize.y);
                break;
            case 2:
                baharPaySlipCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta =
          new Vector2(cellSize.x * payslipSlots.Count, cellSize.y);
                break;
            case 3:
                doublePaySlipCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta =
          new Vector2(cellSize.x * payslipSlots.Count, cellSize.y);
                break;
            default:

                break;
        }

        foreach (var item in payslipSlots)
        {
            GameObject temp = null;
            switch (section)
            {
                case 1:
                    Debug.Log("insta");
                    temp = Instantiate(paySlipPrefab);
                    temp.transform.SetParent(andarPaySlipCont.transform.GetChild(0).GetChild(0), false);
                    break;
                case 2:
                    temp = Instantiate(paySlipPrefab);
                    temp.transform.SetParent(baharPaySlipCont.transform.GetChild(0).GetChild(0), false);
                    break;
                case 3:
                    Debug.Log("insta");
                    temp = Instantiate(paySlipPrefab);
                    temp.transform.SetParent(doublePaySlipCont.transform.GetChild(0).GetChild(0), false);
                    break;
                default:

                    break;
            }

            // Only sections 1 to 3 create an instance; any other value leaves temp null.
            temp.GetComponent<PaySlipItem_DC_AB>().UpdatePaySlip(item.seat, item.chip, item.winPrize);

            temp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            // Items run left to right from a 20-unit margin with 10-unit gaps. For example, with
            // an item width of 89, the third item (offset 2) sits at x = 20 + 178 + 20 = 218.
            temp.transform.localPosition = new Vector3(20 + (offset * temp.GetComponent<RectTransform>().sizeDelta.x + offset * 10), -50, 0);
            offset++;
        }
    }

    /// <summary>
    /// Shared by every history request. After the request completes it replaces the shared history
    /// list, works out the page count, sets the page buttons and rebuilds the rows.
    /// </summary>
    IEnumerator LoadData(WWW url)
    {
        while (!url.isDone)
        {
            yield return null;
        }

        // On a failed request the old list and totals stay, and the buttons and blocker are
        // released so the user can retry.
        if (!string.IsNullOrEmpty(url.error))
        {
            historyViewBtn.interactable = true;
            hisPageControl.EnableBlocker(false);
            historyloadingpanel.SetActive(false);
            yield break;
        }

        string data = this.jsonData(url);

        JsonData jsonObj = JsonMapper.ToObject(data);

        // The shared list is cleared only after a successful download, because claim, cancel and
        // details search this list by ticket id.
        GameController.Instance.gameHistory.Clear();

        totalCurrentEntry = 0;

        JsonData jsonData = jsonObj["data"];
        int totalEntrys = (int)jsonObj["totalCount"];
        totalPages = 0;
        Debug.Log(totalEntrys + " total entrys");
        // Rounds totalCount up to whole pages of 100. For example, 250 gives 3 pages (two loop
        // passes leave 50, which adds one more), exactly 100 gives 1 page, and 0 gives 0 pages.
        while (totalEntrys > 100)
        {
            totalPages++;
            totalEntrys -= 100;
        }
        if (totalEntrys > 0)
        {
            totalPages++;
        }
        for (int i = 0; i < jsonData.Count; i++)
        {
            GameController.Instance.gameHistory.Add(parseGameHis(jsonData[i]));
        }

        // With one or no entries, both page buttons are disabled. Otherwise, page 1 of several
        // enables only next, the last page of several enables only previous, and a single page or
        // a middle page is handled by the other branches.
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
        // The page label always ends up showing currentpageNumber.
        hisPageControl.pageNumberTxt.text = currentpageNumber.ToString();
        hisPageControl.EnableBlocker(false);
        PrepareGameHistory();

    }

    /// <summary>
    /// Builds one GameHistory entry from a JSON ticket object. Integer fields are read with int
    /// casts, while stokezPoints and prize may be either int or double.
    /// </summary>
    GameHistory parseGameHis(JsonData data)
    {
        int ticketId = (int)data["ticketId"];
        int playedChips = (int)data["playedChips"];
        int winChips = (int)data["winChips"];
        bool claim = (bool)data["claimed"];
        int gameId = (int)data["gameId"];
        int bonusSpin = (int)data["bonusSpinVal"];
        string luckyNo = (string)data["luckyNo"];
        double stockezP = (data["stokezPoints"].IsDouble) ? (double)data["stokezPoints"] : (int)data["stokezPoints"];
        string spinTime = (string)data["spinTime"];
        string ticketTime = (string)data["ticketTime"];
        bool cancelled = (bool)data["cancelled"];

        List<Bets> betS = new List<Bets>();
        List<Bets> betD = new List<Bets>();
        List<Bets> betT = new List<Bets>();
        string gameID = gameId.ToString();
        for (int i = 0; i < data["bets"].Count; i++)
        {
            string _seatName = (string)data["bets"][i]["seatNo"];
            int _chip = (int)data["bets"][i]["chips"];
            double _winPrize = data["bets"][i]["prize"].IsDouble ? (double)data["bets"][i]["prize"] : (int)data["bets"][i]["prize"];
            Bets _betO = new Bets(_seatName, _chip, _winPrize);

            // Bets are grouped by seat name length (1, 2 or 3 characters) into single, double and
            // triple lists; names of any other length are dropped.
            if (_seatName.Length == 1)
            {
                betS.Add(_betO);
            }
            else if (_seatName.Length == 2)
            {
                betD.Add(_betO);
            }
            else if (_seatName.Length == 3)
            {
                betT.Add(_betO);
            }
        }

        // Each group is sorted by seat name with string comparison, so "10" sorts before "9".
        betS.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });
        betD.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });
        betT.Sort((Bets x, Bets y) => { return x.seatNo.CompareTo(y.seatNo); });

        List<GroupBets> grpBets = new List<GroupBets>();


        // Group bets are copied in server order with no sorting.
        for (int i = 0; i < data["groupBets"].Count; i++)
        {
            string _grp = (string)data["groupBets"][i]["group"];
            string _betSeatNo = (string)data["groupBets"][i]["seatNo"];
            int _betChips = (int)data["groupBets"][i]["chips"];
            double _betPrize = data["groupBets"][i]["prize"].IsDouble ? (double)data["groupBets"][i]["prize"] : (int)data["groupBets"][i]["prize"];
            GroupBets gb = new GroupBets(_grp, _betSeatNo, _betChips, _betPrize);
            grpBets.Add(gb);
        }
        return new GameHistory(playedChips, winChips,gameID,
                                    claim, ticketId, betS, betD, betT, luckyNo, bonusSpin,
                                                  spinTime, ticketTime, cancelled, stockezP, grpBets);
    }


    /// <summary>
    /// Rebuilds the history rows from the shared list that LoadData has just filled.
    /// </summary>
    void PrepareGameHistory()
    {
        ClearGameHistory(gameHistoryCont);

        GameController control = GameController.Instance;
        PopulateGameHistory(control.gameHistory);
    }

    /// <summary>
    /// Also clears the bet details overlay, since both containers keep their rows at the same
    /// GetChild(0).GetChild(0) depth.
    /// </summary>
    void ClearGameHistory(GameObject gameHistoryContainer)
    {
        foreach (Transform child in gameHistoryContainer.transform.GetChild(0).GetChild(0))
        {
            Destroy(child.gameObject);
        }

    }

    /// <summary>
    /// Places one row per ticket and adds up the three footer totals in the same pass.
    /// </summary>
    void PopulateGameHistory(List<GameHistory> gameHistoryList)
    {
        historyViewBtn.interactable = true;
        int offset = 0;
        // thirdSeatChip sums played chips from finished-spin tickets that are not cancelled.
        // fourthSeatChip sums winnings from tickets that are not cancelled. netPoint is played
        // minus won over all tickets that are not cancelled, including those from the current
        // spin.
        int thirdSeatChip = 0, fourthSeatChip = 0, netPoint = 0;


        //Constant rect values
        Vector2 cellSize = new Vector2(gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50);
        Debug.Log("count: " + gameHistoryList.Count);
        // Each row takes 50 units plus a 10-unit gap, so three tickets make the content 180 tall.
        gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.x, cellSize.y * gameHistoryList.Count + 
                                                                                                                       (gameHistoryList.Count * 10));

        foreach (var item in gameHistoryList)
        {
            GameObject temp = Instantiate(historyPrefab);
            temp.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false);
            // Rows are numbered from 1 in list order.
            temp.GetComponent<HistoryItem_DC_AB>().UpdateHistory((offset + 1), item);
            if (item.gameId != gameS.spinID && !item.cancelled)
            {
                thirdSeatChip += item.playedChips;
            }

            if (item.winChips > 0 && !item.cancelled)
            {
                fourthSeatChip += item.winChips;
            }

            if (!item.cancelled)
            {
                int tempTotal = item.playedChips - item.winChips;
                netPoint += tempTotal;
            }

            // The row's name is the ticket id with an "H" suffix.
            temp.name = item.ticketId + "H";
            temp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            temp.transform.localPosition = new Vector3(50, -(offset * temp.GetComponent<RectTransform>().sizeDelta.y + offset * 10), 0);
            offset++;
        }
        if (playTotalT)
        {
            playTotalT.text = thirdSeatChip.ToString();
        }
        if (wonTotalT)
        {
            wonTotalT.text = fourthSeatChip.ToString();
        }
        if (endPTotalT)
        {
            endPTotalT.text = netPoint.ToString();
        }
        historyloadingpanel.SetActive(false);

    }


    /// <summary>
    /// Returns the downloaded text once the request is done; the callers reach this only after
    /// their isDone loops, so the "not loaded" fallback is never parsed there.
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
    #endregion

    /// <summary>
    /// Selects which tab EnablePanel shows.
    /// </summary>
    private enum PanelState
    {
        PAYSLIP, HISTORY, RESULT, RULES, REPORT
    }

    /// <summary>
    /// Enable panel corresponding to the panelState, all the other panels will be disabled.
    /// </summary>
    void EnablePanel(PanelState panelState, bool enable)
    {
        paySlipPanel.SetActive(false);
        historyPanel.SetActive(false);
        resultPanel.SetActive(false);
        rulesPanel.SetActive(false);
        reportPanel.SetActive(false);
        betDetailsPanel.SetActive(false);

        paySlipBtn.image.sprite = disableBtnBg;
        historyBtn.image.sprite = disableBtnBg;
        resultBtn.image.sprite = disableBtnBg;
        rulesBtn.image.sprite = disableBtnBg;
        reportBtn.image.sprite = disableBtnBg;


        switch (panelState)
        {
            case PanelState.PAYSLIP:
                paySlipPanel.SetActive(enable);
                paySlipBtn.image.sprite = enableBtnBg;
                break;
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
    /// Shows or hides the whole panel; showing it always opens the history tab, which resets paging
    /// and starts a fetch for today.
    /// </summary>
    internal void EnablePanel(bool enable)
    {
        gameObject.SetActive(enable);
        if (enable)
        {
            OnHistoryClicked();
        }
    }
}

namespace SimpleJSON { }
