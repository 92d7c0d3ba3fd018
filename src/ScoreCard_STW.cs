/// <summary>
/// The STW game's strip of past results, the same as the TC game's.
/// </summary>
public class ScoreCard_STW : ScoreCard_TC
{
}
