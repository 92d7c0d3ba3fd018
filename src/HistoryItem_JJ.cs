/*
 * Fills one row of a game-history list from a GameUtil.GameHistory record and reports clicks on
 * that row. UpdateHistory writes the row's texts and adds non-cancelled plays, commissions, wins
 * and end points to running totals kept on the row. It then renames the object to the ticket id
 * plus "H". A click strips that suffix and passes the ticket id to the parent GameJJ's info panel,
 * so UpdateHistory has to run before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HistoryItem_JJ : MonoBehaviour,IPointerClickHandler
{

    public Text ticketIDTxt;
    public Text playTxt;
    public Text winTxt;
    public Text endPointTxt;
    public Text statusTxt;
    public Text resultTxt;
    public Text drawTimeTxt;

    /// <summary>
    /// playTotal, wonTotal and endPTotal keep growing with each UpdateHistory call on this same row
    /// object.
    /// </summary>
    double playTotal;
    double wonTotal;
    double endPTotal;
    double totalClaim;
    double totalUnclaim;

    private double commTotal;

    /// <summary>
    /// Looks up the parent GameJJ on every access instead of caching it.
    /// </summary>
    private GameJJ gameS
    {
        get
        {
            return transform.GetComponentInParent<GameJJ>();
        }
    }


    /// <summary>
    /// This will handle when we click on the game history field.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Drops the last character, which is the "H" that UpdateHistory appends, so only the
        // ticket id is passed on.
        gameS.infoPanel.GHClicked(name.Substring(0, name.Length - 1));
    }

    public void UpdateHistory(int sNo, GameUtil.GameHistory gameHistroy)
    {

        ticketIDTxt.text = gameHistroy.ticketId.ToString();
        playTxt.text = gameHistroy.playedChips.ToString();
        // A record whose game matches the spin GameJJ currently holds shows only ticket, play,
        // status and draw time; win, end point and result stay blank.
        if (gameHistroy.gameId == gameS.spinID)
        {
            winTxt.text = string.Empty;
            endPointTxt.text = string.Empty;
            if (gameHistroy.cancelled)
            { statusTxt.text = "DELETED"; }
            else
            { statusTxt.text = string.Empty; }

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
            if (gameHistroy.winChips > 0 && !gameHistroy.cancelled) { wonTotal += gameHistroy.winChips; }

            if (!gameHistroy.cancelled)
            {
                // The end point is played minus won, so 100 played and 30 won gives 70. A win
                // larger than the stake makes it negative.
                int endP = gameHistroy.playedChips - gameHistroy.winChips;
                endPTotal = endPTotal + endP;
                endPointTxt.text =endP.ToString();

                ///Status for , Claimed and Unclaimed
                if (gameHistroy.winChips == 0) { statusTxt.text = "LOST"; }
                else if (gameHistroy.claimed) { statusTxt.text = "CLAIMED"; }
                else { statusTxt.text = "UNCLAIMED"; }
            }
            else
            {
                endPointTxt.text = "0";
                statusTxt.text = "DELETED";
            }

            // A multiplier of 1 is shown as " - N". Any other value is shown as " -" plus the
            // value plus "X", so 5 gives " -5X".
            if (gameHistroy.bonusSpinVal == 1)
            {
                resultTxt.text = JJResultProcess(gameHistroy.luckyNo) + " - N";
            }
            else
            {
                //2 times or 5 times , or 10 times rules            
                resultTxt.text = JJResultProcess(gameHistroy.luckyNo) + " -" + gameHistroy.bonusSpinVal + "X";
            }
            drawTimeTxt.text = gameHistroy.DrawTime;
        }

        // Naming the object after its ticket lets OnPointerClick recover the id later.
        name = gameHistroy.ticketId + "H";


    }


    /// <summary>
    /// Maps a two-character lucky number to two letters. The first digit 0, 1 or 2 becomes J, Q or
    /// K, and the second digit 0 to 3 becomes H, S, D or C, so "12" becomes "QD". A digit outside
    /// those cases leaves its letter empty, and any other length returns null, which shows as
    /// nothing once concatenated.
    /// </summary>
    string JJResultProcess(string data)
    {

        string result = null;

        /// If the lucky no is in 2 digits then it is processed, otherwise null is returned
        if (data.Length == 2)
        {
            string firstPart = string.Empty;
            string secondPart = string.Empty;


            switch (data.Substring(0, 1))
            {
                case "0":
                    firstPart = "J";
                    break;
                case "1":
                    firstPart = "Q";
                    break;
                case "2":
                    firstPart = "K";
                    break;
            }


            switch (data.Substring(1, 1))
            {
                case "0":
                    secondPart = "H";
                    break;
                case "1":
                    secondPart = "S";
                    break;
                case "2":
                    secondPart = "D";
                    break;
                case "3":
                    secondPart = "C";
                    break;
            }
            result = firstPart + secondPart;
        }

        return result;
    }

}
