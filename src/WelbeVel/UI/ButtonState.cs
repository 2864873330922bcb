/*
 * Four button states, with None at 0 followed by DisableButton, SelectButton and HideButton.
 */
namespace WelbeVel.UI
{
    public enum ButtonState { None, DisableButton, SelectButton, HideButton }
}
