using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using LitJson;
using Aptitude;
using GameUtil;

namespace SYVOLOR
{
    /// <summary>
    /// The 20C info panel: today's tickets as HistoryItem_20C rows. Clicking a row selects its
    /// ticket, which can then be claimed, or cancelled while its round runs.
    /// </summary>
    public class InfoPanel_20C : MonoBehaviour
    {
        public Button closeBtn;
        public Button claimButton;
        public Button cancelButton;
        public GameObject historyPrefab;
        public Transform historyCont;
        public GameObject historyloadingpanel;
        public string selectedTicket;

        Game20C gameS { get { return GetComponentInParent<Game20C>(); } }

        void Awake()
        {
            closeBtn.onClick.AddListener(() => EnablePanel(false));
            claimButton.onClick.AddListener(ClaimTicket);
            cancelButton.onClick.AddListener(DeleteTicket);
        }

        internal void EnablePanel(bool enable)
        {
            gameObject.SetActive(enable);
            if (enable)
                OnHistoryClicked();
        }

        /// <summary>
        /// Loads today's tickets of this game; the argument is kept for the callers that ask for
        /// the panel's own dates, which this panel does not have.
        /// </summary>
        public void OnHistoryClicked(bool useDate = false)
        {
            gameS.PlayMusic(Music.CHIPS);
            selectedTicket = string.Empty;
            claimButton.interactable = false;
            cancelButton.interactable = false;
            historyloadingpanel.SetActive(true);
            string today = (System.DateTime.Today - new System.DateTime(1970, 1, 1)).TotalMilliseconds.ToString("####");
            WWW www = new WWW(GameController.baseURL + "printerGameResult.php?username=" + GameController.Instance.userName + "&game=" + gameS.gameID
                + "&fromDate=" + today + "&toDate=" + today + "&time=" + today);
            StartCoroutine(LoadData(www));
        }

        IEnumerator LoadData(WWW www)
        {
            yield return www;
            JsonData tickets = JsonMapper.ToObject(www.text)["data"];
            List<GameHistory> history = GameController.Instance.gameHistory;
            history.Clear();
            foreach (Transform row in historyCont)
            {
                Destroy(row.gameObject);
            }
            for (int i = 0; i < tickets.Count; i++)
            {
                GameHistory ticket = FC1.InfoPanel_FC.parseGameHis(tickets[i]);
                history.Add(ticket);
                GameObject row = Instantiate(historyPrefab, historyCont);
                row.GetComponent<HistoryItem_20C>().UpdateHistory(i + 1, ticket);
            }
            historyloadingpanel.SetActive(false);
        }

        internal void GHClicked(string ticketNo)
        {
            selectedTicket = ticketNo;
            GameHistory ticket = GameController.Instance.gameHistory.Find(t => t.ticketId.ToString() == ticketNo);
            if (ticket == null)
                return;
            bool running = ticket.gameId == gameS.spinID;
            claimButton.interactable = !running && ticket.winChips > 0 && !ticket.claimed && !ticket.cancelled;
            cancelButton.interactable = running && !ticket.cancelled;
        }

        /// <summary>
        /// The buttons are open only for a ticket the server can take; its answer shows the outcome.
        /// </summary>
        void ClaimTicket()
        {
            gameS.SendClaimRequest(selectedTicket);
        }

        void DeleteTicket()
        {
            SFSObject obj = new SFSObject();
            obj.PutLong("ticket_id", long.Parse(selectedTicket));
            obj.PutUtfString("cmd", "delete");
            SFSConnect.Instance.SendExtensionRequest("PRINTER_DELETE", obj);
        }
    }
}
