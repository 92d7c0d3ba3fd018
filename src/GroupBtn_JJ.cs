using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUtil;

/// <summary>
/// Bets on a whole row (the three ranks of suit tab) or column (the four suits of rank tab) of
/// cards; right click undoes its last bet. valueChipG, handed over by the game at init, shows the
/// total staked on its cards; the hand-over is where the button joins the game's list.
/// </summary>
public class GroupBtn_JJ : MonoBehaviour, IPointerClickHandler
{
    public bool row;
    public int tab;
    public int GroupbetCount;
    public List<int> chipValueHistory = new List<int>();
    public int[] childBetValue = new int[4];
    GameObject chip;

    public GameObject valueChipG
    {
        get { return chip; }
        set
        {
            chip = value;
            if (!GameJJ.grpBetButtons.Contains(this))
                GameJJ.grpBetButtons.Add(this);
        }
    }

    public string[] ConnectButtons
    {
        get
        {
            return row ? Enumerable.Range(0, 3).Select(i => i + "" + tab).ToArray()
                       : Enumerable.Range(0, 4).Select(i => tab + "" + i).ToArray();
        }
    }

    private GameJJ gameS { get { return GetComponentInParent<GameJJ>(); } }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (chipValueHistory.Count == 0)
                return;
            gameS.PlayMusic(Music.UNDO);
            int lastChip = chipValueHistory.Last();
            Dictionary<string, int> undo = new Dictionary<string, int>();
            foreach (string seat in ConnectButtons)
            {
                if (gameS.seatBetDict.ContainsKey(seat))
                    undo.Add(seat, lastChip);
            }
            chipValueHistory.RemoveAt(chipValueHistory.Count - 1);
            GroupbetCount--;
            gameS.SendUndoGroupBetRequest(undo);
        }
        else
        {
            gameS.PlayMusic(Music.CHIPS);
            gameS.SendBetArrayRequest(1, row, tab, name, gameS.OnError);
        }
    }

    public void ValueUpdates(int total)
    {
        chip.GetComponent<Image>().enabled = total > 0;
        chip.transform.GetChild(0).GetComponent<Text>().text = total > 0 ? total.ToString() : string.Empty;
    }

    public void UpdateTotalAmount()
    {
        int total = 0;
        foreach (string seat in ConnectButtons)
        {
            if (gameS.seatBetDict.ContainsKey(seat))
                total += gameS.seatBetDict[seat];
        }
        ValueUpdates(total);
    }

    /// <summary>
    /// Hides the "Play" label once betting is closed; false shows it again.
    /// </summary>
    public void ClearPlay(bool hide)
    {
        chip.transform.GetChild(1).gameObject.SetActive(!hide);
    }

    public void clearV()
    {
        GroupbetCount = 0;
        chipValueHistory.Clear();
        childBetValue = new int[4];
        ValueUpdates(0);
        ClearPlay(false);
    }
}
