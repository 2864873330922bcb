/*
 * Hides this menu's own GameObject when its close button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.UI;

public class ShopMenuUI : MonoBehaviour
{
    public void OnCloseButton()
    {
        this.gameObject.SetActive(false);
    }
}
