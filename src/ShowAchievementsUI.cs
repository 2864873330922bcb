/*
 * Registers a click handler on the required UIButton. For a signed-in local user it opens the
 * platform achievements screen. Otherwise it asks SocialManager to sign in and shows nothing on
 * that click.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using WelbeVel.SocialPlatforms;
using WelbeVel.UI;

/// <summary>
/// This class is in charge of showing the achievements
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ShowAchievementsUI : MonoBehaviour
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
            Social.ShowAchievementsUI();
        }
        else
        {
            ILeaderboard leaderboard = Social.CreateLeaderboard();
            SocialManager.SignIn();
        }
    }

    private void Callback(bool success)
    {
    }
    #endregion
}
