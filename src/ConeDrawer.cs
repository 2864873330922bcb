/*
 * Water subclass that, after the base grid snapping each frame, also in edit mode, gives Material
 * the inverse of Point's local-to-world matrix as _Transform.
 */
using UnityEngine;
using WelbeVel.Water;

[ExecuteInEditMode]
public class ConeDrawer : Water
{
    //Handle the cone shaded effect here
    public Transform Point;
    public Material Material;

    protected override void Update()
    {
        base.Update();

        if (Material != null)
        {
            Material.SetMatrix("_Transform", Point.localToWorldMatrix.inverse);
        }
    }
}
