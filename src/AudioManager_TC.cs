using UnityEngine;
using GameUtil;

/// <summary>
/// The game's sounds. This player has no audio device, so each sound that would play is logged.
/// The games call Mute(false) before their setup and Mute(true) after it: the argument says
/// whether the setup is over and the sound may play again.
/// </summary>
public class AudioManager_TC : MonoBehaviour
{
    bool soundOn = true;
    bool wheelSpinning;

    public void Mute(bool setupDone)
    {
        soundOn = setupDone;
    }

    public void StopWheelSpin()
    {
        wheelSpinning = false;
    }

    public void PlayMusic(Music music)
    {
        if (music == Music.WHEEL_SPIN)
        {
            wheelSpinning = true;
        }
        else if (music == Music.WHEEL_STOP)
        {
            wheelSpinning = false;
        }
        if (soundOn)
        {
            Debug.Log("Sound: " + music + (wheelSpinning ? " (wheel spinning)" : string.Empty));
        }
    }
}
