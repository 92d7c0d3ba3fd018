using UnityEngine;

/// <summary>
/// A game icon in a lobby tab; normalSprite is put back on its Image when the tab opens.
/// </summary>
public class GameIcon : MonoBehaviour
{
    public Sprite normalSprite;
}
