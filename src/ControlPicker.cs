/*
 * Shows the current camera control type on a button and cycles it, storing the choice in
 * EventManager; the starting value arrives through the callback passed to GetCameraControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPicker : MonoBehaviour
{
    public Text buttonText;
    private ControlType rotateControlInput;
    private int index;

    void Start()
    {
        EventManager.GetCameraControl(SetControlType);
    }

    private void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
        index = control;

        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                break;
            case ControlType.Touch:
                break;
            default:
                break;
        }

        buttonText.text = rotateControlInput.ToString();
    }

    public void SwitchControls()
    {
        index++;

        // Wraps to 0 at the first undefined integer, so any numeric gap in ControlType also sends
        // the choice back to 0.
        if (!System.Enum.IsDefined(typeof(ControlType), index))
        {
            index = 0;
        }

        SetControlType(index);
        EventManager.SetCameraControl(index);
    }
}
