namespace GameUtil
{
    /// <summary>
    /// A bet needs more chips than the balance holds.
    /// </summary>
    public class NotEnoughCoinsException : System.Exception
    {
    }
}
