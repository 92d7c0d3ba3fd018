using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUtil;

/// <summary>
/// A card seat, named by its code (rank digit, suit digit). Left click places the selected chip,
/// right click takes the last one back; the stake shows on valueChipG, the chip the game puts on
/// the seat. Each seat registers itself with the game and opens the Bet, Clear and Double buttons
/// once it holds chips. Child 1 is the card's win animation.
/// </summary>
public class Button_JJ : MonoBehaviour, IPointerClickHandler
{
    public InputField amountField;
    public GameObject valueChipG;
    public string seat;
    public int groupBetCount;
    public List<string> parentName = new List<string>();
    public bool lastbetGroup;
    internal BetHistory betHistory = new BetHistory();

    private GameJJ gameS { get { return GetComponentInParent<GameJJ>(); } }

    public void Reset()
    {
        GetComponent<Image>().sprite = gameS.normalSprite;
        amountField.text = string.Empty;
        amountField.interactable = true;
    }

    public void InitButton()
    {
        seat = name;
        GameJJ.betButtons.Add(this);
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
    public void ValueUpdates(int total)
    {
        betHistory.Record(total);
        ShowChips(total);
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

    /// <summary>
    /// Hides the "Play" label once betting is closed; false shows it again.
    /// </summary>
    public void ClearPlay(bool hide)
    {
        valueChipG.transform.GetChild(1).gameObject.SetActive(!hide);
    }

    public void Clear()
    {
        groupBetCount = 0;
        parentName.Clear();
        lastbetGroup = false;
        betHistory.Reset();
        ShowChips(0);
        ClearPlay(false);
        Reset();
    }

    void ShowChips(int total)
    {
        valueChipG.GetComponent<Image>().enabled = total > 0;
        valueChipG.transform.GetChild(0).GetComponent<Text>().text = total > 0 ? total.ToString() : string.Empty;
        GetComponent<Image>().sprite = total > 0 ? gameS.betSprite : gameS.normalSprite;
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
