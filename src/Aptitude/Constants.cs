/*
 * Messages kept as public static strings, not constants or read-only fields, so any code can read
 * them by class name and an assignment anywhere changes the text for every reader.
 */
namespace Aptitude
{
    /// <summary>
    /// Fixed texts of the lobby, the login and the header dialogs.
    /// </summary>
    public class Constants
    {
        public static string NOT_AUTHORIZED = "YOU ARE NOT AUTHORIZED TO PLAY THIS GAME";
        /// <summary>
        /// The four password texts cover an empty field, a mismatched confirmation, a wrong current
        /// password and success.
        /// </summary>
        public static string PASSWORD_CHANGED_EMPTY = "PASSWORD FIELDS CAN'T BE EMPTY";
        public static string PASSWORD_CHANGED_CONF_INVALID = "NEW AND CONFIRM PASSWORD DON'T MATCH";
        public static string PASSWORD_CHANGED_INVALID = "CURRENT PASSWORD IS INVALID";
        public static string PASSWORD_CHANGED_MSG = "PASSWORD CHANGED SUCCESSFULLY";
        public static string SLOW_CONNECTION = "SLOW INTERNET CONNECTION";
        public static string SLOW_CONNECTION_1 = "SLOW INTERNET CONNECTION, BET NOT SAVED";
        public static string UNABLE_TO_CONNECT_SERVER = "UNABLE TO CONNECT TO SERVER";
    }
}
