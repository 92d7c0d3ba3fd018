/*
 * Each seat passes the player's actions to the GameTC above it and only redraws itself when the
 * game reports back. InitButton must run before typed amounts work, because it adds the seat to
 * GameTC.betButtons and wires the amount field. Clicks and typed amounts send requests through
 * GameTC. Its answers arrive as ValueUpdates or OnUndo, which record the new total in betHistory
 * and redraw the seat's text and sprite.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUtil;

/// <summary>
/// A seat of the single, double or triple board. Left click places the selected chip, right click
/// takes the last one back, a typed amount sets the seat's stake; hovering shows what the seat
/// pays. Each seat registers itself with the game and opens the Bet, Clear and Double buttons once
/// it holds chips.
/// </summary>
public class Button_TC : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool redBtn;
    public string seat;
    public Text valueTxt;
    public InputField amountField;
    internal BetHistory betHistory = new BetHistory();

    /// <summary>
    /// Looked up from the parents on every use, so a seat only works beneath a GameTC.
    /// </summary>
    private GameTC gameS { get { return GetComponentInParent<GameTC>(); } }

    /// <summary>
    /// Reset leaves the sprite as it is; Clear also puts the unselected sprite back.
    /// </summary>
    public void Reset()
    {
        betHistory.Reset();
        valueTxt.text = string.Empty;
        amountField.text = string.Empty;
        amountField.interactable = true;
    }

    public void InitButton()
    {
        GameTC.betButtons.Add(this);
        // Removing the listeners first keeps one OnAmountTyped call per edit, however often
        // InitButton runs.
        amountField.onEndEdit.RemoveAllListeners();
        amountField.onEndEdit.AddListener(OnAmountTyped);
    }

    public void DisableInputField()
    {
        amountField.interactable = false;
    }

    public void ValueUpdates(int total)
    {
        betHistory.Record(total);
        ShowChips(total);
        // A total of zero only redraws the seat; it never closes the game buttons.
        if (total > 0)
        {
            gameS.EnableGameButtons(ButtonType.BET, true);
            gameS.EnableGameButtons(ButtonType.CLEAR, true);
            gameS.EnableGameButtons(ButtonType.DOUBLE, true);
            gameS.SwitchDoubleBtn(true);
        }
    }

    public void OnUndo(int netChips)
    {
        betHistory.Undo(netChips);
        ShowChips(netChips);
    }

    public void Clear()
    {
        Reset();
        GetComponent<Image>().sprite = redBtn ? gameS.redImg : gameS.greenImg;
    }

    void ShowChips(int total)
    {
        valueTxt.text = total > 0 ? total.ToString() : string.Empty;
        if (total > 0)
            GetComponent<Image>().sprite = redBtn ? gameS.redSelectedImg : gameS.greenSelectedImg;
        else
            GetComponent<Image>().sprite = redBtn ? gameS.redImg : gameS.greenImg;
    }

    void OnAmountTyped(string text)
    {
        int amount;
        // Text that is not a whole number above zero, such as 0, -5 or abc, sends nothing.
        if (int.TryParse(text, out amount) && amount > 0)
        {
            gameS.PlayMusic(Music.CHIPS);
            gameS.SendBetRequest(seat, amount, gameS.OnError);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            gameS.PlayMusic(Music.UNDO);
            // Right click asks to take back the last recorded amount; on an empty history
            // LastOrDefault gives the element type's default.
            gameS.SendClearSingleBetRequest(betHistory.LastOrDefault(), seat);
        }
        else
        {
            gameS.PlayMusic(Music.CHIPS);
            gameS.SendBetRequest(seat, gameS.OnError);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The length of the seat code picks its price, so a seat whose length has no price shows
        // no box.
        if (!Aptitude.GameController.Instance.betPriceMap.ContainsKey(seat.Length))
            return;
        GameObject info = seat.Length == 3 ? gameS.betSlotInfoRUI : gameS.betSlotInfoUI;
        int stake = gameS.seatBetDict.ContainsKey(seat) ? gameS.seatBetDict[seat] : 0;
        info.transform.Find("NumberTxt").GetComponent<Text>().text = seat;
        info.transform.Find("PlayForTxt").GetComponent<Text>().text = stake.ToString();
        // The win is the stake times the price for the seat's length: a stake of 10 at a price of
        // 9 shows 90.
        info.transform.Find("WinTxt").GetComponent<Text>().text = (stake * Aptitude.GameController.Instance.betPriceMap[seat.Length]).ToString();
        // Three-character seats use the R box, placed 20 units to the left; the others use the
        // plain box 20 units to the right; both sit 40 units up.
        info.transform.position = transform.position + new Vector3(seat.Length == 3 ? -20 : 20, 40, 0);
        info.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Both boxes are hidden, whichever one was shown.
        gameS.betSlotInfoUI.SetActive(false);
        gameS.betSlotInfoRUI.SetActive(false);
    }
}
