using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
/// <summary>
/// This class is in charge of colouring the image when the button's interactable state changes
/// </summary>
public class ButtonAlpha : MonoBehaviour
{
    public Image Image;
    public UIButton UIButton;

    [Space]
    public Color InteractableOff;
    public Color InteractableOn;

    #region MonoBehaviour Functions
    private void Awake()
    {
        if (UIButton != null)
        {
            // Without a button reference the image colour never changes.
            UIButton.onInteractable.AddListener(OnInteractable);
        }
    }
    #endregion

    #region Class Functions
    private void OnInteractable(bool value)
    {
        if (Image != null)
        {
            // True gives the interactable colour, false the dimmed one.
            Image.color = value ? InteractableOn : InteractableOff;
        }
    }
    #endregion
}
