/// <summary>
/// The DC_AB game's chip selector, the same as the TC game's.
/// </summary>
public class BetChipController_DC_AB : BetChipController_TC
{
}
