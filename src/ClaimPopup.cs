using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The header's game-time popup: auto-claim and print switches, and the claim of a ticket by its number.
/// </summary>
public class ClaimPopup : MonoBehaviour
{
    public Toggle autoClaimToggle;
    public Toggle printToggle;
    public InputField ticketField;
    public Button claimBtn;

    void Awake()
    {
        claimBtn.onClick.RemoveAllListeners();
        claimBtn.onClick.AddListener(OnClaimClicked);
    }

    void OnClaimClicked()
    {
        Aptitude.UIManager.Instance.ClaimTicket(ticketField.text.Trim());
        ticketField.text = string.Empty;
    }

    public void EnablePopup(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
