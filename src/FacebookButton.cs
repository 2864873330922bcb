using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// This class is in charge of linking the face book button
/// </summary>
[RequireComponent(typeof(UIButton))]
public class FacebookButton : MonoBehaviour
{
    /// <summary>
    /// The UI button
    /// </summary>
    protected UIButton UIButton;

    #region MonoBehaviour Functions
    protected virtual void Awake()
    {
        // RequireComponent guarantees the button exists, so no null check is made here.
        this.UIButton = this.GetComponent<UIButton>();
        this.UIButton.onClick.AddListener(OnClick);
    }
    #endregion

    #region Class Functions
    /// <summary>
    /// Opens the external page through the platform's URL handler; this leaves the game in the
    /// foreground only if the platform allows it.
    /// </summary>
    protected virtual void OnClick()
    {
        // Open the Facebook link
        Application.OpenURL("https://www.facebook.com/WelbeVel/");
    }
    #endregion
}
