/// <summary>
/// The DC_AB game's sounds, played as the TC game plays its own.
/// </summary>
public class AudioManager_DC_AB : AudioManager_TC
{
}
