using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the server refuses this game version (login error 204).
/// </summary>
public class UpdatePanel : MonoBehaviour
{
    public Text messageTxt;

    public void EnablePanel(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void Upgrade()
    {
        messageTxt.text = "Version " + Application.version + " is out of date.\nUpgrade Game to latest version";
    }
}
