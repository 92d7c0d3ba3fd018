/*
 * Holds the fixed messages the SC game shows for betting state, bet acceptance, wins and ticket
 * actions.
 */
namespace SC1
{
    /// <summary>
    /// Fixed display text of the SC game.
    /// </summary>
    public class Constants_SC
    {
        /// <summary>
        /// These fields are static but neither const nor readonly, so any code can replace a
        /// message at run time and every later reader sees the new text.
        /// </summary>
        public static string PLACE_YOUR_CHIPS = "Place your chips";
        public static string NO_MORE_PLAY = "No More Play";
        public static string NOT_ENOUGH_POINTS = "NOT ENOUGH POINTS";
        public static string MAX_LIMIT_REACHED = "LIMIT REACHED";
        public static string LAST_CHANCE = "LAST CHANCE";
        /// <summary>
        /// These two are internal, so only code in this assembly can read them.
        /// </summary>
        internal static string BET_ACCEPTED = "Your bet have been accepted";
        internal static string BET_NOT_ACCEPTED = "Your bet have not been accepted";

        public static string YOU_WIN = "YOU WIN";
        public static string INVALID_CLAIM = "INVALID CLAIM";

        public static string TICKET_SAVED_FAILED = "FAILED TO SAVE BET";
        /// <summary>
        /// This text ends with a space, so an exact comparison against it must include that space.
        /// </summary>
        public static string TICKET_SAVED = "YOUR BET HAS BEEN ACCEPTED ";
        public static string TICKET_CLAIMED = "TICKET CLAIM SUCCESSFULL";
        public static string TICKET_CANCEL_FAILED = "TICKET CANCEL FAILED";
        public static string TICKET_CANCELED = "TICKET CANCELED";
        public static string ALL_TICKETS_CLAIMED = "ALL TICKETS CLAIMED";
    }
}
