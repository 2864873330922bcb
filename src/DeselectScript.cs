/*
 * Deselects every ship equipment key currently listed as selected under the "ShipYardKeys" drag
 * menu ID.
 */
using WelbeVel.UI.SK;
using UnityEngine;

public class DeselectScript : MonoBehaviour
{
    public void DeselectAll()
    {
        if (KeySelect<ShipEquipment>.S_dicCurSelectedKeys.ContainsKey("ShipYardKeys") &&
            KeySelect<ShipEquipment>.S_dicCurSelectedKeys.Count > 0)

        {
            var res = KeySelect<ShipEquipment>.S_dicCurSelectedKeys["ShipYardKeys"];
            // Goes backwards and rechecks the count each step, so keys leaving the list mid-loop
            // aren't skipped.
            for (int d = (res.Count) - 1; d >= 0 && d < res.Count; d--)
            {
                res[d].Deselect();
            }
        }
    }
}
