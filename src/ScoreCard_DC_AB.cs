/// <summary>
/// The DC_AB game's strip of past results, the same as the TC game's.
/// </summary>
public class ScoreCard_DC_AB : ScoreCard_TC
{
}
