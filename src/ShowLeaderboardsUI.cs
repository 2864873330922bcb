/*
 * Registers a click handler on the required UIButton. It shows the platform leaderboard screen for
 * a signed-in local user and otherwise starts authentication.
 */
using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// This class is in charge of shows leader boards
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ShowLeaderboardsUI : MonoBehaviour
{
    /// <summary>
    /// The UI button
    /// </summary>
    protected UIButton UIButton;

    #region MonoBehaviour Functions
    protected virtual void Awake()
    {
        this.UIButton = this.GetComponent<UIButton>();
        this.UIButton.onClick.AddListener(OnClick);
    }
    #endregion

    #region Class Functions
    protected virtual void OnClick()
    {
       
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Debug.Log("Trying to activate");
            if (Social.localUser != null)
            {
                Debug.Log("Trying to authenticate");
                // Callback has an empty body, so a successful sign-in does not open the
                // leaderboard; a later click does.
                Social.localUser.Authenticate(Callback);
            }
        }
    }

    private void Callback(bool success)
    {  
    }
    #endregion
}
