/*
 * Holds a set of slots, keys and other owners. On Awake, if no interactors were assigned, it
 * collects every active SlotAndKeyOwner in the scene, itself included.
 */
using UnityEngine;

namespace WelbeVel.UI
{
  public class SlotAndKeyOwner : MonoBehaviour
  {
    public UISlotBasic[] slots;
    public UIKeyBasic[] keys;
    public SlotAndKeyOwner[] interactors;

    private void Awake()
    {
      if (interactors.Length == 0)
      {
        interactors = FindObjectsOfType<SlotAndKeyOwner>();
        if (interactors.Length == 0)
        {
          Debug.Log("Couldn't find interactors.");
        }
        else
        {
          Debug.Log("Didn't manually specificy interactors. Automatically searched them.");
        }
      }
    }
  }
}
