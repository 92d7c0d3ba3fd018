/// <summary>
/// The STW game's sounds, played as the TC game plays its own.
/// </summary>
public class AudioManager_STW : AudioManager_TC
{
}
