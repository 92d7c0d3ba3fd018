namespace SC1
{
    /// <summary>
    /// The SC game's sounds, as the TC game's.
    /// </summary>
    public class AudioManager_SC : AudioManager_TC
    {
    }
}
