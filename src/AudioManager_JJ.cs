/// <summary>
/// The JJ game's sounds, played as the TC game plays its own.
/// </summary>
public class AudioManager_JJ : AudioManager_TC
{
}
