/*
 * Orbit-style shop camera that glides to a target when view settings change. SetCameraSettings or
 * UpdateCameraSettings records the pose to start from and restarts two 0-to-1 tweens, one for the
 * pivot and rotation blend and one for the distance blend. Each frame, Update can turn the target
 * by touch drag, blends from the stored pose toward the target's offset position and rotation, and
 * places the camera Distance units behind the pivot.
 */
using DG.Tweening;
using System;
using UnityEngine;

[Serializable]
public class CameraSetting
{
    public float Distance;
    /// <summary>
    /// DurationOffset times the pivot and rotation blend; DurationDistance times the distance
    /// blend.
    /// </summary>
    public float DurationOffset;
    public float DurationDistance;
    public Vector3 RotationOffset;
    public Vector3 PositionOffset;
    public bool ResetCameraTargetSwitch;
    public Ease Ease = Ease.InOutQuint;
    public bool UseTouchInput = true;
    [Space]
    public bool IgnorePitch;
    public bool IgnoreYaw;
    public bool IgnoreRoll;
}

public class ShopCamera : MonoBehaviour
{
    public Transform Target;
    public CameraTouchPanel TouchPanel;

    public CameraSetting CurrentCameraSettings;

    public float Distance;

    protected Vector3 _oldTargetPosition;
    protected Quaternion _oldTargetRotation;

    protected Vector3 _currentTargetPosition;

    /// <summary>
    /// _currentOffset and _currentDuration hold the 0..1 progress of tweens 0 and 1 and serve as
    /// blend factors in Update.
    /// </summary>
    protected float _currentOffset;

    protected Tweener[] _tweens = new Tweener[2];
    protected float _currentDuration = 1f;

    protected Quaternion _currentRotation = Quaternion.identity;

    public void SetCameraSettings(CameraSetting cameraSetting, Transform target)
    {
        CurrentCameraSettings = cameraSetting;

        KillAllTweens();

        _tweens[0] = DOVirtual.Float(0, 1, cameraSetting.DurationOffset, new TweenCallback<float>(a => _currentOffset = a)).SetEase(cameraSetting.Ease).SetUpdate(true);
        _tweens[1] = DOVirtual.Float(0, 1, cameraSetting.DurationDistance, new TweenCallback<float>(b => _currentDuration = b)).SetEase(cameraSetting.Ease).SetUpdate(true);

        if (target != null && cameraSetting.ResetCameraTargetSwitch)
        {
            target.localRotation = Quaternion.identity;
        }

        if (target != null && Target == null)
        {
            _currentRotation = target.rotation * Quaternion.Euler(cameraSetting.RotationOffset);

            _currentTargetPosition = target.position + _currentRotation * Vector3.back * Distance;

            _oldTargetRotation = _currentRotation;
            _oldTargetPosition = target.position;
        }

        // With a previous target the blend resumes from the pivot and rotation reached so far, so
        // switching mid-move has no jump; without one it starts from the camera's own transform.
        if (Target != null)
        {
            _oldTargetRotation = _currentRotation;
            _oldTargetPosition = _currentTargetPosition;
        }
        else
        {
            _oldTargetRotation = transform.rotation;
            _oldTargetPosition = transform.position;
        }

        // Assigned last because the branches above test the previous Target.
        Target = target;
    }

    public void UpdateCameraSettings(CameraSetting cameraSetting)
    {
        CurrentCameraSettings = cameraSetting;
        KillAllTweens();

        _tweens[0] = DOVirtual.Float(0, 1, cameraSetting.DurationOffset, new TweenCallback<float>(a => _currentOffset = a)).SetEase(cameraSetting.Ease).SetUpdate(true);
        _tweens[1] = DOVirtual.Float(0, 1, cameraSetting.DurationDistance, new TweenCallback<float>(b => _currentDuration = b)).SetEase(cameraSetting.Ease).SetUpdate(true);

        if (Target != null)
        {
            _oldTargetRotation = _currentRotation;
            _oldTargetPosition = _currentTargetPosition;
        }
    }

    void Update()
    {
        if (Target != null && TouchPanel != null && CurrentCameraSettings != null)
        {
            if (CurrentCameraSettings.UseTouchInput)
            {
                Vector3 euler = Target.eulerAngles;
                // Drag turns the target's yaw, not the camera, so with IgnoreYaw off the camera
                // orbits by following it.
                euler.y += TouchPanel.DragForce.x;
                Target.rotation = Quaternion.Euler(euler);
            }

            _currentTargetPosition = Vector3.Lerp(_oldTargetPosition, GetTargetPosition(), _currentOffset);
            // Lerping from the already moved Distance each frame makes it close in faster than the
            // tween curve: from 10 toward 6 at a factor of 0.5 it reads 8, then 7 if the factor
            // stays 0.5, and it equals 6 once the factor reaches 1.
            Distance = Mathf.Lerp(Distance, CurrentCameraSettings.Distance, _currentDuration);

            _currentRotation = Quaternion.Slerp(_oldTargetRotation, GetTargetRotation() * Quaternion.Euler(CurrentCameraSettings.RotationOffset), _currentOffset);
            // With identity rotation and Distance 5, the camera sits at the pivot plus (0, 0, -5),
            // looking along +z.
            transform.position = _currentTargetPosition + _currentRotation * Vector3.back * Distance;
            transform.rotation = _currentRotation;
        }
    }

    protected Vector3 GetTargetPosition()
    {
        if (Target != null)
            return Target.position + CurrentCameraSettings.PositionOffset;
        return Vector3.zero;
    }

    protected Quaternion GetTargetRotation()
    {
        if (Target != null)
        {
            if (CurrentCameraSettings.IgnorePitch || CurrentCameraSettings.IgnoreYaw || CurrentCameraSettings.IgnoreRoll)
            {
                Vector3 euler = Target.eulerAngles;
                euler.x = CurrentCameraSettings.IgnorePitch ? 0 : euler.x;
                euler.y = CurrentCameraSettings.IgnoreYaw ? 0 : euler.y;
                euler.z = CurrentCameraSettings.IgnoreRoll ? 0 : euler.z;

                return Quaternion.Euler(euler);
            }

            return Target.rotation;
        }
        return Quaternion.identity;
    }

    protected void KillAllTweens()
    {
        // Killing old tweens stops their callbacks from writing over the progress values of the
        // new ones.
        foreach (Tweener t in _tweens)
        {
            if (t != null)
                t.Kill();
        }
    }
}
