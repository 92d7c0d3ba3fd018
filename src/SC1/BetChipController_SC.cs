namespace SC1
{
    /// <summary>
    /// The SC game's chip selector, as the TC game's.
    /// </summary>
    public class BetChipController_SC : BetChipController_TC
    {
    }
}
