using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUtil;

/// <summary>
/// A seat of the Andar, Bahar or Double board. Its slot prefab holds the result mark (child 0), the
/// number (child 1), the stake (child 2) and the typed-amount field (child 3). Left click places
/// the selected chip, right click takes the last one back, a typed amount sets the stake. Each seat
/// registers itself with the game and opens the Bet, Clear, Double and Triple buttons once it
/// holds chips.
/// </summary>
public class Button_DC_AB : MonoBehaviour, IPointerClickHandler
{
    public enum ButtonSection { ANDAR, BAHAR, DOUBLE }

    public ButtonSection buttonSection;
    public string seat;
    public bool redBtn;
    internal BetHistory betHistory = new BetHistory();

    private GameDC_AB gameS { get { return GetComponentInParent<GameDC_AB>(); } }

    InputField amountField { get { return transform.GetChild(3).GetComponent<InputField>(); } }

    public void InitButton()
    {
        GameDC_AB.betButtons.Add(this);
        amountField.name = "amountField";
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
            gameS.EnableGameButtons(ButtonType.TRIPLE, true);
        }
    }

    public void OnUndo(int netChips)
    {
        betHistory.Undo(netChips);
        ShowChips(netChips);
    }

    /// <summary>
    /// Empties the seat and takes back what the last result left on it.
    /// </summary>
    public void Clear()
    {
        betHistory.Reset();
        ShowChips(0);
        GetComponent<Animator>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        if (buttonSection == ButtonSection.DOUBLE)
        {
            transform.GetChild(1).GetComponent<Text>().color = redBtn ? new Color32(255, 0, 255, 255) : new Color32(50, 200, 50, 255);
        }
        amountField.text = string.Empty;
        amountField.interactable = true;
    }

    void ShowChips(int total)
    {
        transform.GetChild(2).GetComponent<Text>().text = total > 0 ? total.ToString() : string.Empty;
        GetComponent<Image>().sprite = SeatSprite(total > 0);
    }

    Sprite SeatSprite(bool selected)
    {
        switch (buttonSection)
        {
            case ButtonSection.ANDAR: return selected ? gameS.andarSelectedImg : gameS.andarImg;
            case ButtonSection.BAHAR: return selected ? gameS.baharSelectedImg : gameS.baharImg;
            default: return redBtn ? (selected ? gameS.redSelectedImg : gameS.redImg) : (selected ? gameS.greenSelectedImg : gameS.greenImg);
        }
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
