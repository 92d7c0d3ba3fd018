/*
 * Fills one row of a game history list with a ticket's figures and passes clicks on that row to
 * the parent game's info panel. UpdateHistory writes the texts. For tickets outside the current
 * spin it also adds the amounts into running totals. It then renames the object to the ticket id
 * plus "H", and OnPointerClick removes that last character to get the id back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HistoryItem_STW : MonoBehaviour, IPointerClickHandler {

    public Text ticketIDTxt;
    public Text playTxt;
    public Text winTxt;
    public Text endPointTxt;
    public Text statusTxt;
    public Text resultTxt;
    public Text drawTimeTxt;

    /// <summary>
    /// Per-row sums that grow with each UpdateHistory call for a settled, non-cancelled ticket;
    /// nothing here resets them.
    /// </summary>
    private double playTotal, wonTotal, endPTotal, totalClaim, totalUnclaim, commTotal;

    /// <summary>
    /// Searched up the hierarchy again on every access.
    /// </summary>
    GameSTW gameS {
        get {
            return GetComponentInParent<GameSTW>();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        gameS.infoPanel.GHClicked(name.Substring(0, name.Length - 1));

    }

    public void UpdateHistory(int sNo, GameUtil.GameHistory gameHistroy) {


        ticketIDTxt.text = gameHistroy.ticketId.ToString();

        playTxt.text = gameHistroy.playedChips.ToString();

        // A ticket from the current spin has no outcome yet, so win, end point and result stay
        // blank.
        if (gameHistroy.gameId == gameS.spinID) {
            winTxt.text = string.Empty;
            endPointTxt.text = string.Empty;
            if (gameHistroy.cancelled) {
                statusTxt.text = "DELETED";
            } else {
                statusTxt.text = string.Empty;
            }

            resultTxt.text = string.Empty;

            drawTimeTxt.text = gameHistroy.DrawTime;
        }
        else {

            winTxt.text = gameHistroy.winChips.ToString();

            if (!gameHistroy.cancelled) {
                playTotal += gameHistroy.playedChips;
                commTotal += gameHistroy.comm;

            }
            if (gameHistroy.winChips > 0 && !gameHistroy.cancelled) {
                wonTotal += gameHistroy.winChips;
            }
            if (!gameHistroy.cancelled) {
                // Played minus won, so 50 played and 120 won gives -70.
                var endpoint = gameHistroy.playedChips - gameHistroy.winChips;
                endPTotal += endpoint;
                endPointTxt.text = endpoint.ToString();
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
            } else {
                endPointTxt.text = "0";
                statusTxt.text = "DELETED";
            }

            // With lucky number 7, a bonus of 1 shows "7 - N" and a bonus of 2 shows "7 -2X".
            if (gameHistroy.bonusSpinVal == 1) {
                resultTxt.text = gameHistroy.luckyNo + " - N";
            } else {
                resultTxt.text = gameHistroy.luckyNo + " -" + gameHistroy.bonusSpinVal + "X";
            }
            drawTimeTxt.text = gameHistroy.DrawTime;

        }

        name = gameHistroy.ticketId + "H";

    }
}
