using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

/// <summary>
/// A random-bet button of the card board: a press replaces the board's chips with the selected
/// chip on totalButtons cards drawn at random, as many as the balance allows.
/// </summary>
[RequireComponent(typeof(Button))]
public class RandomButton_JJ : MonoBehaviour
{
    public int totalButtons;

    private GameJJ gameS { get { return GetComponentInParent<GameJJ>(); } }

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(RandBet);
    }

    void RandBet()
    {
        gameS.PlayMusic(GameUtil.Music.BUTTON);
        List<string> placed = gameS.seatBetDict.Keys.ToList();
        int placedChips = placed.Sum(seat => gameS.seatBetDict[seat]);
        int chip = gameS.betChipsController.curSelectedChip;
        List<string> cards = GameJJ.betButtons.Select(b => b.seat).ToList();
        ISFSArray bets = new SFSArray();
        while (bets.Count < totalButtons && cards.Count > 0 && (bets.Count + 1) * chip <= gameS.balance + placedChips)
        {
            string card = cards[Random.Range(0, cards.Count)];
            cards.Remove(card);
            SFSObject bet = new SFSObject();
            bet.PutText("seat", card);
            bet.PutInt("bet", chip);
            bets.AddSFSObject(bet);
        }
        if (bets.Count < totalButtons)
            gameS.UpdateStatusMsg(Constants_JJ.NOT_ENOUGH_POINTS);
        if (bets.Count > 0)
            gameS.SendRandomBetRequest(1, bets, 0, placedChips, placed);
    }
}
