/*
 * Fills one row of a game-history list from a GameUtil.GameHistory record and opens its details
 * when clicked. UpdateHistory writes the texts and renames the GameObject after the ticket.
 * OnPointerClick reads that name back to tell the info panel which ticket was chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HistoryItem_DC_AB : MonoBehaviour, IPointerClickHandler
{
    public Text ticketIDTxt;
    public Text playTxt, winTxt, endPointTxt;
    public Text statusTxt;
    public Text resultTxt, drawTimeTxt;

    /// <summary>
    /// Running sums that grow on each UpdateHistory call and are never reset here, so they keep
    /// accumulating if the same item is reused.
    /// </summary>
    double playTotal;
    double wonTotal;
    double endPTotal;
    double totalClaim;
    double totalUnclaim;
    double commTotal;

    GameDC_AB gameS
    {
        get { return transform.GetComponentInParent<GameDC_AB>(); }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Drops the trailing "H" added in UpdateHistory, so a name of "1234H" passes "1234".
        gameS.infoPanel.GHClicked(name.Substring(0, name.Length - 1));
    }

    public void UpdateHistory(int sNo, GameUtil.GameHistory gameHistroy)
    {
        ticketIDTxt.text = gameHistroy.ticketId.ToString();
        playTxt.text = gameHistroy.playedChips.ToString();

        // A record whose gameId equals the current spinID shows only ticket, play, draw time and a
        // DELETED mark if cancelled, and adds nothing to the totals.
        if (gameHistroy.gameId == gameS.spinID)
        {
            winTxt.text = string.Empty;
            endPointTxt.text = string.Empty;
            if (gameHistroy.cancelled)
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
                // End points are play minus win: 100 played and 250 won gives -150. Cancelled
                // records instead show 0 and skip every total.
                var tempEndP = gameHistroy.playedChips - gameHistroy.winChips;
                endPTotal += tempEndP;

                endPointTxt.text = tempEndP.ToString();

                if (gameHistroy.winChips == 0)
                {
                    statusTxt.text = "LOST";
                }
                else if (gameHistroy.claimed)
                {
                    statusTxt.text = "CLAIMED";
                }
                else
                {
                    statusTxt.text = "UNCLAIMED";
                }
            }
            else
            {
                endPointTxt.text = "0";
                statusTxt.text = "DELETED";
            }

            // A bonus value of 1 shows a plain "N", as in "7 - N"; a value of 3 shows "7 -3X".
            if (gameHistroy.bonusSpinVal == 1)
            {
                resultTxt.text = gameHistroy.luckyNo + " - N";
            }
            else
            {
                resultTxt.text = gameHistroy.luckyNo + " -" + gameHistroy.bonusSpinVal + "X";
            }
            drawTimeTxt.text = gameHistroy.DrawTime;

        }
        // Set for every record, current or past, so a click always resolves to this ticket.
        name = gameHistroy.ticketId + "H";
    }
}
