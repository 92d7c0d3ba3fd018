namespace SC1
{
    /// <summary>
    /// Shows the SC round's win for a few seconds, as the STW game does.
    /// </summary>
    public class Windialog_SC : Windialog_STW
    {
    }
}
