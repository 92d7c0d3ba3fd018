namespace GameUtil
{
    /// <summary>
    /// A bet would take a seat past its limit.
    /// </summary>
    public class MaxLimitReachedException : System.Exception
    {
    }
}
