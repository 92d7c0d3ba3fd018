/// <summary>
/// The JJ game's strip of past results, the same as the TC game's.
/// </summary>
public class ScoreCard_JJ : ScoreCard_TC
{
}
