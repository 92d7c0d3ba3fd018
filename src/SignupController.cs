/*
 * Shows or hides its own GameObject through EnablePanel.
 */
using UnityEngine;

public class SignupController : MonoBehaviour
{
    public void EnablePanel(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
