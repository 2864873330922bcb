using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

/// <summary>
/// This class is in charge of updating the notification icon and displaying the notifications
/// </summary>
public class HeaderNotification : MonoBehaviour
{
    /// <summary>
    /// THe number of the notifications
    /// </summary>
    public GameObject Notification;

    /// <summary>
    /// THe text
    /// </summary>
    public Text Text;

    #region MonoBehaviour Functions
    private void OnEnable()
    {
        PowerUpsManager.OnPowerUpsUpdated += OnPowerUpsUpdated;
        // Refreshes at once so the badge is correct before any update event.
        this.OnPowerUpsUpdated();
    }

    private void OnDisable()
    {
        PowerUpsManager.OnPowerUpsUpdated -= OnPowerUpsUpdated;
    }
    #endregion

    #region Class Functions
    private void OnPowerUpsUpdated()
    {
        int amount = Singleton<PowerUpsManager>.Instance.GetPowerUpsCount();
        // The badge shows only for a positive count; otherwise it is hidden and the text is left
        // unchanged.
        if (amount > 0)
        {
            this.Notification.SetActive(true);
            this.Text.text = amount.ToString();
        }
        else
        {
            this.Notification.SetActive(false);
        }
    }
    #endregion
}
