using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUtil;

/// <summary>
/// A seat 0-9. Left click places the selected chip, right click takes the last one back, a typed
/// amount sets the seat's stake. Each seat registers itself with the game and opens the Bet, Clear
/// and Double buttons once it holds chips.
/// </summary>
public class Button_STW : MonoBehaviour, IPointerClickHandler
{
    public bool redBtn;
    public string seat;
    public Text valueTxt;
    public InputField amountField;
    internal BetHistory betHistory = new BetHistory();

    private GameSTW gameS { get { return GetComponentInParent<GameSTW>(); } }

    public void Reset()
    {
        betHistory.Reset();
        valueTxt.text = string.Empty;
        amountField.text = string.Empty;
        amountField.interactable = true;
    }

    public void InitButton()
    {
        GameSTW.betButtons.Add(this);
        amountField.onEndEdit.RemoveAllListeners();
        amountField.onEndEdit.AddListener(OnAmountTyped);
    }

    public void DisableInputField()
    {
        amountField.interactable = false;
    }

    /// <summary>
    /// total is the seat's whole stake now; what it adds is kept for undo.
    /// </summary>
    public void ValueUpdates(int total, bool fromServer)
    {
        betHistory.Record(total);
        ShowChips(total);
        if (total > 0)
        {
            gameS.EnableGameButtons(ButtonType.BET, true);
            gameS.EnableGameButtons(ButtonType.CLEAR, true);
            gameS.EnableGameButtons(ButtonType.DOUBLE, true);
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
    }

    void ShowChips(int total)
    {
        valueTxt.text = total > 0 ? total.ToString() : string.Empty;
    }

    void OnAmountTyped(string text)
    {
        int amount;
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
            gameS.SendClearSingleBetRequest(betHistory.LastOrDefault(), seat);
        }
        else
        {
            gameS.PlayMusic(Music.CHIPS);
            gameS.SendBetRequest(seat, gameS.OnError);
        }
    }
}
