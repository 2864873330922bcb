/*
 * List item for a flag that adds an icon image; OnLevelRequired raises the hub event that opens
 * the upgrade page.
 */
using UnityEngine;
using DG.Tweening;

using WelbeVel;
using UnityEngine.UI;
using WelbeVel.Serialize;
using WelbeVel.Hub;
using WelbeVel.Utility;
using WelbeVel.UI;

namespace WelbeVel.Hub {
  public class FlagListItem : BuySelectListItem {

    [Header("Flag info")]
    public Image FlagIconImage;

    public void OnLevelRequired () {
      HubEvents.OpenUpgradePage();
    }
  }
}
