using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A lobby tab: its own button selects it; tab holds the game icons and titleTxt its title.
/// </summary>
[RequireComponent(typeof(Button))]
public class GameTab : MonoBehaviour
{
    public GameObject tab;
    public Text titleTxt;

    public void AddButtonListioner(UnityAction action)
    {
        GetComponent<Button>().onClick.AddListener(action);
    }
}
