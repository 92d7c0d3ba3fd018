/*
 * Fills one row of a game history list from a GameUtil.GameHistory entry and reports clicks on
 * that row to the parent game. UpdateHistory writes the text fields, adds settled, non-cancelled
 * entries to this instance's running totals, and renames the object after the entry's id.
 * OnPointerClick reads that id back from the name, so an update must come before a click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace SYVOLOR
{
    public class HistoryItem_20C : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {

        public Text ticketIDTxt;
        public Text playTxt;
        public Text winTxt;
        public Text endPointTxt;
        public Text statusTxt;
        public Text resultTxt;
        public Text drawTimeTxt;

        private double playTotal;
        private double wonTotal;
        private double endPTotal;
        private double totalClaim;
        private double totalUnclaim;
        private double commTotal;
        #region for_results_list
        private static Dictionary<string, Int32> dd;
        #endregion

        /// <summary>
        /// The parents are searched on every access, so each click or update repeats the lookup;
        /// without a Game20C above this object, the uses below throw.
        /// </summary>
        private Game20C gameS { get { return transform.GetComponentInParent<Game20C>(); } }

        #region IPointerClickHandler implementation

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // UpdateHistory sets the name to the id plus "H", so dropping the last character gives
            // back the id; before any update this trims whatever name the object had.
            gameS.infoPanel.GHClicked(name.Substring(0, name.Length - 1));
        }

        #endregion // IPointerClickHandler

        public void UpdateHistory(int sNo, GameUtil.GameHistory gameHistroy)
        {
            ticketIDTxt.text = gameHistroy.ticketId.ToString();
            playTxt.text = gameHistroy.playedChips.ToString();
            // An entry from the current spinID gets blank win, end point and result fields and
            // adds nothing to the totals.
            if (gameHistroy.gameId == gameS.spinID)
            {
                winTxt.text = String.Empty;
                endPointTxt.text = String.Empty;
                if (gameHistroy.cancelled)
                {
                    statusTxt.text = "DELETED";
                }
                else
                {
                    statusTxt.text = String.Empty;
                }
                resultTxt.text = String.Empty;
                drawTimeTxt.text = gameHistroy.DrawTime;
            }
            else
            {
                winTxt.text = gameHistroy.winChips.ToString();
                // Cancelled entries are left out of every total.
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
                    // Played minus won: 100 played and 40 won gives 60, which is shown and added
                    // to endPTotal.
                    int pos = (gameHistroy.playedChips) - (gameHistroy.winChips);
                    endPTotal = endPTotal + pos;
                    endPointTxt.text = pos.ToString();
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
                else {
                    endPointTxt.text = "0";
                    statusTxt.text = "DELETED";
                }

				// A bonus value of 1 appends " - N"; any other value is appended as a multiplier,
				// so 3 gives " -3X".
				if (gameHistroy.bonusSpinVal == 1) {
					resultTxt.text = ResultProcess20CTxt (gameHistroy.luckyNo) + " - N";
				} else {
					resultTxt.text = ResultProcess20CTxt (gameHistroy.luckyNo) +" -"+ gameHistroy.bonusSpinVal+"X";
				}
                drawTimeTxt.text = gameHistroy.DrawTime;
            }
            name = gameHistroy.ticketId + "H";
        }

        #region for_results_list
        /// <summary>
        /// The first character is the rank code and the second is the suit code, so "01" gives "S"
        /// and "A" and returns "SA"; input shorter than two characters throws from Substring, and a
        /// code with no matching case leaves its part empty.
        /// </summary>
        private string ResultProcess20CTxt(string data)
        {
            string suit = string.Empty;
            string rank = string.Empty;
            string rankCode = data.Substring(0, 1);
            switch (data.Substring(1, 1))
            {
                case "0":suit = "H";break;
                case "1":suit = "S";break;
                case "2":suit = "D";break;
                case "3":suit = "C";break;
            }

            switch (rankCode)
            {
                case "0":rank = "A";break;
                case "1":rank = "K";break;
                case "2":rank = "Q";break;
                case "3":rank = "J";break;
                case "4":rank = "10";break;
                case "5":rank = "6";break;
                case "6":rank = "7";break;
                case "7":rank = "8";break;
                case "8":rank = "9";break;
                case "9":rank = "10";break;
                case "10":rank = "J";break;
                case "11":rank = "Q";break;
                case "12":rank = "K";break;
            }

            return suit + rank;
        }
        #endregion // for_results_list

    }
}
