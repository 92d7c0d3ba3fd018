using UnityEngine;

/// <summary>
/// The lobby's bulletin board, shown in the lobby and hidden in a game.
/// </summary>
public class BulletinController : MonoBehaviour
{
    public void Enable(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
