/*
 * Fills one row of the game history list from a GameUtil.GameHistory record. A row whose gameId
 * equals the parent's spinID shows only the ticket, the played chips, the draw time and a DELETED
 * status when cancelled. Other rows show win, end points, status and result, and they add to
 * running totals. UpdateHistory names the object with the ticket id plus "H", and OnPointerClick
 * strips that suffix to pass the ticket id to the info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HistoryItem_TC : MonoBehaviour,IPointerClickHandler
{
    public Text ticketIDTxt;
    public Text playTxt;
    public Text winTxt;
    public Text endPointTxt;
    public Text statusTxt;
    public Text resultTxt;
    public Text drawTimeTxt;

    private GameTC gameS { get { return transform.GetComponentInParent<GameTC>(); } }

    /// <summary>
    /// These totals are instance fields that accumulate across UpdateHistory calls on the same row
    /// and are never reset.
    /// </summary>
    double playTotal = 0;
    double wonTotal = 0;
    double endPTotal = 0;
    double totalClaim = 0;
    double totalUnclaim = 0;
    double commTotal = 0;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Drops the last character, so a row named "123H" by UpdateHistory passes "123". This
        // relies on UpdateHistory having set the name first.
        gameS.infoPanel.GHClicked(name.Substring(0, name.Length - 1));
    }

    public void UpdateHistory(int sNo, GameUtil.GameHistory gameHistroy)
    {
     
        ticketIDTxt.text = gameHistroy.ticketId.ToString();
        playTxt.text = gameHistroy.playedChips.ToString();

        // Rows for the game matching spinID leave win, end points and result blank and add nothing
        // to the totals.
        if (gameHistroy.gameId == gameS.spinID)
        {
            winTxt.text = string.Empty;
            endPointTxt.text = string.Empty;
            if(gameHistroy.cancelled)
                statusTxt.text = "DELETED";
            else
                statusTxt.text = string.Empty;
            resultTxt.text = string.Empty;
            drawTimeTxt.text = gameHistroy.DrawTime;
        }
        else
        {

            winTxt.text = gameHistroy.winChips.ToString();
            if (!gameHistroy.cancelled)
            {
                playTotal += gameHistroy.playedChips;
                commTotal += gameHistroy.comm;
            }

            if (gameHistroy.winChips > 0 && !gameHistroy.cancelled)
            {
                wonTotal += gameHistroy.winChips;
            }

            if (!gameHistroy.cancelled)
            {
                // End points are played minus won, so played 100 and won 30 gives 70; a win larger
                // than the play gives a negative value.
                int endP = gameHistroy.playedChips - gameHistroy.winChips;
                endPTotal += endP;
                endPointTxt.text = endP.ToString();

                if (gameHistroy.winChips == 0)
                {
                    statusTxt.text = "LOST";
                }
                else
                {
                    if (gameHistroy.claimed)
                        statusTxt.text = "CLAIMED";
                    else
                        statusTxt.text = "UNCLAIMED";
                }
            }
            else
            {
                endPointTxt.text = "0";
                statusTxt.text = "DELETED";
            }

            
            // A bonus value of 1 shows the lucky number followed by " - N". Any other value shows
            // it followed by " -" and the multiplier with "X", such as "7 -2X" for a lucky number
            // of 7 and a value of 2.
            if(gameHistroy.bonusSpinVal == 1)
                resultTxt.text = gameHistroy.luckyNo + " - N";
            else
                resultTxt.text = gameHistroy.luckyNo + " -" + gameHistroy.bonusSpinVal + "X";

            drawTimeTxt.text = gameHistroy.DrawTime;
        }
        name = gameHistroy.ticketId + "H";
    }
}
