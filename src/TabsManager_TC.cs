using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ten tabs of the triple board, one per hundreds digit: tabs[i] holds the seats i00..i99 and
/// tabButtons[i] opens it.
/// </summary>
public class TabsManager_TC : MonoBehaviour
{
    public GameObject[] tabs;
    public Button[] tabButtons;
    public Sprite normalTabSprite;
    public int currentTab;

    void Awake()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            int index = i;
            tabButtons[i].onClick.AddListener(() => TabClicked(index));
        }
    }

    public GameObject GetTabById(int id)
    {
        return tabs[id];
    }

    public void TabClicked(int index)
    {
        currentTab = index;
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == index);
        }
    }

    public void ResetTabs()
    {
        foreach (Button tabButton in tabButtons)
        {
            tabButton.image.sprite = normalTabSprite;
        }
    }
}
