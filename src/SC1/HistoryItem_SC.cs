/*
 * Fills one history row's text fields from a GameUtil.GameHistory record and forwards clicks on
 * the row to the parent GameSC's info panel. UpdateHistory treats a record whose gameId matches
 * the current spinID as pending, so it shows only the ticket, stake, draw time and a DELETED mark
 * if cancelled. For settled records it writes the win, the balance (played minus won), the status
 * and a card-style result. It also adds uncancelled amounts to this row's running totals. It
 * renames the GameObject to the ticket ID plus "H", which OnPointerClick strips off, so
 * UpdateHistory must run before a click is handled.
 */
using SC1;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SC1{
	public class HistoryItem_SC : MonoBehaviour, IPointerClickHandler {
		
		public Text ticketIDTxt;
		public Text playTxt;
		public Text winTxt;
		public Text endPointTxt;
		public Text statusTxt;
		public Text resultTxt,drawTimeTxt;

		/// <summary>
		/// These totals accumulate across every UpdateHistory call on the same component and are
		/// never reset here.
		/// </summary>
		double playTotal;
		double wonTotal;
		double endPTotal;
		double totalClaim = 0.00;
		double totalUnclaim = 0.00;
		double commTotal = 0.00;
		
		/// <summary>
		/// Walks up the hierarchy on every access, so the row must sit under a GameSC.
		/// </summary>
		GameSC gameS {
			get{
				return this.transform.GetComponentInParent<GameSC>();
			}
		}
		
		public void OnPointerClick (PointerEventData eventData) 
		{
			// Removes the trailing "H" that UpdateHistory appends, so "1234H" becomes "1234".
			gameS.infoPanel.GHClicked(name.Substring (0, name.Length-1));
		}

		public void UpdateHistory (int sNo, GameUtil.GameHistory gameHistroy)
		{

			ticketIDTxt.text = gameHistroy.ticketId.ToString();
			playTxt.text = gameHistroy.playedChips.ToString ();

			if(gameHistroy.gameId == gameS.spinID)
			{
				winTxt.text = string.Empty;
				endPointTxt.text = string.Empty;
				if(gameHistroy.cancelled){
					statusTxt.text = "DELETED";
				}else{
					statusTxt.text = string.Empty;
				}
				resultTxt.text = string.Empty;
				drawTimeTxt.text = gameHistroy.DrawTime;
			}
			else
			{
				winTxt.text = gameHistroy.winChips.ToString ();

				if(!gameHistroy.cancelled)
				{
					playTotal += gameHistroy.playedChips;
					commTotal += gameHistroy.comm;
				}

				if(gameHistroy.winChips>0 && !gameHistroy.cancelled)
				{
					wonTotal += gameHistroy.winChips;
				}
				
				if(!gameHistroy.cancelled)
				{
					//computed endPoint/Chips Balance
					int bal = gameHistroy.playedChips-gameHistroy.winChips;
					endPTotal = endPTotal + bal;
					endPointTxt.text = bal.ToString ();
					
					if(gameHistroy.winChips==0){
						statusTxt.text = "LOST";
					}else if(gameHistroy.claimed){
						statusTxt.text = "CLAIMED";
					}else{
						statusTxt.text = "UNCLAIMED";
					}
					
				}else{
					endPointTxt.text = "0";
					statusTxt.text = "DELETED";
				}

				// A bonus value of 1 is shown as "N", e.g. "AH - N", while a value of 3 gives "AH
				// -3X".
				if(gameHistroy.bonusSpinVal==1)
				{
					resultTxt.text = SCResultProcess(gameHistroy.luckyNo)+" - N";
				}else{
					resultTxt.text = SCResultProcess(gameHistroy.luckyNo)+" -"+gameHistroy.bonusSpinVal+"X";
				}
				drawTimeTxt.text = gameHistroy.DrawTime;
			}
			this.name = gameHistroy.ticketId+"H";
		}
		
		/// <summary>
		/// The first digit 0-3 maps to A, J, Q or K and the second digit 0-3 to H, S, D or C, so
		/// "21" gives "QS". Any other digit leaves that part empty, input that is not two
		/// characters long returns null, and null input throws.
		/// </summary>
		string SCResultProcess (string data)
		{
			string suitResult = null;
			if(data.Length==2)
			{
				string cardNo = string.Empty;
				string suit = string.Empty;
				
				switch(data.Substring(0,1))
				{
				case "0":
					cardNo = "A";
					break;
				case "1":
					cardNo = "J";
					break;
				case "2":
					cardNo = "Q";
					break;
				case "3":
					cardNo = "K";
					break;
				}
				switch(data.Substring(1,1))
				{
				case "0":
					suit = "H";
					break;
				case "1":
					suit = "S";
					break;
				case "2":
					suit = "D";
					break;
				case "3":
					suit = "C";
					break;
				}
				
				suitResult = cardNo+suit;
			}
			return suitResult;
		}
	}
}
