using UnityEngine;

/// <summary>
/// A random-bet button: how many seats of its board one press bets on.
/// </summary>
public class RandomButton_TC : MonoBehaviour
{
    public int totalButtons;
}
