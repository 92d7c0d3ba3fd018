/*
 * Runs a tabbed information panel for the game with payslip, ticket history, result, rules and
 * sales report tabs. Every tab button goes through EnablePanel, which hides all sub-panels before
 * showing one. The history and report tabs then fetch JSON over HTTP with WWW, wait for it in a
 * coroutine, parse it with LitJson and rebuild their lists by destroying old rows and
 * instantiating prefab rows. Parsed tickets go into the shared GameController.Instance.gameHistory
 * list, and the row-selection, claim, cancel and details handlers later search that list by
 * selectedTicket. History paging keeps totalPages, currentpageNumber and currentOffset in fields
 * between requests, moving in steps of 100 entries.
 */
using GameUtil;
using Sfs2X.Entities.Data;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Aptitude;

public class InfoPanel_TC : MonoBehaviour {

  /// <summary>
  /// Each value matches one tab button and one panel in the switch inside EnablePanel(PanelState,
  /// bool).
  /// </summary>
  enum PanelState {  PAYSLIP, HISTORY, RESULT, RULES, REPORT }

  /// <summary>
  /// Searches the parent hierarchy on every access with no caching, so each use of gameS repeats
  /// the lookup. GetComponentInParent returns null when no GameTC is found above this object.
  /// </summary>
  GameTC gameS {
    get {
      return this.GetComponentInParent<GameTC>();
    }
  }

  [Space]
  public Button closeBtn;

  [Header("Buttons")]
  public Button paySlipBtn;
  public Button historyBtn;
  public Button resultBtn;
  public Button rulesBtn;
  public Button reportBtn;

  [Header("Sprite")]
  public Sprite enableBtnBg;
  public Sprite disableBtnBg;

  [Header("Panels")]
  public GameObject paySlipPanel;
  [Space]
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
  public GameObject paySlipPrefab;
  public GameObject historyPrefab;
  public GameObject resultPrefab;
  public GameObject betDetailsPrefab;
  public GameObject reportPrefab;

  [Header("Constants")]
  public GameObject singlePaySlipCont;
  public GameObject doublePaySlipCont;
  public GameObject triplePaySlipCont;
  public GameObject gameHistoryCont;
  public GameObject betDetailsConstant;
  [Space]
  public GameObject reportCont;
  [Space]
  public GameObject resultCont;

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
  public int totalCurrentEntry;
  public int currentOffset;


  public Button reportViewBtn;
  public Button reportPrintBtn;
  public CalendarController reportCalender0;
  public CalendarController reportCalender1;
  /// <summary>
  /// The last row built by PopulateReport. OnPrintReport reads it and prints nothing while it is
  /// still null.
  /// </summary>
  ReportObject reportObject;

  /// <summary>
  /// LoadReportData clears this list and refills it with exactly one entry per response.
  /// </summary>
  public List<ReportObject> reportHistory = new List<ReportObject>();

  /// <summary>
  /// UnityEvent.RemoveAllListeners removes only listeners added from code, so handlers wired in the
  /// Inspector still fire after these calls. The report view and print buttons are the only ones
  /// here that get a listener without being cleared first.
  /// </summary>
  void Awake() {
    historyViewBtn.onClick.RemoveAllListeners();
    historyViewBtn.onClick.AddListener(ViewHistoryClicked);

    paySlipBtn.onClick.RemoveAllListeners();
    historyBtn.onClick.RemoveAllListeners();
    resultBtn.onClick.RemoveAllListeners();
    rulesBtn.onClick.RemoveAllListeners();
    reportBtn.onClick.RemoveAllListeners();

    paySlipBtn.onClick.AddListener(OnPaySlipClicked);
    historyBtn.onClick.AddListener(() => OnHistoryClicked());
    resultBtn.onClick.AddListener(OnResultClicked);
    rulesBtn.onClick.AddListener(OnRuleClicked);
    reportBtn.onClick.AddListener(OnReportClicked);

    closeBtn.onClick.RemoveAllListeners();
    closeBtn.onClick.AddListener(() => EnablePanel(false));

    claimButton.onClick.RemoveAllListeners();
    cancelButton.onClick.RemoveAllListeners();
    detailsButton.onClick.RemoveAllListeners();

    claimButton.onClick.AddListener(ClaimTicket);
    cancelButton.onClick.AddListener(DeleteTicket);
    detailsButton.onClick.AddListener(OnDetailsClicked);

    hisPageControl.EnableBlocker(false);
    hisPageControl.RemoveListeners();
    // The bool chooses which of the page control's two listener slots gets each callback.
    // ChangeReportPage(true) moves one page forward and ChangeReportPage(false) moves one page
    // back.
    hisPageControl.AddListeners(() => ChangeReportPage(true), true);
    hisPageControl.AddListeners(() => ChangeReportPage(false), false);

    reportViewBtn.onClick.AddListener(OnViewReportPressed);
    reportPrintBtn.onClick.AddListener(OnPrintReport);

  }

