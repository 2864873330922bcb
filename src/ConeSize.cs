/*
 * Widens an enemy ship's left and right cone child objects by an amount that depends on its ship
 * type. Start finds the Enemy on the root object and stops there if none exists. SetCones then
 * adds the width to each cone's X scale and, for two ship types, moves the cones on Z.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConeSize : MonoBehaviour {

    private Enemy ai;
    public List<float> SideConeSize = new List<float>();
    private ShipType currentType;
    private List<GameObject> cones = new List<GameObject>();

	// Use this for initialization
	void Start () {
        ai = transform.root.GetComponent<Enemy>();

        if (ai == null)
        {
            return;
        }

        currentType = ai.ShipType;
        SetCones();
	}

    void SetCones()
    {
        foreach (Transform _child in transform)
        {
            if (_child.name == "Right" || _child.name == "Left")
            {
                cones.Add(_child.gameObject);
            }
        }

        // SideConeSize is indexed by the integer value of ShipType, so it needs an entry at that
        // index; for example, type value 2 reads the third element.
        var increaseSize = SideConeSize[(int)currentType];

        for (int i = 0; i < cones.Count; i++)
        {
            cones[i].transform.localScale = cones[i].transform.localScale + new Vector3(increaseSize, 0, 0);

            // Adds custom offset for kai ships
            if(currentType == ShipType.Arizona || currentType == ShipType.Hashidate)
            {
                // Only the Z position is replaced; X and Y keep their current values.
                cones[i].transform.localPosition = new Vector3(cones[i].transform.localPosition.x, cones[i].transform.localPosition.y, -7);
            }
        }
    }
}
