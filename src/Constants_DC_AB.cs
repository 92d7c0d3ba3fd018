/// <summary>
/// Fixed display text of the DC_AB game.
/// </summary>
public class Constants_DC_AB
{
    /// <summary>
    /// These are static and writable, not const, so an assignment anywhere changes the text every
    /// DC_AB reader shows.
    /// </summary>
    public static string PLACE_YOUR_CHIPS = "Place your chips";
    public static string NO_MORE_PLAY = "No More Play";
    public static string NOT_ENOUGH_POINTS = "NOT ENOUGH POINTS";
    public static string MAX_LIMIT_REACHED = "LIMIT REACHED";

    /// <summary>
    /// Result texts: the win line, the line for a loss and the refused claim.
    /// </summary>
    public static string YOU_WIN = "YOU WIN";
    public static string GOOD_LUCK_NEXT = "GOOD LUCK FOR NEXT GAME";
    public static string INVALID_CLAIM = "INVALID CLAIM";

    public static string TICKET_SAVED_FAILED = "FAILED TO SAVE BET";
    /// <summary>
    /// The trailing space is part of the shown text.
    /// </summary>
    public static string TICKET_SAVED = "YOUR BET HAS BEEN ACCEPTED ";
    public static string TICKET_CLAIMED = "TICKET CLAIM SUCCESSFULL";
    public static string TICKET_CANCEL_FAILED = "TICKET CANCEL FAILED";
    public static string TICKET_CANCELED = "TICKET CANCELED";
    public static string ALL_TICKETS_CLAIMED = "ALL TICKETS CLAIMED";

    /// <summary>
    /// Claim refusals, for a result not yet declared and for the last spin's win.
    /// </summary>
    public static string NO_RESULT = "RESULT NOT DECLARED YET";
    public static string LAST_SPIN_CANT_CLAIM = "LAST SPIN WIN AMOUNT CAN'T BE CLAIMED";
}