  /// <summary>
  /// Pages through the ticket history, despite its name. It shifts currentOffset and
  /// currentpageNumber by one page of 100, then requests that page for the calendar date range,
  /// sending offset and page along with the query that OnHistoryClicked and ViewHistoryClicked
  /// build.
  /// </summary>
  public void ChangeReportPage(bool increase) {
    historyViewBtn.interactable = false;
    DateTime unixStart = new DateTime(1970, 1, 1);
    DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    TimeSpan timeToday = today - unixStart;
    string fromDate = gameHistory0.date;
    string toDate = gameHistory1.date;


    Debug.Log(fromDate + " " + toDate);
    if (increase) {
      // Moves forward only while the current page is below totalPages. For example, with 3 pages
      // and page 2 showing, offset goes from 100 to 200 and the page becomes 3. When the page is
      // already the last one, the same request is sent again unchanged.
      if ((currentpageNumber < totalPages) && currentpageNumber > 0) {
        currentOffset += 100;
        currentpageNumber++;
      }
    }
    else {
      if (currentpageNumber > 0 && currentpageNumber <= totalPages) {
        Debug.Log(currentpageNumber + " page no " + totalCurrentEntry);
        currentOffset -= 100;
        currentpageNumber--;
      }
    }

    // today is local midnight, so the millisecond difference from 1970 is a whole number and
    // "####" prints it as plain digits with no decimals.
    string time = timeToday.TotalMilliseconds.ToString("####");
    var url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + time + "&offset=" + currentOffset + "&page=" + currentpageNumber;
    Debug.Log(url);
    WWW client_get = new WWW(url);
    StartCoroutine(LoadData(client_get));
    // The blocker stays up until LoadData finishes. Both its error path and its success path lower
    // it again, which stops a second page request while one is still running.
    hisPageControl.EnableBlocker(true);
  }

  /// <summary>
  /// Sends a claim for the selected ticket only if it is not from the current spin (gameId differs
  /// from spinID), has winnings, and is neither claimed nor cancelled. Otherwise it shows a status
  /// message: no result yet when luckyNo is empty, otherwise an invalid claim.
  /// </summary>
  public void ClaimTicket() {
    if(!string.IsNullOrEmpty(selectedTicket)) {
      GameController gameController = GameController.Instance;
      foreach(GameHistory history in gameController.gameHistory) {
        // Every entry is checked, so if several entries share the id, each matching one is
        // handled.
        if(history.ticketId == int.Parse(selectedTicket)) {
          if(history.gameId != gameS.spinID) {
            if(history.winChips > 0 && !history.claimed && !history.cancelled) {
              SFSObject obj = new SFSObject();
              obj.PutUtfString("cmd", "claim_ticket");
              obj.PutLong("ticket_id", history.ticketId);
              SFSConnect.Instance.SendExtensionRequest("PRINTER_CLAIM_TICKET", obj);
            }
            else if(history.luckyNo == string.Empty)
              gameS.UpdateStatusMsg(Constants_TC.NO_RESULT);
            else
              gameS.UpdateStatusMsg(Constants_TC.INVALID_CLAIM);
          }
          else
            gameS.UpdateStatusMsg(Constants_TC.LAST_SPIN_CANT_CLAIM);
        }
      }
    }
  }

  /// <summary>
  /// Cancelling is allowed only for tickets from the current spin. result stays 0 when no entry
  /// matches or when the match belongs to another spin, and in those cases nothing is sent to the
  /// server.
  /// </summary>
  public void DeleteTicket() {
    if(!string.IsNullOrEmpty(selectedTicket)) {
      SFSObject request = new SFSObject();
      long result = 0;
      foreach(GameHistory history in GameController.Instance.gameHistory) {
        if(history.ticketId == int.Parse(selectedTicket)) {
          // A matching ticket from an earlier spin shows the cancel-failed message instead of
          // sending a request.
          if(history.gameId == gameS.spinID) {
            result = history.ticketId;
          }
          else {
            gameS.UpdateStatusMsg(Constants_TC.TICKET_CANCEL_FAILED);
          }
        }
      }
      if(result == 0)
        return;
      request.PutLong("ticket_id", result);
      request.PutUtfString("cmd", "delete");
      SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", request);
    }
  }

  /// <summary>
  /// The panel is switched first, so the payslip containers are active while PreparePayslip
  /// rebuilds their rows from gameS.seatBetDict.
  /// </summary>
  private void OnPaySlipClicked() {
    gameS.PlayMusic(Music.CHIPS);
    EnablePanel(PanelState.PAYSLIP, true);
    PreparePayslip();
  }

