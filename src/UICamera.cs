/*
 * When its menu opens, passes CameraSetting and Target to the scene's ShopCamera; it searches
 * again on later opens until one is found.
 */
using UnityEngine;
using WelbeVel.UI;

public class UICamera : MonoBehaviour, IMenuOpen
{
    public CameraSetting CameraSetting;
    public Transform Target;

    protected ShopCamera _shopCamera;

    public void MenuOpen()
    {
        if (_shopCamera == null)
        {
            _shopCamera = FindObjectOfType<ShopCamera>();
        }

        if (_shopCamera != null)
        {
            _shopCamera.SetCameraSettings(CameraSetting, Target);
        }
    }
}
