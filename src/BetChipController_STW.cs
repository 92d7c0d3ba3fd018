/// <summary>
/// The STW game's chip selector, the same as the TC game's.
/// </summary>
public class BetChipController_STW : BetChipController_TC
{
}