  /// <summary>
  /// By default this loads today's history for both ends of the range. With useDate it uses the
  /// calendar dates, which must be read before the calendars are Reset a few lines below. The
  /// claim, cancel and details buttons stay disabled until GHClicked selects a row.
  /// </summary>
  public void OnHistoryClicked(bool useDate=false) {
    gameS.PlayMusic(Music.CHIPS);
    claimButton.interactable = false;
    cancelButton.interactable = false;
    detailsButton.interactable = false;
    EnablePanel(PanelState.HISTORY, true);
    historyloadingpanel.SetActive(true);

    DateTime unixStart = new DateTime(1970, 1, 1);
    DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    TimeSpan timeToday = today - unixStart;

    string fromDate = timeToday.TotalMilliseconds.ToString("####");
    string toDate =timeToday.TotalMilliseconds.ToString("####");
    if(useDate) {
      fromDate = gameHistory0.date;
      toDate = gameHistory1.date;
    }

    gameHistory0.Reset();
    gameHistory1.Reset();


    historyViewBtn.interactable = false;
    // Always starts again at page 1 and offset 0. This request sends no offset or page parameters.
    currentOffset = 0;
    currentpageNumber = 1;
    Debug.Log(fromDate+" "+toDate);
    historyloadingpanel.SetActive(true);
    string time=timeToday.TotalMilliseconds.ToString("####");
    var url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + time;
    Debug.Log(url);
    WWW client_get = new WWW(url);
    // Coroutines cannot start on an inactive GameObject, so the panel is activated before
    // StartCoroutine.
    gameObject.SetActive(true);
    StartCoroutine(LoadData(client_get));
  }

