/*
 * A Unity UI button that stands for a whole row or column of ten bet numbers, in either the
 * two-digit (DOUBLE) or three-digit (TRIPLE) section. A left click goes through the Button
 * listener to the parent GameTC as a group bet request, with OnError as the failure callback. A
 * right click gathers the last bet level of every number in the group that has a bet and sends one
 * undo request. Hovering shows a shared info panel with the group's summed bets, and the static
 * groupBetBtn lets RefreshInfoUI recompute that panel later. The number-building formula appears
 * in both OnPointerClick and GetTotalPlay, and the two copies must stay identical.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;
using Aptitude;

public class GroupBtn_TC : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler {
	public bool rowBtn;
	public enum Section{DOUBLE,TRIPLE};  
	public Section section;
	/// <summary>
	/// Set only by OnPointerEnter, so RefreshInfoUI needs at least one hover to have happened
	/// before it is called.
	/// </summary>
	public static GroupBtn_TC groupBetBtn;
    public string seatName;
    /// <summary>
    /// Read from the parent's tripleTabManager on each access, so it always reflects the tab shown
    /// at the moment of the call.
    /// </summary>
    public int tab
    {
        get { return gameS.tripleTabManager.currentTab; }
    }
    /// <summary>
    /// Looked up with GetComponentInParent on every access; nothing is cached.
    /// </summary>
    private GameTC gameS{ get { return GetComponentInParent<GameTC>();} }  

	void Awake(){
        GetComponent<Button>().onClick.AddListener(BtnClick);
        // Takes the second character of the object's name. Both formulas later parse it as an int,
        // so that character must be a digit.
        seatName = gameObject.name.Substring(1, 1);
    }
    
    public void BtnClick(){
        gameS.PlayMusic(GameUtil.Music.BUTTON);
        // OnError is passed as the failure callback, so a rejected group bet shows the error box
        // next to this button.
        gameS.SendBetArrayRequest(section, rowBtn, tab, this.seatName, OnError);
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only right clicks undo; left clicks reach BtnClick through the Button onClick listener
        // instead.
        if(eventData.button == PointerEventData.InputButton.Right)
        {
            gameS.PlayMusic(GameUtil.Music.UNDO);
            Dictionary<string, int> postData = new Dictionary<string, int>();
            string numStr = null;
            for (int i = 0; i < 10;i++)
            {
                if(rowBtn)
                {
                    switch(section)
                    {
                        case Section.DOUBLE:
                            // For a row the seat digit is the tens place and i is the units, so
                            // seat 3 gives "30" to "39". D2 keeps seat 0 as "00" to "09".
                            numStr = (i + int.Parse(seatName) * 10).ToString("D2");
                            break;
                        case Section.TRIPLE:                            
                                int tabValue = 0;
                                // The tab adds a hundreds digit. For example, tab 2, seat 3 and i
                                // 4 give 200 + 34 = "234", while tab 0 gives "034" through D3
                                // padding.
                                if (tab != 0)
                                    tabValue = tab * 100;
                                numStr = (tabValue + (i + int.Parse(seatName) * 10)).ToString("D3");
                            break;
                    }
                }
                else
                {
                    switch (section)
                    {
                        case Section.DOUBLE:
                            // For a column the seat digit is the units and i is the tens, so seat
                            // 3 gives "03", "13", up to "93".
                            numStr = (i * 10 + int.Parse(seatName)).ToString("D2");
                            break;
                        case Section.TRIPLE:
                                int tabValue = 0;
                                if (tab != 0)
                                    tabValue = tab * 100;
                                numStr = (tabValue + (i * 10 + int.Parse(seatName))).ToString("D3");
                            break;
                    }
                }
                // Only numbers that already hold a bet in seatBetDict go into the undo request.
                if (gameS.seatBetDict.ContainsKey(numStr))
                {
                    Button_TC seatButton = null;

                        if (GameObject.Find(numStr).GetComponent<Button_TC>())
                    {
                        seatButton = GameObject.Find(numStr).GetComponent<Button_TC>();
                    }
                    // A three-digit number is looked up again under the tab whose id is its first
                    // digit. This replaces the global Find result with a child of that tab.
                    if(numStr.Length == 3)
                    {
                        int id = int.Parse(numStr.Substring(0, 1));
                        GameObject currentTab = gameS.tripleTabManager.GetTabById(id);
                        seatButton = currentTab.transform.Find(numStr).GetComponent<Button_TC>();
                    }

                    // LastOrDefault yields 0 when the history is empty. The ten numbers are
                    // distinct, so Add never meets a duplicate key.
                    int betLevel = seatButton.betHistory.LastOrDefault();
                        postData.Add(numStr, betLevel);
                }
            }
            // Sent even when no number in the group had a bet, in which case postData is empty.
            gameS.SendUndoGroupBetRequest(postData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // TRIPLE buttons use the right-side panel and a negative x offset, while DOUBLE buttons
        // use the left panel and a positive one.
        Vector3 posOffset = new Vector3(20f, 40f, 0f);
        GameObject go = GameTC.totalPlayInfoUI;
        if(section == Section.TRIPLE)
        {
            posOffset = new Vector3(-20f, 40f, 0f);
            go = GameTC.totalPlayInfoRUI;
        }

        // While the matching insufficient-balance box is visible, the info panel is hidden and not
        // shown.
        if ((section == Section.TRIPLE ? gameS.insuffBalanceBoxR : gameS.insuffBalanceBox).activeSelf)
        {
            go.SetActive(false);
            return;
        }

        int totalPlay = GetTotalPlay();
            

        if (go == null)
            return;
        // The panel appears only when betPriceMap holds key 2 for DOUBLE or key 3 for TRIPLE.
        int betLvl = (section == Section.DOUBLE) ? 2 : 3;

        if (GameController.Instance.betPriceMap.ContainsKey(betLvl))
        {
            go.transform.Find("WinTxt").GetComponent<Text>().text = totalPlay.ToString();
            go.SetActive(true);
            go.transform.position = transform.position + posOffset;
            // Remembered so RefreshInfoUI can recompute this button's total while its panel stays
            // open.
            groupBetBtn = this;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GameObject go = null;
        if (section == Section.DOUBLE)
        {
            go = GameTC.totalPlayInfoUI;
        }
        else if(section == Section.TRIPLE)
        {
            go = GameTC.totalPlayInfoRUI;
        }
        else
        {
            go = GameTC.totalPlayInfoRUI;
        }
        if(go == null)
            return;
        go.SetActive(false);

        // The error box is moved back onto this button and hidden, so it does not linger after the
        // pointer leaves.
        GameObject errGo = gameS.insuffBalanceBox;
        if (section == Section.TRIPLE)
        {
            errGo = gameS.insuffBalanceBoxR;
        }
        if (errGo == null)
            return;
        errGo.transform.position = transform.position;
        errGo.SetActive(false);
    }

    /// <summary>
    /// Shows the section's error box beside the button and hides the info panel. The text is set
    /// only for the two known exception types, so any other exception shows the box with whatever
    /// text it held before.
    /// </summary>
    public void OnError(Exception e)
    {
        GameObject go = GameTC.totalPlayInfoUI;
        GameObject errGo = gameS.insuffBalanceBox;
        Vector3 posOffset = new Vector3(20f, 40f, 0f);
        if(section == Section.TRIPLE)
        {
            posOffset = new Vector3(-20f, 40f, 0f);
            errGo = gameS.insuffBalanceBoxR;
            go = GameTC.totalPlayInfoRUI;
        }
        errGo.transform.position = transform.position + posOffset;
        errGo.SetActive(true);
        go.SetActive(false);

        if (e is GameUtil.NotEnoughCoinsException)
        {
            gameS.UpdateStatusMsg(Constants_TC.NOT_ENOUGH_POINTS);
            errGo.transform.GetChild(0).GetComponent<Text>().text = Constants_TC.NOT_ENOUGH_POINTS;
        }

        if (e is GameUtil.MaxLimitReachedException)
        {
            gameS.UpdateStatusMsg(Constants_TC.MAX_LIMIT_REACHED);
            errGo.transform.GetChild(0).GetComponent<Text>().text = Constants_TC.MAX_LIMIT_REACHED;
        }
    }

    /// <summary>
    /// Updates only while the panel is active, recomputing the total from the last hovered button's
    /// group.
    /// </summary>
    public static void RefreshInfoUI()
    {
       
        GameObject go = GameTC.totalPlayInfoUI;
        if (groupBetBtn.section == Section.TRIPLE)
        {
            go = GameTC.totalPlayInfoRUI;
        }
        if (go != null && go.activeSelf)
        {
            int totalPlay = groupBetBtn.GetTotalPlay();
            go.transform.Find("WinTxt").GetComponent<Text>().text = totalPlay.ToString();
        }
    }

    /// <summary>
    /// Sums the seatBetDict amounts of the same ten numbers that OnPointerClick builds. Numbers
    /// with no entry add nothing, so a group with no bets returns 0.
    /// </summary>
    public int GetTotalPlay()
    {
        int totalPlay = 0;
        string numStr = null;

        for (int i = 0; i < 10; i++)
        {
            // Reset on each pass so a number from an earlier iteration is never reused.
            numStr = null;         
            if (rowBtn)
            {
                if(section == Section.DOUBLE)
                    numStr = (i + Convert.ToInt32(seatName) * 10).ToString("D2");
                else if (section == Section.TRIPLE)
                {
                    int tabValue = 0;
                    if (tab != 0)
                        tabValue = tab * 100;
                    numStr = (tabValue + (i + Convert.ToInt32(seatName) * 10)).ToString("D3");
                }
            }
            else
            {
                if (section == Section.DOUBLE)
                    numStr = (i * 10 + Convert.ToInt32(seatName)).ToString("D2");
                else if (section == Section.TRIPLE)
                {
                    int tabValue = 0;
                    if (tab != 0)
                        tabValue = tab * 100;
                    numStr = (tabValue + (i * 10 + Convert.ToInt32(seatName))).ToString("D3");
                }
            }

            if (gameS.seatBetDict.ContainsKey(numStr))
            {
                totalPlay += gameS.seatBetDict[numStr];
            }
        }
        return totalPlay;
    }
}
