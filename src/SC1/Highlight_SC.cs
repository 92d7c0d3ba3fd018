namespace SC1
{
    /// <summary>
    /// Marks the drawn card on the wheel once it stops, as the STW game does.
    /// </summary>
    public class Highlight_SC : Highlight_STW
    {
    }
}