  /// <summary>
  /// Shows one row per bet of the selected ticket in the bet-details panel. It clears old rows
  /// first and hides the panel again if no history entry matches selectedTicket.
  /// </summary>
  public void OnDetailsClicked() {
    betDetailsPanel.SetActive(true);
    ClearGameHistory(betDetailsConstant);
    GameHistory selected = null;
    // The loop does not stop at the first match, so the last entry with this id is the one shown.
    foreach(GameHistory history in GameController.Instance.gameHistory) {
      if(history.ticketId == int.Parse(selectedTicket)) {
        selected = history;
      }
    }
    if(selected == null) {
      betDetailsPanel.SetActive(false);
      return;
    }
    int index = 0;
    Vector2 containerS = new Vector2(betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50f);
    List<GameObject> list = new List<GameObject>();
    // Gives 60 units of height per bet across all three lists; 2 singles and 1 double make 180.
    float contentHeight = selected.BetS.Count * 60 + selected.BetD.Count * 60 + selected.BetT.Count * 60;
    betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerS.x, contentHeight);
    betDetailsConstant.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);

    foreach(Bets bet in selected.BetS) {
      GameObject item = Instantiate(betDetailsPrefab);
      item.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
      string text = string.Empty;
      // The label depends on the seat string's length, not on which list the bet came from. A seat
      // of any other length gets no prefix.
      if(bet.seatNo.Length == 1)
        text = "Single : ";
      else if(bet.seatNo.Length == 2)
        text = "Double : ";
      else if(bet.seatNo.Length == 3)
        text = "Triple :";
      item.transform.GetChild(0).GetComponent<Text>().text = text + bet.seatNo;
      item.transform.GetChild(1).GetComponent<Text>().text = bet.chips.ToString();
      item.transform.GetChild(2).GetComponent<Text>().text = bet.prize.ToString();
      item.name = bet.seatNo + "D";
      list.Add(item);
      item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
      // Rows sit at x 322 and step down by prefab height plus 10, with a 20 offset at the top.
      // With a 50-high prefab, index 2 lands at y = -(100 + 20 + 20) = -140.
      item.transform.localPosition = new Vector3(322f, -(index * item.GetComponent<RectTransform>().sizeDelta.y + index * 10 + 20f), 0f);
      index++;
    }
    // Same row building as the singles loop. index keeps counting, so the doubles continue below
    // the singles and the triples below both.
    foreach(Bets bet in selected.BetD) {
      GameObject item = Instantiate(betDetailsPrefab);
      item.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
      string text = string.Empty;
      if(bet.seatNo.Length == 1)
        text = "Single : ";
      else if(bet.seatNo.Length == 2)
        text = "Double : ";
      else if(bet.seatNo.Length == 3)
        text = "Triple :";
      item.transform.GetChild(0).GetComponent<Text>().text = text + bet.seatNo;
      item.transform.GetChild(1).GetComponent<Text>().text = bet.chips.ToString();
      item.transform.GetChild(2).GetComponent<Text>().text = bet.prize.ToString();
      item.name = bet.seatNo + "D";
      list.Add(item);
      item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
      item.transform.localPosition = new Vector3(322f, -(index * item.GetComponent<RectTransform>().sizeDelta.y + index * 10 + 20f), 0f);
      index++;
    }
    foreach(Bets bet in selected.BetT) {
      GameObject item = Instantiate(betDetailsPrefab);
      item.transform.SetParent(betDetailsConstant.transform.GetChild(0).GetChild(0), false);
      string text = string.Empty;
      if(bet.seatNo.Length == 1)
        text = "Single : ";
      else if(bet.seatNo.Length == 2)
        text = "Double : ";
      else if(bet.seatNo.Length == 3)
        text = "Triple :";
      item.transform.GetChild(0).GetComponent<Text>().text = text + bet.seatNo;
      item.transform.GetChild(1).GetComponent<Text>().text = bet.chips.ToString();
      item.transform.GetChild(2).GetComponent<Text>().text = bet.prize.ToString();
      item.name = bet.seatNo + "D";
      list.Add(item);
      item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
      item.transform.localPosition = new Vector3(322f, -(index * item.GetComponent<RectTransform>().sizeDelta.y + index * 10 + 20f), 0f);
      index++;
    }
  }


  /// <summary>
  /// Sets which claim and cancel actions the clicked history row allows. With no result yet (empty
  /// luckyNo) only cancel is enabled. With a result both start disabled, and an unclaimed,
  /// uncancelled win turns claim on. Details is enabled once the history list has any entry, even
  /// if no id matches.
  /// </summary>
  internal void GHClicked(string ticket) {
    this.selectedTicket = ticket;
    if(ticket != string.Empty && ticket != null) {
      GameController gameController = GameController.Instance;
      foreach(GameHistory current in gameController.gameHistory) {
        this.detailsButton.interactable = true;
        if(current.ticketId == int.Parse(ticket)) {
          if(current.luckyNo == string.Empty) {
            this.claimButton.interactable = false;
            this.cancelButton.interactable = true;
          }
          else {
            this.claimButton.interactable = false;
            this.cancelButton.interactable = false;
          }
          // This check runs after the luckyNo branch and overrides it, so a winning ticket that
          // can still be claimed always ends with claim on and cancel off.
          if(current.winChips > 0 && !current.claimed && !current.cancelled) {
            this.claimButton.interactable = true;
            this.cancelButton.interactable = false;
          }
          else if(current.winChips > 0 && current.claimed && !current.cancelled) {
            this.claimButton.interactable = false;
            this.cancelButton.interactable = false;
          }
        }
      }
    }
  }

  /// <summary>
  /// Runs a fresh history search for the calendar range, starting at page 1 and offset 0. LoadData
  /// turns historyViewBtn back on when it finishes or fails.
  /// </summary>
  public void ViewHistoryClicked() {
    gameS.PlayMusic(Music.INFO_BTN);
    historyViewBtn.interactable = false;
    currentOffset = 0;
    currentpageNumber = 1;
    historyloadingpanel.SetActive(true);
    // Hides the first child of each calendar before the request is sent.
    gameHistory0.transform.GetChild(0).gameObject.SetActive(false);
    gameHistory1.transform.GetChild(0).gameObject.SetActive(false);
    string fromDate = gameHistory0.date;
    string toDate = gameHistory1.date;

    DateTime unixStart = new DateTime(1970, 1, 1);
    DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    TimeSpan timeToday = today - unixStart;
    string time=timeToday.TotalMilliseconds.ToString("####");
    var url = "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID + "&fromDate=" + fromDate + "&toDate=" + toDate + "&time=" + time;
    WWW client_get = new WWW(url);
    StartCoroutine(LoadData(client_get));
  }

  private void OnResultClicked() {
    gameS.PlayMusic(Music.CHIPS);
    EnablePanel(PanelState.RESULT, true);
  }

  private void OnRuleClicked() {
    gameS.PlayMusic(Music.CHIPS);
    EnablePanel(PanelState.RULES, true);
  }

  /// <summary>
  /// Requests today's totals, using local midnight as milliseconds since 1970 for both fromDate and
  /// toDate. LoadReportData turns the loading panel off.
  /// </summary>
  private void OnReportClicked() {
    gameS.PlayMusic(Music.CHIPS);
    EnablePanel(PanelState.REPORT, true);
    reportloadingpanel.SetActive(true);
    DateTime unixStart = new DateTime(1970, 1, 1);
    DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    TimeSpan timeToday = today - unixStart;


    var url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + timeToday.TotalMilliseconds.ToString("####") + "&toDate=" + timeToday.TotalMilliseconds.ToString("####");


    WWW client_get = new WWW(url);
    gameObject.SetActive(true);
    StartCoroutine(LoadReportData(client_get));
  }


  /// <summary>
  /// Same report request as OnReportClicked, but with the calendar dates as the range. Both report
  /// buttons stay disabled until LoadReportData finishes or fails.
  /// </summary>
  public void OnViewReportPressed() {
    gameS.PlayMusic(Music.INFO_BTN);
    reportViewBtn.interactable = false;
    reportPrintBtn.interactable = false;
    reportCalender0.transform.GetChild(0).gameObject.SetActive(false);
    reportCalender1.transform.GetChild(0).gameObject.SetActive(false);

    string fromDate = reportCalender0.date;
    string toDate = reportCalender1.date;
    string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;


    WWW client_get = new WWW(url);
    StartCoroutine(LoadReportData(client_get));
  }

  /// <summary>
  /// Builds a plain-text sale report from the last loaded ReportObject and the calendars' dateM
  /// strings, then passes it to UIManager's print job. It does nothing before any report has
  /// loaded.
  /// </summary>
  private void OnPrintReport() {

    if(reportObject != null) {
      string fromDate = reportCalender0.dateM;
      string toDate = reportCalender1.dateM;

      string reportResult = "      RETAILER SALE REPORT";
      reportResult += "\nRetailer Name : " + GameController.Instance.userName;
      reportResult += "\nFrom Date : " + fromDate;
      reportResult += "\nTo Date : " + toDate;
      reportResult += "\nSale Point : " + reportObject.playChips;
      reportResult += "\nWin Point : " + reportObject.wonChips;
      reportResult += "\nClaim Point : " + reportObject.claimedChips;
      reportResult += "\nCommi Point : " + reportObject.stockezPoint;
      reportResult += "\nNTP Point : " + reportObject.ntpPoint;
      reportResult += "\n";
      UIManager.Instance.printJob.CreateReportData("              For Amusement Only\n       DORLAREL\n"
      + reportResult);
    }
  }

  /// <summary>
  /// Yields each frame until the request finishes. On an error it turns the buttons back on and
  /// hides the loading panel, leaving the old rows in place. On success it replaces reportHistory
  /// with a single entry and rebuilds the report view.
  /// </summary>
  IEnumerator LoadReportData(WWW url) {
    Debug.Log(url.url);
    while(!url.isDone) {
      yield return null;
    }
    if(!string.IsNullOrEmpty(url.error)) {
      reportViewBtn.interactable = true;
      reportPrintBtn.interactable = true;
      reportloadingpanel.SetActive(false);
      yield break;
    }
    string json = jsonData(url);
    var reportData = JsonMapper.ToObject(json);
    reportHistory.Clear();
    // The entry is stamped with the current local date in dd-MM-yyyy, not with the range that was
    // requested.
    string date = System.DateTime.Now.ToString("dd-MM-yyyy");
    // A LitJson cast to int throws if the field holds another JSON type, so these four totals must
    // arrive as integers.
    double pChips = (int)reportData["playedChips"];
    double wChips = (int)reportData["winChips"];
    double claim = (int)reportData["claimedChips"];
    double unclaim = (int)reportData["unClaimedChips"];
    // These two fields may arrive as integer or as real JSON numbers, so IsDouble picks the
    // matching cast before the value is widened to double.
    double stokezpoints = reportData["stokezPoints"].IsDouble ? (double)reportData["stokezPoints"] : (int)reportData["stokezPoints"];
    double ntp = reportData["ntp"].IsDouble ? (double)reportData["ntp"] : (int)reportData["ntp"];
    reportHistory.Add(new ReportObject(
      date,
      pChips,
      wChips,
      claim,
      unclaim,
      stokezpoints,
      ntp
      ));

    PrepareReport();
    reportViewBtn.interactable = true;
    reportPrintBtn.interactable = true;
  }

  /// <summary>
  /// Always clears and then populates, so repeated loads never stack rows.
  /// </summary>
  private void PrepareReport() {
    ClearReportObjects(reportCont);
    PopulateReport(reportHistory);
  }

  private void ClearReportObjects(GameObject reportContainer) {
    foreach(Transform child in reportContainer.transform.GetChild(0).GetChild(0)) {
      Destroy(child.gameObject);
    }
  }

  /// <summary>
  /// Sizes the scroll content to (prefab height + 10) times the row count; 1 row with a 40-high
  /// prefab gives 50.
  /// </summary>
  private void PopulateReport(List<ReportObject> reportList) {
    Vector2 containerS = new Vector2(reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, reportPrefab.GetComponent<RectTransform>().sizeDelta.y);
    Debug.Log("count: " + reportList.Count);
    reportCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerS.x, (containerS.y + 10f) * reportList.Count);

    foreach(ReportObject current in reportList) {
      GameObject item = Instantiate(reportPrefab);
      item.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false);
      // Overwritten for every row, so after the loop it holds the last row. OnPrintReport prints
      // this row.
      reportObject = current;
      item.GetComponent<ReportItem_TC>().UpdateReport(current);
    }
    reportloadingpanel.SetActive(false);
  }

  /// <summary>
  /// Groups the current spin's bets by seat length into singles, doubles and triples. It prices
  /// each bet as chips times betPriceMap for that length; for example, 5 chips at a price of 90
  /// give 450. Seats of any other length are left out.
  /// </summary>
  private void PreparePayslip() {
    ClearPayslip(singlePaySlipCont);
    ClearPayslip(doublePaySlipCont);
    ClearPayslip(triplePaySlipCont);
    LinkedList<PayslipSlot> singles = new LinkedList<PayslipSlot>();
    LinkedList<PayslipSlot> doubles = new LinkedList<PayslipSlot>();
    LinkedList<PayslipSlot> triples = new LinkedList<PayslipSlot>();
    Dictionary<string, int> seatBetDict = gameS.seatBetDict;
    foreach(string seat in seatBetDict.Keys) {

      int chips = seatBetDict[seat];
      int price = GameController.Instance.betPriceMap[seat.Length];
      PayslipSlot item = new PayslipSlot(seat, chips, chips * price);
      switch(seat.Length) {
        case 1:
        singles.AddLast(item);
        break;
        case 2:
        doubles.AddLast(item);
        break;
        case 3:
        triples.AddLast(item);
        break;
      }
    }
    // Convert.ToInt32 sorts seats by number and throws on a seat that is not numeric.
    List<PayslipSlot> singleList = singles.OrderBy((PayslipSlot t) => Convert.ToInt32(t.seat)).ToList<PayslipSlot>();
    List<PayslipSlot> doubleList = doubles.OrderBy((PayslipSlot t) => Convert.ToInt32(t.seat)).ToList<PayslipSlot>();
    List<PayslipSlot> tripleList = triples.OrderBy((PayslipSlot t) => Convert.ToInt32(t.seat)).ToList<PayslipSlot>();
    PopulatePaySlip(singleList, 1);
    PopulatePaySlip(doubleList, 2);
    PopulatePaySlip(tripleList, 3);
  }

  /// <summary>
  /// A missing container is skipped. Destroy takes effect at the end of the frame, so the old
  /// children still exist while the new rows are being added.
  /// </summary>
  private void ClearPayslip(GameObject payslipContainer) {
    if(payslipContainer) {
      foreach(Transform child in payslipContainer.transform.GetChild(0).GetChild(0)) {
        Destroy(child.gameObject);
      }
    }
  }

  /// <summary>
  /// section 1, 2 or 3 picks the single, double or triple row. Any other value leaves item null and
  /// fails at GetComponent for the first slot.
  /// </summary>
  public void PopulatePaySlip(List<PayslipSlot> payslipSlots, int section) {
    int index = 0;
    // Content width is 89 per slot, so 4 slots give 356.
    Vector2 slotSize = new Vector2(89f, 69f);
    switch(section) {
      case 1:
      singlePaySlipCont.transform.GetChild(0).GetChild(0).
          GetComponent<RectTransform>().sizeDelta = new Vector2(slotSize.x * payslipSlots.Count, slotSize.y);
      break;
      case 2:
      doublePaySlipCont.transform.GetChild(0).GetChild(0).
          GetComponent<RectTransform>().sizeDelta = new Vector2(slotSize.x * payslipSlots.Count, slotSize.y);
      break;
      case 3:
      triplePaySlipCont.transform.GetChild(0).GetChild(0).
          GetComponent<RectTransform>().sizeDelta = new Vector2(slotSize.x * payslipSlots.Count, slotSize.y);
      break;
    }
    foreach(PayslipSlot current in payslipSlots) {
      GameObject item = null;
      switch(section) {
        case 1:
        item = Instantiate(paySlipPrefab);
        item.transform.SetParent(singlePaySlipCont.transform.GetChild(0).GetChild(0), false);
        break;
        case 2:
        item = Instantiate(paySlipPrefab);
        item.transform.SetParent(doublePaySlipCont.transform.GetChild(0).GetChild(0), false);
        break;
        case 3:
        item = Instantiate(paySlipPrefab);
        item.transform.SetParent(triplePaySlipCont.transform.GetChild(0).GetChild(0), false);
        break;
      }
      item.GetComponent<PaySlipItem_TC>().UpdatePaySlip(current.seat, current.chip, current.winPrize);
      item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
      // Slots run left to right from x 20, stepping by prefab width plus 10. With an 89-wide
      // prefab, index 2 sits at 20 + 178 + 20 = 218.
      item.transform.localPosition = new Vector3(20f + index * item.GetComponent<RectTransform>().sizeDelta.x + (index * 10), -50f, 0f);
      index++;
    }
  }

  /// <summary>
  /// Waits for the history request, then replaces GameController.Instance.gameHistory with the
  /// parsed tickets. It recomputes totalPages, sets the enabled state of the page buttons, lowers
  /// the blocker and rebuilds the list. On an error it only turns the controls back on and hides
  /// the loading panel.
  /// </summary>
  System.Collections.IEnumerator LoadData(WWW url) {
    while(!url.isDone) {
      yield return null;
    }
    if(!string.IsNullOrEmpty(url.error)) {
      historyViewBtn.interactable = true;
      hisPageControl.EnableBlocker(false);
      historyloadingpanel.SetActive(false);
      yield break;
    }
    string json = jsonData(url);
    var historyData = JsonMapper.ToObject(json);
    // The shared list is cleared before parsing, so a parse exception after this point leaves it
    // partly filled.
    GameController.Instance.gameHistory.Clear();

    totalCurrentEntry = 0;
    JsonData data = historyData["data"];
    int totalEntrys = (int)historyData["totalCount"];
    totalPages = 0;
    Debug.Log(totalEntrys + " total entrys");
    // Counts pages of 100 rounded up. totalCount 250 gives 2 pages with 50 left over, so 3 pages.
    // totalCount 200 stops at 1 page with 100 left over, so 2 pages.
    while(totalEntrys > 100) {
      totalPages++;
      totalEntrys -= 100;
    }
    if(totalEntrys > 0) {
      totalPages++;
    }

    for(int i = 0;i < data.Count;i++) {
      GameController.Instance.gameHistory.Add(parseGameHis(data[i]));
    }

    // With 0 or 1 entries both page buttons are disabled. With more, the buttons follow the
    // current page: first page of many, the only page, the last page, or a middle page.
    if(GameController.Instance.gameHistory.Count > 1) {
      if(currentpageNumber == 1 && totalPages > 1) {
        hisPageControl.decreaseBtn.interactable = false;
        hisPageControl.increaseBtn.interactable = true;
      }
      else if(currentpageNumber == 1 && currentpageNumber == totalPages) {
        hisPageControl.decreaseBtn.interactable = false;
        hisPageControl.increaseBtn.interactable = false;
      }
      else if(currentpageNumber == totalPages && currentpageNumber > 1) {
        hisPageControl.decreaseBtn.interactable = true;
        hisPageControl.increaseBtn.interactable = false;
      }
      else {
        hisPageControl.decreaseBtn.interactable = true;
        hisPageControl.increaseBtn.interactable = true;
      }
    }
    else {
      hisPageControl.decreaseBtn.interactable = false;
      hisPageControl.increaseBtn.interactable = false;
      hisPageControl.pageNumberTxt.text = "0";
    }
    hisPageControl.pageNumberTxt.text = currentpageNumber.ToString();
    hisPageControl.EnableBlocker(false);
    PrepareGameHistory();
  }


  /// <summary>
  /// Converts one ticket's JSON into a GameHistory. The bets are split by seat length into three
  /// sorted lists, and group bets are kept in server order. The ticket's numeric gameId is stored
  /// as a string.
  /// </summary>
  private GameHistory parseGameHis(JsonData data) {
    int ticketId = (int)data["ticketId"];
    int playedChips = (int)data["playedChips"];
    int winChips = (int)data["winChips"];
    bool claimed = (bool)data["claimed"];
    int gamId = (int)data["gameId"];
    int bonusSpin = (int)data["bonusSpinVal"];
    string luckyNum = (string)data["luckyNo"];
    // The points and prize fields may be integer or real in JSON; IsDouble picks the cast so
    // LitJson does not throw.
    double stokezPoints = data["stokezPoints"].IsDouble ? (double)data["stokezPoints"] : (int)data["stokezPoints"];
    string spinTime = (string)data["spinTime"];
    string tktTime = (string)data["ticketTime"];
    bool isCancelled = (bool)data["cancelled"];


    List<Bets> singleBets = new List<Bets>();
    List<Bets> doubleBets = new List<Bets>();
    List<Bets> tripleBets = new List<Bets>();

    string gameId = gamId.ToString();
    for(int i = 0;i < data["bets"].Count;i++) {
      string seatNo = (string)data["bets"][i]["seatNo"];
      int chip = (int)data["bets"][i]["chips"];
      double price = data["bets"][i]["prize"].IsDouble ? (double)data["bets"][i]["prize"] : (int)data["bets"][i]["prize"];
      Bets bets = new Bets(seatNo, chip, price);
      if(seatNo.Length == 1) {
        singleBets.Add(bets);
      }
      else if(seatNo.Length == 2) {
        doubleBets.Add(bets);
      }
      else if(seatNo.Length == 3) {
        tripleBets.Add(bets);
      }
    }
    // Each list holds seats of a single length, so for digit-only seats string order matches
    // numeric order.
    singleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
    doubleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));
    tripleBets.Sort((x, y) => x.seatNo.CompareTo(y.seatNo));

    List<GroupBets> groupBet = new List<GroupBets>();
    for(int i = 0;i < data["groupBets"].Count;i++) {
      string grp = (string)data["groupBets"][i]["group"];
      string seatNo = (string)data["groupBets"][i]["seatNo"];
      int chip = (int)data["groupBets"][i]["chips"];
      double prize = data["groupBets"][i]["prize"].IsDouble ? (double)data["groupBets"][i]["prize"] : (int)data["groupBets"][i]["prize"];
      GroupBets bet = new GroupBets(grp, seatNo, chip, prize);
      groupBet.Add(bet);
    }

    return new GameHistory(playedChips, winChips, gameId,
      claimed, ticketId, singleBets, doubleBets, tripleBets, luckyNum, bonusSpin, spinTime,
      tktTime, isCancelled, stokezPoints, groupBet);
  }

  /// <summary>
  /// Rebuilds the history rows from the shared list that LoadData just refilled.
  /// </summary>
  private void PrepareGameHistory() {
    ClearGameHistory(gameHistoryCont);
    GameController gameController = GameController.Instance;

    PopulateGameHistory(gameController.gameHistory);

  }

  private void ClearGameHistory(GameObject gameHistoryContainer) {
    foreach(Transform child in gameHistoryContainer.transform.GetChild(0).GetChild(0)) {
      Destroy(child.gameObject);
    }
  }

  /// <summary>
  /// Adds one row per ticket and sums played, won and played minus won for the total labels. The
  /// content height is 55 per entry, and the view button is turned back on.
  /// </summary>
  private void PopulateGameHistory(List<GameHistory> gameHistoryList) {
    historyViewBtn.interactable = true;

    int index = 0;
    int playTotal = 0;
    int wonTotal = 0;
    int endPointTotal = 0;
    Vector2 containerS = new Vector2(gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 50f);
    Debug.Log("count: " + gameHistoryList.Count);
    float contentHeight = gameHistoryList.Count * 55;
    gameHistoryCont.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(containerS.x, contentHeight);

    foreach(GameHistory current in gameHistoryList) {
      GameObject item = Instantiate(historyPrefab);
      item.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false);
      item.GetComponent<HistoryItem_TC>().UpdateHistory(index + 1, current);
      playTotal += current.playedChips;
      wonTotal += current.winChips;
      // For example, 100 played and 30 won add 70 to the end-point total; a ticket whose winnings
      // exceed its stake adds a negative amount.
      int endPoint = current.playedChips - current.winChips;
      endPointTotal += endPoint;
      item.name = current.ticketId + "H";
      item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
      // Rows sit at x 50 and step down by prefab height plus 10, starting at 0 for the first row.
      item.transform.localPosition = new Vector3(50f, -(index * item.GetComponent<RectTransform>().sizeDelta.y + index * 10), 0f);
      index++;
    }
    // The total labels are optional; any that are unassigned are skipped.
    if(playTotalT)
      this.playTotalT.text = playTotal.ToString();
    if(wonTotalT)
      this.wonTotalT.text = wonTotal.ToString();
    if(endPTotalT)
      this.endPTotalT.text = endPointTotal.ToString();

    historyloadingpanel.SetActive(false);
  }

  /// <summary>
  /// Both callers use this only after isDone, so in practice it always returns the response text.
  /// </summary>
  string jsonData(WWW url) {
    if(url.isDone) {
      return url.text;
    }
    else {
      return "not loaded";
    }

  }



  /// <summary>
  /// Hides every sub-panel, including bet details, and gives every tab the inactive sprite. Then it
  /// shows only the chosen panel, active or not according to enable, and marks its tab with the
  /// active sprite.
  /// </summary>
  private void EnablePanel(PanelState panelState, bool enable) {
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

    switch(panelState) {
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
    }
  }

  /// <summary>
  /// Shows or hides the whole panel. Showing it always opens the history tab with today's date
  /// range.
  /// </summary>
  internal void EnablePanel(bool enable) {
    gameObject.SetActive(enable);
    if(enable)
      OnHistoryClicked();
  }
}
