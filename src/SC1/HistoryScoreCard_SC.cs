/*
 * Re-enables the scoreCard1 Animator and its Image component, then deactivates this score card's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

namespace SC1
{
	public class HistoryScoreCard_SC : MonoBehaviour {

		public Animator scoreCard1;
		
		public void DisableObject()
		{
			scoreCard1.enabled = true;
			scoreCard1.GetComponent<Image> ().enabled = true;
			gameObject.SetActive (false);
		}
	}
}
