namespace Aptitude.Common
{
    /// <summary>
    /// The login fields kept in PlayerPrefs as JSON; the field names are the JSON keys.
    /// </summary>
    public class UserLoginDetails
    {
        public string userName;
        public string passWord;
        public bool rememberMe;

        public UserLoginDetails(string userName, string passWord, bool rememberMe)
        {
            this.userName = userName;
            this.passWord = passWord;
            this.rememberMe = rememberMe;
        }
    }
}
