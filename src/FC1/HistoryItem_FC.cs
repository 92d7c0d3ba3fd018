using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FC1 {
    /// <summary>
    /// Fills one row of a history list from a GameUtil.GameHistory and reports clicks on that row
    /// to the info panel of the enclosing GameFC.
    /// </summary>
    public class HistoryItem_FC : MonoBehaviour, IPointerClickHandler {

        public Text ticketIDTxt, playTxt, winTxt, endPointTxt, statusTxt, resultTxt, drawTimeTxt;

        /// <summary>
        /// These are running sums across every UpdateHistory call on this component. Rows for the
        /// current spinID and cancelled rows add nothing to them.
        /// </summary>
        double playTotal, wonTotal, endPTotal, totalClaim, totalUnclaim, commTotal;

        /// <summary>
        /// The GameFC is looked up through the parent hierarchy on each access, so the row must sit
        /// under a GameFC.
        /// </summary>
        GameFC gameS {
            get {
                return GetComponentInParent<GameFC> ();
            }
        }

        public void OnPointerClick (PointerEventData eventData) {
            // Drops the last character of the object name. UpdateHistory names the row ticketId
            // plus "H", so "1234H" passes "1234" to the panel.
            gameS.infoPanel.GHClicked (name.Substring (0, name.Length - 1));
        }

        public void UpdateHistory (int sNo, GameUtil.GameHistory gameHistroy) {

            ticketIDTxt.text = gameHistroy.ticketId.ToString ();
            playTxt.text = gameHistroy.playedChips.ToString ();

            // A row whose gameId matches gameS.spinID clears its win, end point and result fields
            // and shows only whether it was cancelled.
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

            } else {
                winTxt.text = gameHistroy.winChips.ToString ();

                if (!gameHistroy.cancelled) {
                    playTotal = playTotal + gameHistroy.playedChips;
                    commTotal = commTotal + gameHistroy.comm;
                }

                if (gameHistroy.winChips > 0 && !gameHistroy.cancelled) {
                    wonTotal += gameHistroy.winChips;
                }

                if (!gameHistroy.cancelled) {

                    // End point is played minus won: 100 played and 30 won gives 70. It goes
                    // negative when the win exceeds the play.
                    int endPt = gameHistroy.playedChips - gameHistroy.winChips;

                    endPTotal = endPTotal + endPt;

                    endPointTxt.text = endPt.ToString ();


                    // For a row that is not cancelled, a zero win shows LOST. Any other win shows
                    // CLAIMED or UNCLAIMED according to the claimed flag.
                    if (gameHistroy.winChips == 0) {
                        statusTxt.text = "LOST";
                    } else {
                        if (gameHistroy.claimed) {
                            statusTxt.text = "CLAIMED";
                        } else {
                            statusTxt.text = "UNCLAIMED";
                        }
                    }

                } else {
                    endPointTxt.text = "0";
                    statusTxt.text = "DELETED";
                }

                // A bonusSpinVal of 1 appends " - N". Any other value is shown as a multiplier, so
                // 3 appends " -3X".
                if (gameHistroy.bonusSpinVal == 1)
                    resultTxt.text = ResultProcess52CTxt (gameHistroy.luckyNo) + " - N";
                else
                    resultTxt.text = ResultProcess52CTxt (gameHistroy.luckyNo) + " -" + gameHistroy.bonusSpinVal + "X";

                drawTimeTxt.text = gameHistroy.DrawTime;
            }
            // The name must end with exactly one character, because OnPointerClick strips it to
            // recover the ticket ID.
            name = gameHistroy.ticketId + "H";
        }

        /// <summary>
        /// Turns a card code into a suit letter followed by a rank. The first digit 0–3 picks H, S,
        /// D or C, and the rank 0–12 maps to A, 2–10, J, Q, K. For example, "211" gives "DQ" and
        /// "09" gives "H10". An unmatched digit leaves its part empty, and a code shorter than two
        /// characters throws.
        /// </summary>
        string ResultProcess52CTxt (string data) {
            string result = string.Empty;
            string resultRank = string.Empty;

            string suit = data.Substring (0, 1);
            string rank = data.Substring (1, 1);

            // Only three-character codes read a two-digit rank (10–12). Any other length uses the
            // single digit after the suit.
            if (data.Length == 3) {
                rank = data.Substring (1, 2);
            }

            switch (suit) {
            case "0":
                result = "H";
                break;
            case "1":
                result = "S";
                break;
            case "2":
                result = "D";
                break;
            case "3":
                result = "C";
                break;
            }

            switch (rank) {
            case "0":
                resultRank = "A";
                break;
            case "1":
                resultRank = "2";
                break;
            case "2":
                resultRank = "3";
                break;
            case "3":
                resultRank = "4";
                break;
            case "4":
                resultRank = "5";
                break;
            case "5":
                resultRank = "6";
                break;
            case "6":
                resultRank = "7";
                break;
            case "7":
                resultRank = "8";
                break;
            case "8":
                resultRank = "9";
                break;
            case "9":
                resultRank = "10";
                break;
            case "10":
                resultRank = "J";
                break;
            case "11":
                resultRank = "Q";
                break;
            case "12":
                resultRank = "K";
                break;
            }

            result = result + resultRank;

            return result;
        }


    }
}
