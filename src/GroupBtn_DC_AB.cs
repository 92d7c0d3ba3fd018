/*
 * Lets players place, undo and inspect bets on a whole row or column of ten two-digit seats
 * (00–99) with one button. A left click asks the game to bet across the group and shows the alert
 * box beside this button if the bet is rejected. A right click gathers the latest bet on each seat
 * in the group and sends them as one undo request. Hovering shows the group's total play in a
 * shared info box. The static groupBetBtn remembers the last hovered button, so RefreshInfoUI can
 * update that box later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GroupBtn_DC_AB : MonoBehaviour, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler
{
    /// <summary>
    /// Looked up in the parent hierarchy on every access, so the button must sit under a GameDC_AB
    /// object.
    /// </summary>
    private GameDC_AB gameS { get { return GetComponentInParent<GameDC_AB>(); } }

    public enum ButtonStateG
    {
        ENABLE,
        DISABLE
    }

    /// <summary>
    /// True makes the group a row, the seats whose tens digit is seatName; false makes it a column,
    /// the seats whose units digit is seatName.
    /// </summary>
    public bool rowBtn;

    /// <summary>
    /// The last button the pointer entered; RefreshInfoUI reads totals from it, so a hover must
    /// have set it before that call.
    /// </summary>
    public static GroupBtn_DC_AB groupBetBtn;

    public string seatName;


    public Sprite enableSprite;
    public Sprite disableSprite;

    public void UpdateState(ButtonStateG buttonState)
    {
        switch (buttonState)
        {
            case ButtonStateG.ENABLE:
                GetComponent<Image>().sprite = enableSprite;
                break;
            case ButtonStateG.DISABLE:
                GetComponent<Image>().sprite = disableSprite;
                break;
        }
    }

    #region Updated Logic

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(BtnClick);
        // The group digit is the second character of the GameObject name, so the name needs at
        // least two characters; a name like "x3" gives "3".
        seatName = gameObject.name.Substring(1, 1);
        transform.GetChild(1).gameObject.SetActive(false);

    }

    public void BtnClick()
    {
        gameS.PlayMusic(GameUtil.Music.BUTTON);
        // OnError is passed as the callback, so a rejected bet shows the alert box next to this
        // button.
        gameS.SendBetArrayRequest(rowBtn, seatName, OnError);

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a right click undoes. It collects the most recent bet amount on each betted seat in
        // the group and sends them all in one request.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            gameS.PlayMusic(GameUtil.Music.UNDO);

            Dictionary<string, int> betValues = new Dictionary<string, int>();

            string seatNum = null;

            for (int i = 0; i < 10; i++)
            {
                if (rowBtn)
                {
                    // Row seat: seatName 3 with i 4 gives 34, formatted "34"; i 0 gives "30".
                    seatNum = (i + (int.Parse(seatName) * 10)).ToString("D2");
                }
                else
                {
                    // Column seat: seatName 3 with i 4 gives 43; seatName 0 with i 0 gives "00",
                    // so D2 keeps the leading zero that the seat keys use.
                    seatNum = ((i * 10) + int.Parse(seatName)).ToString("D2");
                }

                if (gameS.seatBetDict.ContainsKey(seatNum))
                {
                    Button_DC_AB seat = null;

                    if (GameObject.Find(seatNum).GetComponent<Button_DC_AB>())
                    {
                        seat = GameObject.Find(seatNum).GetComponent<Button_DC_AB>();
                    }

                    // LastOrDefault yields 0 when the seat has no history; the ten seat numbers
                    // are distinct, so Add never meets a duplicate key.
                    int betAmt = seat.betHistory.LastOrDefault();

                    betValues.Add(seatNum, betAmt);
                }
            }

            gameS.SendUndoGroupBetRequest(betValues);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Vector3 betInfoPoint = new Vector3(20, 40, 0);
        var winBox = GameDC_AB.totalPlayInfoRUI;

        // While the insufficient-balance alert is showing, the total box stays hidden and
        // groupBetBtn is left unchanged.
        if (gameS.insuffBalanceBox.activeSelf)
        {
            winBox.SetActive(false);
            return;
        }

        int totalPlay = GetTotalPlay();

        // Set before the null check, so RefreshInfoUI follows this button even when no info box
        // exists.
        groupBetBtn = this;

        if (winBox == null)
        {
            return;
        }

        // The total is shown only when a bet price exists for two-digit seats.
        if (Aptitude.GameController.Instance.betPriceMap.ContainsKey(2))
        {
            winBox.transform.Find("WinTxt").GetComponent<Text>().text = totalPlay.ToString();
            winBox.SetActive(true);
            // The box sits 20 units right of and 40 units above the button.
            winBox.transform.position = transform.position + betInfoPoint;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        var winBox = GameDC_AB.totalPlayInfoRUI;

        if (winBox == null)
        {
            return;
        }

        winBox.SetActive(false);

        var alertBox = gameS.insuffBalanceBox;

        if (alertBox == null)
        {
            return;
        }

        alertBox.transform.position = transform.position;
        alertBox.SetActive(false);
    }

    public void OnError(Exception e)
    {
        var winBox = GameDC_AB.totalPlayInfoRUI;

        var alertBox = gameS.insuffBalanceBox;
        Vector3 alertInfoPoint = new Vector3(0.5f, 0.5f, 0);

        // The alert sits half a unit right of and above the button and is shown for any error. Its
        // text changes only for the two known exception types; otherwise it keeps its previous
        // message.
        alertBox.transform.position = transform.position + alertInfoPoint;

        alertBox.SetActive(true);
        winBox.SetActive(false);

        if (e is GameUtil.NotEnoughCoinsException)
        {
            gameS.UpdateStatusMsg(Constants_DC_AB.NOT_ENOUGH_POINTS);
            alertBox.transform.GetChild(0).GetComponent<Text>().text = Constants_DC_AB.NOT_ENOUGH_POINTS;
        }

        if (e is GameUtil.MaxLimitReachedException)
        {
            gameS.UpdateStatusMsg(Constants_DC_AB.MAX_LIMIT_REACHED);
            alertBox.transform.GetChild(0).GetComponent<Text>().text = Constants_DC_AB.MAX_LIMIT_REACHED;
        }
    }

    #endregion

    static public void RefreshInfoUI()
    {
        var winBox = GameDC_AB.totalPlayInfoRUI;
        if (winBox != null && winBox.activeSelf)
        {
            // Recomputes from the last hovered button, so the box tracks bet changes while it
            // stays open.
            int totalPlay = groupBetBtn.GetTotalPlay();
            winBox.transform.Find("WinTxt").GetComponent<Text>().text = totalPlay.ToString();
        }
    }

    /// <summary>
    /// Sums seatBetDict over the group's ten seats, numbered as in OnPointerClick; seats with no
    /// entry add nothing, so an empty group gives 0.
    /// </summary>
    public int GetTotalPlay()
    {
        var chips = 0;

        string seatNum;

        for (int i = 0; i < 10; i++)
        {

            seatNum = null;

            if (rowBtn)
            {
                seatNum = (i + (Convert.ToInt32(seatName) * 10)).ToString("D2");
            }
            else
            {
                seatNum = ((i * 10) + Convert.ToInt32(seatName)).ToString("D2");
            }

            if (gameS.seatBetDict.ContainsKey(seatNum))
            {
                chips += gameS.seatBetDict[seatNum];
            }

        }

        return chips;
    }
}
