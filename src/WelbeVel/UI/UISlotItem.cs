/*
 * Holds the registration ID of a slot group, a static per-ID list of selected advanced keys, and a
 * scale tween on SlotTransform. SlotTransform is hidden in the inspector and must be set before
 * ScaleTween runs.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace WelbeVel.UI
{
  public class UISlotItem : MonoBehaviour
  {
    public static Dictionary<string, List<UIKeyAdvanced>> S_dicCurSelectedKeys = new Dictionary<string, List<UIKeyAdvanced>>();

    public string RegistrationID;

    [HideInInspector]
    public Transform SlotTransform;

    protected Tween curTween;

    public virtual void ScaleTween(float p_newSize)
    {
      // Scales over one second; the tweener is kept only in a local, and curTween is not assigned
      // here.
      Tweener tweener = SlotTransform.DOScale(p_newSize, 1f);
    }
  }
}
