/*
 * The card's Image swaps between the parent game's win and glow sprites every quarter second until
 * blinkTime passes, then stays on the win sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The winning card's animation: its image blinks between the win and glow sprites.
/// </summary>
public class BtnSpriteChange_JJ : MonoBehaviour
{
    public float blinkTime = 3f;

    private GameJJ gameS { get { return GetComponentInParent<GameJJ>(); } }

    public void PlayAnimation()
    {
        // Stopping first keeps a repeated call from running two blinks that fight over the sprite.
        StopAllCoroutines();
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        Image image = GetComponent<Image>();
        float stopAt = Time.time + blinkTime;
        bool glow = false;
        while (Time.time < stopAt)
        {
            image.sprite = glow ? gameS.betGlowSprite : gameS.winSprite;
            glow = !glow;
            yield return new WaitForSeconds(0.25f);
        }
        image.sprite = gameS.winSprite;
    }
}
