/*
 * Lets the player pick one movement scheme and one camera-rotation scheme from two pairs of toggle
 * buttons. Awake binds each button to a handler with a fixed enum value. OnEnable marks the
 * buttons that match the choices stored on the Account singleton. Each click re-marks its pair and
 * passes the choice on through EventManager. Any button left unassigned is skipped.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;

public class ControlsUI : MonoBehaviour
{
    public UIButton PaddelsButton;
    public UIButton JoystickButton;
    public UIButton TiltButton;
    public UIButton TouchButton;

    /// <summary>
    /// Each delegate captures its own constant, so one handler serves both buttons of a pair; Awake
    /// runs once per object, so the listeners do not stack when the panel is re-enabled.
    /// </summary>
    protected virtual void Awake()
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.onClick.AddListener(delegate { OnMovementControls(ThrottleType.Paddels); });
        }

        if (JoystickButton != null)
        {
            JoystickButton.onClick.AddListener(delegate { OnMovementControls(ThrottleType.Joystick); });
        }

        if (TiltButton != null)
        {
            TiltButton.onClick.AddListener(delegate { OnRotateControls(ControlType.Tilt); });
        }

        if (TouchButton != null)
        {
            TouchButton.onClick.AddListener(delegate { OnRotateControls(ControlType.Touch); });
        }
    }


    /// <summary>
    /// Runs on every enable, so the marks are re-read from Account each time the panel is shown,
    /// not only the first time.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.Selected = (Singleton<Account>.Instance.MovementControls == ThrottleType.Paddels);
        }

        if (JoystickButton != null)
        {
            JoystickButton.Selected = (Singleton<Account>.Instance.MovementControls == ThrottleType.Joystick);
        }

        if (TiltButton != null)
        {
            TiltButton.Selected = (Singleton<Account>.Instance.RotateControls == ControlType.Tilt);
        }

        if (TouchButton != null)
        {
            TouchButton.Selected = (Singleton<Account>.Instance.RotateControls == ControlType.Touch);
        }
    }

    /// <summary>
    /// When both buttons are assigned, exactly one of Paddels and Joystick ends up selected; the
    /// enum is cast to int because EventManager takes the scheme as a number.
    /// </summary>
    protected virtual void OnMovementControls(ThrottleType throttleType)
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.Selected = throttleType == ThrottleType.Paddels;
        }

        if (JoystickButton != null)
        {
            JoystickButton.Selected = throttleType == ThrottleType.Joystick;
        }

        EventManager.SetMovementControl((int) throttleType);
    }

    protected virtual void OnRotateControls(ControlType rotateControls)
    {
        if (TiltButton != null)
        {
            TiltButton.Selected = rotateControls == ControlType.Tilt;
        }

        if (TouchButton != null)
        {
            TouchButton.Selected = rotateControls == ControlType.Touch;
        }

        EventManager.SetCameraControl((int) rotateControls);
    }
}
