using UnityEngine;

[ExecuteInEditMode]
public class WaterLichtSource : MonoBehaviour
{
    public Transform LichtSource;
    public Material WaterMaterial;

    void Update()
    {
        if(LichtSource != null && WaterMaterial != null)
        {
            // The direction comes from this object's forward vector and not from LichtSource;
            // LichtSource only has to be non-null.
            WaterMaterial.SetVector("_WorldLightDir", transform.rotation * Vector3.forward);
        }
    }
}
