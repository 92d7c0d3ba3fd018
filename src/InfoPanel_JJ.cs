/*
 * Drives a four-tab information panel (history, result, rules, report). It fetches ticket history
 * and a sales summary as JSON over HTTP with WWW coroutines, then rebuilds scrollable lists of
 * prefabs from the parsed data. History requests end in LoadData, which refills the shared
 * GameController.Instance.gameHistory list, recomputes the page count and pager buttons, and
 * redraws the rows. Picking a row calls GHClicked, which stores selectedTicket and decides which
 * of claim, cancel and details can be used; claim and cancel look that ticket up again in the
 * shared list before sending an SFS extension request. Report requests end in LoadReportData and
 * PopulateReport, which also set the reportObject that OnPrintReport needs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aptitude;
using GameUtil;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel_JJ : MonoBehaviour
{
	#region Variables
	[Space]
	public Button closeBtn;

	/// <summary>
	/// Holds the parsed sales summary; LoadReportData clears it and always adds exactly one entry
	/// per load.
	/// </summary>
	public List<ReportObject> reportHistory = new List<ReportObject>();

	[Header ("Buttons")]
	public Button historyBtn;
	public Button resultBtn;
	public Button rulesBtn;
	public Button reportBtn;

	[Header ("Sprite")]
	public Sprite enableBtnBg;
	public Sprite disableBtnBg;

	[Header ("Panels")]
	public GameObject historyPanel;
	public GameObject betDetailsPanel;
	[Space]
	public GameObject resultPanel;
	public GameObject rulesPanel;
	public GameObject reportPanel;

	[Header("Loading panels")]
	public GameObject historyloadingpanel;
	public GameObject reportloadingpanel;

	[Header ("Prefabs")]
	public GameObject historyPrefab;
	public GameObject betDetailsPrefab;
	public GameObject resultPrefab;
	public GameObject reportPrefab;

	[Header ("Constants")]
	public GameObject gameHistoryCont;
	public GameObject betDetailsConstant;
	public GameObject resultCont;
	public GameObject reportCont;
	public Text playTotalT;
	public Text wonTotalT;
	public Text endPTotalT;

	[Header ("Calender")]
	public GameUtil.CalendarController gameHistory0; 
	public GameUtil.CalendarController gameHistory1; 
	[Space]
	public Button historyViewBtn;

	[Header ("Game History Buttons")]
	public Button claimButton;
	public Button cancelButton;
	public Button detailsButton;

	[Space]
	public string selectedTicket;

	//Report
	private GameUtil.ReportObject reportObject;
	[Space]
	public PageControl hisPageControl;
	[Space]
	public int totalPages;
	public int currentpageNumber;
	public int totalCurrentEntry;
	public int currentOffset;
	public Button reportViewBtn;
	public Button reportPrintBtn;
	public GameUtil.CalendarController reportCalender0;
	public GameUtil.CalendarController reportCalender1;

	private enum PanelState { HISTORY, RESULT, RULES, REPORT }
	#endregion

	/// <summary>
	/// Looked up with GetComponentInParent on every access, so it finds a GameJJ on this object or
	/// any ancestor and does a hierarchy search each time it is used.
	/// </summary>
	private GameJJ gameS { get { return GetComponentInParent<GameJJ> (); } }

	// Use this for initialization
	void Awake () 
	{
		//Enables the panel to remain on to view the history
		historyViewBtn.onClick.RemoveAllListeners ();
		historyViewBtn.onClick.AddListener(ViewHistoryClicked);


		historyBtn.onClick.RemoveAllListeners ();
		resultBtn.onClick.RemoveAllListeners ();
		rulesBtn.onClick.RemoveAllListeners ();
		reportBtn.onClick.RemoveAllListeners ();
		historyBtn.onClick.AddListener (() => OnHistoryClicked(false));
		resultBtn.onClick.AddListener (OnResultClicked);
		rulesBtn.onClick.AddListener (OnRuleClicked);
		reportBtn.onClick.AddListener (OnReportClicked);

		closeBtn.onClick.RemoveAllListeners ();
		// Closing goes through EnablePanel(bool), which deactivates this whole GameObject rather
		// than a single tab.
		closeBtn.onClick.AddListener (() => EnablePanel (false));

		claimButton.onClick.RemoveAllListeners ();
		cancelButton.onClick.RemoveAllListeners ();
		detailsButton.onClick.RemoveAllListeners ();
		claimButton.onClick.AddListener (ClaimTicket);
		cancelButton.onClick.AddListener (DeleteTicket);
		detailsButton.onClick.AddListener (OnDetailsClicked);


		//report
		hisPageControl.EnableBlocker (false);
		// The forward handler is registered with true and the back handler with false; both
		// re-request history for the neighbouring page.
		hisPageControl.RemoveListeners ();
		hisPageControl.AddListeners (
			delegate {
				ChangeReportPage (true);
			}
		,true);

		hisPageControl.AddListeners (
			delegate {
				ChangeReportPage (false);
			}
		,false);

		reportViewBtn.onClick.AddListener (OnViewReportPressed);
		reportPrintBtn.onClick.AddListener (OnPrintReport);
	}

	/// <summary>
	/// Pages the ticket history using the two history calendars as the date range. The request is
	/// sent even when the page number cannot move, so the current page is simply reloaded. The
	/// blocker stays on until LoadData switches it off.
	/// </summary>
	public void ChangeReportPage(bool increase)
	{
		historyViewBtn.interactable = false;


		//for ntp
		System.DateTime baseDate = new System.DateTime (1970, 1, 1);
		// Today's local calendar date at midnight, counted from 1970-01-01; one day after that
		// base would give 86400000 milliseconds.
		System.DateTime today = new System.DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day); // Use current time
		System.TimeSpan diff = today - baseDate;

		string fromDate = gameHistory0.date;

		string toDate = gameHistory1.date;

		Debug.Log(fromDate+" "+toDate);

		if (increase) {
			// Forward moves only while below totalPages. For example, page 1 of 3 becomes page 2
			// with offset 100.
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
				Debug.Log (currentpageNumber + " page no " + totalCurrentEntry);
				currentOffset -= 100;
				currentpageNumber--;
			}
		}

		// The "####" format prints the millisecond count as a whole number with no decimals or
		// separators.
		string ntpTime = diff.TotalMilliseconds.ToString("####");
		string url =  "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username="+GameController.Instance.userName+"&game="+gameS.gameID+"&fromDate="+fromDate+"&toDate="+toDate+"&time="+ntpTime+"&offset="+currentOffset+"&page="+currentpageNumber;
		Debug.Log (url);

		WWW www = new WWW(url);
		StartCoroutine(LoadData(www));
		hisPageControl.EnableBlocker (true);

	}

	//Claim Event
	public void ClaimTicket()
	{
		// Claims only when the ticket is not from the current spin, has winnings, and is neither
		// claimed nor cancelled. Otherwise a status message explains why: no lucky number yet
		// means no result.
		if (selectedTicket != string.Empty && selectedTicket != null) 
		{
			GameController gameController = GameController.Instance;
			foreach (GameUtil.GameHistory gHis in gameController.gameHistory) 
			{
				// The loop does not stop at the first match, so every entry with this ticket id is
				// checked.
				if (gHis.ticketId == int.Parse(selectedTicket)) 
				{
					if (gHis.gameId != gameS.spinID)
					{
						if (gHis.winChips > 0 && gHis.claimed == false && gHis.cancelled == false) 
						{
							//send ticket for claim
							Sfs2X.Entities.Data.SFSObject requestObject 
							= new Sfs2X.Entities.Data.SFSObject (); // Create an empty SFSObject
							requestObject.PutUtfString ("cmd", "claim_ticket");
							requestObject.PutLong ("ticket_id", gHis.ticketId);
							SFSConnect.Instance.SendExtensionRequest ("PRINTER_CLAIM_TICKET", requestObject);
						} 
						else 
						{ 
							if (gHis.luckyNo == string.Empty) 
							{ gameS.UpdateStatusMsg (Constants_JJ.NO_RESULT); } 
							else  
							{ gameS.UpdateStatusMsg (Constants_JJ.INVALID_CLAIM); }
						}
					} 
					else 
					{
						//this is the latest spin cant claim
						gameS.UpdateStatusMsg (Constants_JJ.LAST_SPIN_CANT_CLAIM);
					}
				}	
			}
		}
	}

	//Delete Event
	public void DeleteTicket()
	{
		if (selectedTicket != string.Empty && selectedTicket != null) 
		{
			Sfs2X.Entities.Data.SFSObject requestObject 
			= new Sfs2X.Entities.Data.SFSObject (); // Create an empty SFSObject
			// t_id also works as a found flag. It stays 0 unless the ticket belongs to the current
			// spin (gameId equals spinID), and in that case nothing is sent.
			long t_id = 0;
			foreach (GameUtil.GameHistory gHis in GameController.Instance.gameHistory) 
			{
				if (gHis.ticketId == int.Parse(selectedTicket)) 
				{
					if (gHis.gameId == gameS.spinID) 
					{
						t_id = gHis.ticketId;
					} 
					else 
					{
						// A ticket from an earlier spin cannot be cancelled. Only a status message
						// is shown and no request goes out.
						gameS.UpdateStatusMsg (Constants_JJ.TICKET_CANCEL_FAILED);
					} 
				} 
			}
			if (t_id == 0)
				return;
			requestObject.PutLong ("ticket_id", t_id);
			requestObject.PutUtfString ("cmd", "delete");
			SFSConnect.Instance.SendExtensionRequest ("PRINTER_DELETE", requestObject);
		}
	}

	/// <summary>
	/// Opens the history tab and loads today's tickets unless useDate is true. It also resets both
	/// calendars and the paging state to page 1, offset 0. Row actions stay disabled until a row is
	/// picked through GHClicked.
	/// </summary>
	public void OnHistoryClicked(bool useDate = false)
	{
		//Sound
		gameS.PlayMusic(Music.CHIPS);

		EnablePanel (PanelState.HISTORY, true);

		claimButton.interactable = false;
		cancelButton.interactable = false;
		detailsButton.interactable = false;

		historyloadingpanel.SetActive (true);

		System.DateTime baseDate = new System.DateTime (1970, 1, 1);
		System.DateTime today = new System.DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day); // Use current time
		System.TimeSpan diff = today - baseDate;
		// Without a date choice, both ends of the range are today's midnight as milliseconds since
		// 1970, so only today's tickets are asked for.
		string fromDate = diff.TotalMilliseconds.ToString("####");
		string toDate = diff.TotalMilliseconds.ToString("####");
		if (useDate) 
		{
			fromDate = gameHistory0.date;
			toDate = gameHistory1.date;
		}


		//for ntp
		gameHistory0.Reset();
		gameHistory1.Reset();
		historyViewBtn.interactable = false;
		currentOffset = 0;
		currentpageNumber = 1;
		historyloadingpanel.SetActive (true);

		string ntpTime = diff.TotalMilliseconds.ToString("####");
		string url =  "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username="+GameController.Instance.userName+"&game="+gameS.gameID+"&fromDate="+fromDate+"&toDate="+toDate+"&time="+ntpTime;
		Debug.Log (url);

		WWW www = new WWW(url);
		gameObject.SetActive (true);
		StartCoroutine(LoadData(www));
	}

	/// <summary>
	/// Shows the group bets of the selected ticket as rows in the bet details panel. When the panel
	/// is opened for an id not in the loaded history, it is hidden again.
	/// </summary>
	public void OnDetailsClicked()
	{
		betDetailsPanel.SetActive (true);
		ClearGameHistory (betDetailsConstant);
		GameUtil.GameHistory selected = null;
		foreach (GameUtil.GameHistory gHis in GameController.Instance.gameHistory) 
		{
			if (gHis.ticketId == int.Parse(selectedTicket)) 
			{
				selected = gHis; 
			}
		}
		if (selected == null)
		{
			betDetailsPanel.SetActive (false);
			return;
		}
		int yIndex = 0;
		Vector2 cellSize = new Vector2 (betDetailsConstant.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta.x, 50);

		List<GameObject> instatntiatedBets = new List<GameObject>();
		Debug.Log (selected.GroupBs.Count + " group bets");
		// Height reserves 60 units for every bet in all four lists, though only group bets get
		// rows below.
		float contentHeight = (selected.BetS.Count * 60) + (selected.BetD.Count * 60) + (selected.BetT.Count * 60) + (selected.GroupBs.Count * 60);
		betDetailsConstant.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (cellSize.x, contentHeight);
		betDetailsConstant.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().localPosition = new Vector3 (0, 0, 0);

		foreach (GameUtil.GroupBets bet in selected.GroupBs) 
		{
			GameObject tempBet = Instantiate(betDetailsPrefab);
			tempBet.transform.SetParent (betDetailsConstant.transform.GetChild (0).GetChild (0), false);

			string luckyresult = (JJResultProcess(bet.seatNo));
			tempBet.transform.GetChild (0).GetComponent<Text> ().text = luckyresult; 
			tempBet.transform.GetChild (1).GetComponent<Text> ().text = bet.chips.ToString();
			tempBet.transform.GetChild (2).GetComponent<Text> ().text = bet.prize.ToString ();

			tempBet.name = bet.seatNo+"D";
			instatntiatedBets.Add (tempBet);

			tempBet.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
			// Rows stack downward with a 10 unit gap and a 20 unit top margin. With a 50 unit
			// prefab, row 0 sits at y -20 and row 1 at y -80.
			tempBet.transform.localPosition = new Vector3 (322, -((yIndex * tempBet.GetComponent<RectTransform> ().sizeDelta.y) + (yIndex * 10) + 20), 0);
			yIndex++;
		}
	}

	/// <summary>
	/// Turns a two-character seat code into a card label: the first digit 0/1/2 gives J/Q/K and the
	/// second 0–3 gives H/S/D/C. For example, "13" becomes "QC". Any other length gives an empty
	/// string, and an unmatched digit drops that half of the label.
	/// </summary>
	private string JJResultProcess(string resultData) 
	{
		string currentLucky = string.Empty;
		string luckyNoText = string.Empty;

		if(resultData.Length == 2) 
		{
			switch(resultData.Substring (0, 1)) 
			{
			case "0": currentLucky = "J"; break;
			case "1": currentLucky = "Q"; break;
			case "2": currentLucky = "K"; break;
			}

			switch(resultData.Substring (1, 1)) 
			{
			case "0": luckyNoText = "H"; break;
			case "1": luckyNoText = "S"; break;
			case "2": luckyNoText = "D"; break;
			case "3": luckyNoText = "C"; break;
			}

		} 

		return currentLucky + luckyNoText;
	}

	#region GH Press
	/// <summary>
	/// Decides which row actions apply to the ticket just picked. Details are always enabled for a
	/// known ticket.
	/// </summary>
	internal void GHClicked(string ticket)
	{
		selectedTicket = ticket;
		if (ticket != string.Empty && ticket != null) 
		{
			GameController gameController = GameController.Instance;
			foreach (GameUtil.GameHistory gHis in gameController.gameHistory) 
			{
				if (gHis.ticketId == int.Parse(ticket)) 
				{
					detailsButton.interactable = true;
					// Default rule: with no lucky number the spin is unresolved, so only cancel is
					// offered. Once a result exists, neither claim nor cancel is.
					if (gHis.luckyNo == string.Empty) 
					{
						claimButton.interactable = false;
						cancelButton.interactable = true;
					} 
					else 
					{
						claimButton.interactable = false;
						cancelButton.interactable = false;
					}


					// A winning ticket that is unclaimed and not cancelled overrides the default
					// and offers claim only.
					if (gHis.winChips > 0 && gHis.claimed == false && gHis.cancelled == false) 
					{
						claimButton.interactable = true;
						cancelButton.interactable = false;
					}
					else if (gHis.winChips > 0 && gHis.claimed == true && gHis.cancelled == false) 
					{
						claimButton.interactable = false;
						cancelButton.interactable = false;
					}

				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Runs a history search for the dates picked in the two calendars, starting again at page 1,
	/// offset 0. The first child of each calendar is hidden before the request.
	/// </summary>
	public void ViewHistoryClicked()
	{
		//Sound
		gameS.PlayMusic(Music.INFO_BTN);

		//activate ones updated
		historyViewBtn.interactable = false;
		currentOffset = 0;
		currentpageNumber = 1;
		historyloadingpanel.SetActive (true);
		gameHistory0.transform.GetChild (0).gameObject.SetActive (false);
		gameHistory1.transform.GetChild (0).gameObject.SetActive (false);

		string fromDate = gameHistory0.date;
		string toDate = gameHistory1.date;

		//for ntp
		System.DateTime baseDate = new System.DateTime (1970, 1, 1);
		System.DateTime today = new System.DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day); // Use current time
		System.TimeSpan diff = today - baseDate;

		string ntpTime = diff.TotalMilliseconds.ToString("####");
		string url =  "http://203.0.113.10/SS/SS_API/api/printerGameResult.php?username="+GameController.Instance.userName+"&game="+gameS.gameID+"&fromDate="+fromDate+"&toDate="+toDate+"&time="+ntpTime;
		WWW www = new WWW(url);

		StartCoroutine (LoadData (www));
	}

	private void OnResultClicked()
	{
		//Sound
		gameS.PlayMusic(Music.CHIPS);

		EnablePanel (PanelState.RESULT, true);
	}

	private void OnRuleClicked()
	{
		//Sound
		gameS.PlayMusic(Music.CHIPS);

		EnablePanel (PanelState.RULES, true);
	}

	private void OnReportClicked()
	{
		//Sound
		gameS.PlayMusic(Music.CHIPS);

		// Opens the report tab and asks for today's summary. Today's midnight in milliseconds is
		// used as both fromDate and toDate.
		EnablePanel (PanelState.REPORT, true);
		reportloadingpanel.SetActive (true);

		//ntp
		System.DateTime baseDate = new System.DateTime (1970, 1, 1);
		System.DateTime today = new System.DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day); // Use current time
		System.TimeSpan diff = today - baseDate;

		string fromDate = diff.TotalMilliseconds.ToString("####");
		string toDate = diff.TotalMilliseconds.ToString("####");

		string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;
		WWW www = new WWW (url);
		gameObject.SetActive (true);
		StartCoroutine (LoadReportData (www));
	}

	/// <summary>
	/// Runs a report search for the chosen calendar dates. View and print stay disabled until
	/// LoadReportData finishes, whether it succeeds or fails.
	/// </summary>
	public void OnViewReportPressed()
	{
		//Sound
		gameS.PlayMusic(Music.INFO_BTN);

		//activate ones updated
		reportViewBtn.interactable = false;
		reportPrintBtn.interactable = false;
		reportCalender0.transform.GetChild (0).gameObject.SetActive (false);
		reportCalender1.transform.GetChild (0).gameObject.SetActive (false);

		string fromDate = reportCalender0.date;
		string toDate = reportCalender1.date;

		string url = "http://203.0.113.10/SS/SS_API/api/playerGames.php?username=" + GameController.Instance.userName + "&fromDate=" + fromDate + "&toDate=" + toDate;

		WWW www = new WWW (url);
		StartCoroutine (LoadReportData (www));
	}

	private void OnPrintReport()
	{
		// Printing needs a summary already rendered by PopulateReport. The dates come from dateM
		// rather than date, so the printed range can be formatted differently from the request.
		if (reportObject != null) {

			string fromDate = reportCalender0.dateM;
			string toDate = reportCalender1.dateM;

			UIManager uiManager = UIManager.Instance;
			string printData = "      RETAILER SALE REPORT";
			printData += "\nRetailer Name : " + GameController.Instance.userName + "";
			printData += "\nFrom Date : " + fromDate + "";
			printData += "\nTo Date : " + toDate + "";
			printData += "\nSale Point : " + reportObject.playChips + "";
			printData += "\nWin Point : " + reportObject.wonChips + "";
			printData += "\nClaim Point : " + reportObject.claimedChips + "";
			printData += "\nCommi Point : " + reportObject.stockezPoint + "";
			printData += "\nNTP Point : " + reportObject.ntpPoint + "";
			printData += "\n";

			uiManager.printJob.CreateReportData (
				"              For Amusement Only\n       JEETO\n" + printData);
		}
	}

	/// <summary>
	/// Polls the request once per frame until it finishes. On a network error it restores the
	/// buttons and hides the loader without touching the current report.
	/// </summary>
	IEnumerator LoadReportData(WWW url)
	{
		Debug.Log(url.url);
		while(!url.isDone)
		{
			yield return null;
		}


		if (!string.IsNullOrEmpty (url.error))
		{
			reportViewBtn.interactable = true;
			reportPrintBtn.interactable = true;
			reportloadingpanel.SetActive (false);
			yield break;
		}

		//Parse JSON
		var json = jsonData(url);
		JsonData data = JsonMapper.ToObject(json);
		reportHistory.Clear ();

		// The summary row is stamped with today's local date in dd-MM-yyyy form, whatever range
		// was requested.
		string date = System.DateTime.Now.ToString ("dd-MM-yyyy");
		// These four fields are cast straight to int, so the reply must send them as whole
		// numbers; the two point fields below accept either a double or an int.
		double pChips = (int)data ["playedChips"];
		double wChips = (int)data ["winChips"];
		double claim = (int)data ["claimedChips"];
		double unclaim = (int)data ["unClaimedChips"];
		double sPoints = data ["stokezPoints"].IsDouble ? (double)data ["stokezPoints"] : (int)data ["stokezPoints"];
		double ntp = data ["ntp"].IsDouble ? (double)data ["ntp"] : (int)data ["ntp"];

		reportHistory.Add(new GameUtil.ReportObject(date, pChips, wChips, claim, unclaim, sPoints, ntp));

		PrepareReport ();
		//activate ones updated
		reportViewBtn.interactable = true;
		reportPrintBtn.interactable = true;
	}

	private void PrepareReport()
	{
		ClearReportObjects( reportCont );
		PopulateReport( reportHistory );
	}
	#region ReportLoading

	/// <summary>
	/// Destroys all the children of the report container...
	/// </summary>
	/// <param name="reportContainer">Report container.</param>
	private void ClearReportObjects(GameObject reportContainer)
	{
		foreach(Transform child in reportContainer.transform.GetChild(0).GetChild(0))
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Populate the report container with report prefabs.
	/// </summary>
	/// <param name="reportList">Report list.</param>
	private void PopulateReport( List<GameUtil.ReportObject> reportList )
	{
		// Rows use the prefab's own height. The content grows by that height plus 10 per row, for
		// example 60 for one 50 unit row.
		Vector2 cellSize = new Vector2 (reportCont.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta.x, reportPrefab.GetComponent<RectTransform> ().sizeDelta.y);

		Debug.Log("count: "+reportList.Count);
		reportCont.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2(cellSize.x, (cellSize.y + 10) * reportList.Count );

		GameObject temp;
		foreach (GameUtil.ReportObject rObject in reportList) 
		{
			temp = Instantiate(reportPrefab);
			temp.transform.SetParent(reportCont.transform.GetChild(0).GetChild(0), false); 

			reportObject = rObject;
			temp.GetComponent<ReportItem_JJ>().UpdateReport(rObject);
		}

		reportloadingpanel.SetActive (false);
	}
	#endregion


	/// <summary>
	/// Waits for the history reply, then refills GameController.Instance.gameHistory, recomputes
	/// paging and redraws the list. On an error it only releases the view button, blocker and
	/// loader, leaving the old rows in place.
	/// </summary>
	IEnumerator LoadData(WWW url)
	{
		while(!url.isDone)
		{
			yield return null;
		}

		if (!string.IsNullOrEmpty (url.error))
		{
			historyViewBtn.interactable = true;
			hisPageControl.EnableBlocker (false);
			historyloadingpanel.SetActive (false);
			yield break;
		}

		//for Dev
		var json = jsonData(url);
		JsonData data = JsonMapper.ToObject(json);
		// The shared history list is emptied before parsing, so claim, cancel and details only see
		// tickets from this page.
		GameController.Instance.gameHistory.Clear();
		totalCurrentEntry = 0;
		JsonData tickets = data ["data"];
		int totalEntrys = (int)data ["totalCount"];
		totalPages = 0;

		Debug.Log(totalEntrys + " total entrys");

		// Counts 100-entry pages, rounding up. For example, 250 entries gives 3 pages: 150 remain
		// after the first, 50 after the second, and the remainder adds the third. Zero entries
		// gives 0 pages.
		for(int i=0;;i++)
		{
			if(totalEntrys > 100)
			{
				totalPages++;
				totalEntrys-=100;
			}
			else
			{
				if(totalEntrys > 0) totalPages++;
				break;
			}
		}

		for(int i = 0; i < tickets.Count; i++)
		{//save data
			GameController.Instance.gameHistory.Add (parseGameHis (tickets [i]));
		}
		// Pager buttons follow the page position when more than one ticket is loaded. For example,
		// page 1 of 3 disables back and enables forward, and the last page of several does the
		// reverse.
		if (GameController.Instance.gameHistory.Count > 1) {
			if (currentpageNumber == 1 && totalPages > 1) {
				hisPageControl.decreaseBtn.interactable = false;
				hisPageControl.increaseBtn.interactable = true;
			} else if (currentpageNumber == 1 && currentpageNumber == totalPages) {
				hisPageControl.decreaseBtn.interactable = false;
				hisPageControl.increaseBtn.interactable = false;
			} else if (currentpageNumber == totalPages && currentpageNumber > 1) {
				hisPageControl.decreaseBtn.interactable = true;
				hisPageControl.increaseBtn.interactable = false;
			} else {
				hisPageControl.decreaseBtn.interactable = true;
				hisPageControl.increaseBtn.interactable = true;
			}
		} else {
			hisPageControl.decreaseBtn.interactable = false;
			hisPageControl.increaseBtn.interactable = false;
			hisPageControl.pageNumberTxt.text = "0";
		}
		hisPageControl.pageNumberTxt.text = currentpageNumber.ToString ();

		hisPageControl.EnableBlocker (false);
		//Add to slot -
		PrepareGameHistory();
	}

	/// <summary>
	/// Builds one GameHistory from a ticket's JSON. Integer fields are cast directly, and the point
	/// and prize fields accept either a double or an int.
	/// </summary>
	private GameUtil.GameHistory parseGameHis(JsonData data)
	{
		int tId = (int)data ["ticketId"];
		int pchips = (int)data ["playedChips"];
		int wchips = (int)data ["winChips"];
		bool claimed = (bool)data ["claimed"];
		int gId = (int)data["gameId"];
		int bonusSpinVal = (int)data ["bonusSpinVal"];
		string luckyNo = (string)data ["luckyNo"];
		double sPoint = (data ["stokezPoints"].IsDouble) ? (double)data ["stokezPoints"] : (int)data ["stokezPoints"];
		string stime = (string)data["spinTime"];
		string tktime = (string)data["ticketTime"];
		bool cancel = (bool)data["cancelled"];

		List<GameUtil.Bets> bets = new List<GameUtil.Bets>();
		List<GameUtil.Bets> betD = new List<GameUtil.Bets>();
		List<GameUtil.Bets> betT = new List<GameUtil.Bets>();

		string gid = gId.ToString ();

		for(int i = 0; i < data["bets"].Count; i++)
		{
			string seatNo = (string)data["bets"][i]["seatNo"];
			int chips = (int)data ["bets"] [i] ["chips"];
			double prize = data ["bets"] [i] ["prize"].IsDouble ? (double)data ["bets"] [i] ["prize"] : (int)data ["bets"] [i] ["prize"];

			Bets bet = new Bets (seatNo, chips, prize);
			// Bets are sorted into three lists by seat code length (1, 2 or 3 characters). Codes
			// of any other length are dropped.
			if(seatNo.Length == 1)
			{
				bets.Add (bet);
			}
			else if(seatNo.Length == 2)
			{
				betD.Add (bet);
			}
			else if(seatNo.Length == 3)
			{
				betT.Add (bet);
			}
		}
		// Each list is ordered by string comparison of seatNo, so "10" comes before "2".
		bets.Sort (delegate(Bets x, Bets y) {		return x.seatNo.CompareTo (y.seatNo);		} );
		betD.Sort (delegate(Bets x, Bets y) {		return x.seatNo.CompareTo (y.seatNo);		} );
		betT.Sort (delegate(Bets x, Bets y) {		return x.seatNo.CompareTo (y.seatNo);		} );

		List<GroupBets> gbets = new List<GroupBets>();
		//Save group bets
		for(int i = 0; i < data["groupBets"].Count; i++)
		{
			string groupNo = (string)data["groupBets"][i]["group"];
			string seatNo = (string)data["groupBets"][i]["seatNo"];
			int chips = (int)data ["groupBets"] [i] ["chips"];
			double prize = data ["groupBets"] [i] ["prize"].IsDouble ? (double)data ["groupBets"] [i] ["prize"] : (int)data ["groupBets"] [i] ["prize"];
			GroupBets groupBet = new GroupBets (groupNo, seatNo, chips, prize);
			gbets.Add (groupBet);
		}
		// gameId is passed on as its string form, which is what ClaimTicket and DeleteTicket
		// compare against spinID.
		return new GameUtil.GameHistory(pchips, wchips, gid, claimed, tId, bets, betD, betT, luckyNo, bonusSpinVal, stime, tktime, cancel, sPoint, gbets);
	}
	#region GameHistoryLoading

	/// <summary>
	/// Destroys all the children of GameHistoryContainer...
	/// </summary>
	/// <param name="gameHistoryContainer">Game history container.</param>
	private void ClearGameHistory(GameObject gameHistoryContainer)
	{
		// Destroy takes effect at the end of the frame, so the old rows still exist while the new
		// ones are being added.
		foreach(Transform child in gameHistoryContainer.transform.GetChild(0).GetChild(0))
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Prepares the game history.. Separate class cos will be shared with the result panel and history panel to use
	/// </summary>
	private void PrepareGameHistory()
	{
		ClearGameHistory( gameHistoryCont );
		GameController gameController = GameController.Instance;

		PopulateGameHistory( gameController.gameHistory );
	}

	/// <summary>
	/// Populate the array of GameHistory objects with history pref.
	/// </summary>
	/// <param name="gameHistoryList">Game history list.</param>
	private void PopulateGameHistory(List<GameUtil.GameHistory> gameHistoryList)
	{
		historyViewBtn.interactable = true;

		int serial = 0;
		int totalPlay = 0;
		int totalWin = 0;
		int totalend = 0;
		//1 Pallette Containter
		Vector2 cellSize = new Vector2 (gameHistoryCont.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta.x, 50);

		Debug.Log("count: "+gameHistoryList.Count);
		// Content height is 60 units per ticket: the fixed 50 unit cell plus a 10 unit gap.
		gameHistoryCont.transform.GetChild (0).GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2(cellSize.x, (cellSize.y * gameHistoryList.Count + (gameHistoryList.Count * 10)) );

		GameObject temp;
		foreach (GameUtil.GameHistory gH in gameHistoryList) 
		{
			temp = Instantiate(historyPrefab);
			temp.transform.SetParent(gameHistoryCont.transform.GetChild(0).GetChild(0), false); 

			// Rows are numbered from 1 within the loaded page, not across pages.
			temp.GetComponent<HistoryItem_JJ> ().UpdateHistory (serial + 1, gH);

			totalPlay += gH.playedChips;
			totalWin += gH.winChips;
			// The end figure is played minus won. For example, 100 played and 30 won adds 70; a
			// big win makes it negative.
			int end = gH.playedChips - gH.winChips;
			totalend += end;

			temp.name = gH.ticketId + "H";
			temp.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			// Rows are placed at x 50 and step down by the prefab height plus 10, starting at y 0.
			temp.transform.localPosition = new Vector3(50, -((serial * temp.GetComponent<RectTransform>().sizeDelta.y) + (serial * 10)), 0);
			serial++;
		}

		// Each total label is optional. Unity's object check skips a label that is unassigned or
		// destroyed.
		if(playTotalT)
		{
			playTotalT.text = totalPlay.ToString();
		}

		if(wonTotalT)
		{
			wonTotalT.text = totalWin.ToString();
		}

		if(endPTotalT)
		{
			endPTotalT.text = totalend.ToString();
		}


		historyloadingpanel.SetActive (false);
	}
	#endregion

	private string jsonData(WWW url)
	{
		if(url.isDone)
		{
			return url.text;
		}

		return "not loaded";
	}

	/// <summary>
	/// Hides every tab and the bet details panel and greys every tab button first. Then it shows
	/// only the requested tab with the highlighted sprite, so only one tab is ever visible.
	/// </summary>
	private void EnablePanel(PanelState panelState, bool enable)
	{
		historyPanel.SetActive (false);
		resultPanel.SetActive (false);
		rulesPanel.SetActive (false);
		reportPanel.SetActive (false);
		betDetailsPanel.SetActive (false);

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
	/// Turning the panel on always lands on the history tab with today's tickets, through
	/// OnHistoryClicked.
	/// </summary>
	internal void EnablePanel(bool enable)
	{
		gameObject.SetActive (enable);

		if (enable) {
			OnHistoryClicked ();
		}
	}
}
