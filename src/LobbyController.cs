/*
 * Runs the lobby's tabbed game menu. Start hooks each GameTab's button to EnableTabAt and opens
 * tab 1. OnLobbyJoined shows only the game buttons named in GameController.Instance.assginedGames,
 * switches UIManager to the lobby state, and reopens tab 1. Only one tab is active at a time, and
 * its icons pop in with staggered scale tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyController : MonoBehaviour {

    public bool canShowBanner;

    public GameObject gameBanner;

    public GameTab[] gameTabs;

    public GameObject[] gameButtons;

    void Awake ()
    {
        canShowBanner = false;
    }

    void Start()
    {
        for (int i = 0; i < gameTabs.Length; i++)
        {
            // Copying the loop index gives each lambda its own value. Capturing i directly would
            // leave every button calling EnableTabAt(gameTabs.Length).
            int temp = i;
            gameTabs[temp].AddButtonListioner(() => { EnableTabAt(temp); });
        }
        gameBanner.SetActive(false);
        // Index 1 is the default tab. With fewer than two tabs, no index matches and every tab is
        // hidden.
        EnableTabAt(1);
    }
    /// <summary>
    /// Shows only the game buttons assigned to the player and switches to the lobby state.
    /// </summary>
    public void OnLobbyJoined()
    {
        if (gameButtons.Length > 0)
        {
            foreach (GameObject go in gameButtons)
            {
                go.SetActive(false);
            }
            // A button is shown when its GameObject name equals an assigned game string exactly.
            // Names not in the list stay hidden.
            foreach (string game in Aptitude.GameController.Instance.assginedGames)
            {
                for (int i = 0; i < gameButtons.Length; i++)
                {
                    if (gameButtons [i].name == game) {
                        gameButtons [i].SetActive (true);
                    }
                }
            }
        }

		Aptitude.UIManager.Instance.ChangeState (Aptitude.LobbyState.LOBBY);

        if (canShowBanner)
        {
            gameBanner.SetActive(false);
        }
        else
        {
            gameBanner.SetActive(false);
        }
        EnableTabAt(1);
    }

    /// <summary>
    /// Activates the tab at the given index and animates its icons in; all other tabs are hidden.
    /// </summary>
    /// <param name="index"></param>
    private void EnableTabAt(int index)
    {
        int i = 0;
        foreach (GameTab gt in gameTabs)
        {
            if (i == index)
            {
                gt.tab.SetActive(true);
                gt.titleTxt.gameObject.SetActive(true);
                for (int j = 0; j < gt.tab.transform.childCount; j++)
                {
                    Image img = gt.tab.transform.GetChild(j).GetComponent<Image>();
                    // Icons start at zero scale so the tween below grows them from nothing.
                    gt.tab.transform.GetChild(j).localScale = new Vector3(0, 0, 0);
                    // Every child of the tab needs both an Image and a GameIcon component.
                    Sprite sp = gt.tab.transform.GetChild(j).GetComponent<GameIcon>().normalSprite;
                    if (sp != null)
                    {
                        img.sprite = sp;
                    }
                }
                for (int j = 0; j < gt.tab.transform.childCount; j++)
                {
                    // The delay is j / (count × 2). With 4 icons the delays are 0, 0.125, 0.25 and
                    // 0.375 s, so the last one always starts within half a second.
                    LeanTween.scale(gt.tab.transform.GetChild(j).GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.3f).setDelay(j / (gt.tab.transform.childCount * 2f)).setEaseInOutBack();
                }
            }
            else
            {
                for (int k = 0; k < gt.tab.transform.childCount; k++)
                {
                    gt.titleTxt.gameObject.SetActive(false);
                }
                gt.tab.SetActive(false);
            }
            i++;
        }
    }
}
