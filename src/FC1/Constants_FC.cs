/*
 * RoundScreen shows these texts in its status line for every game built on it: the round phases,
 * the win, and the server's answers on saving, claiming and cancelling tickets, where a ticket ID
 * of 0 picks the failure text.
 */
namespace FC1
{
    /// <summary>
    /// Fixed display text of the FC game.
    /// </summary>
    public class Constants_FC
    {
        public static string PLACE_YOUR_CHIPS = "Place your chips";
        public static string NO_MORE_PLAY = "No More Play";
        public static string YOU_WIN = "YOU WIN";
        public static string INVALID_CLAIM = "INVALID CLAIM";

        public static string TICKET_SAVED_FAILED = "FAILED TO SAVE BET";
        public static string TICKET_SAVED = "YOUR BET HAS BEEN ACCEPTED ";
        public static string TICKET_CLAIMED = "TICKET CLAIM SUCCESSFULL";
        public static string TICKET_CANCEL_FAILED = "TICKET CANCEL FAILED";
        public static string TICKET_CANCELED = "TICKET CANCELED";
        public static string ALL_TICKETS_CLAIMED = "ALL TICKETS CLAIMED";
    }
}
