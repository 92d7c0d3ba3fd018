/// <summary>
/// A random-bet button of the double board: how many seats one press bets on.
/// </summary>
public class RandomButton_DC_AB : RandomButton_TC
{
}
