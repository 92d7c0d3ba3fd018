namespace SC1
{
    /// <summary>
    /// The SC game's strip of past results, as the TC game's.
    /// </summary>
    public class ScoreCard_SC : ScoreCard_TC
    {
    }
}
