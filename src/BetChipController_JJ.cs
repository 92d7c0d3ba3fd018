/// <summary>
/// The JJ game's chip selector, the same as the TC game's.
/// </summary>
public class BetChipController_JJ : BetChipController_TC
{
}
