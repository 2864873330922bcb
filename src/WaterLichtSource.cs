/*
 * Each frame, also in edit mode, sends the light transform's forward direction to the water
 * material as _WorldLightDir.
 */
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
            WaterMaterial.SetVector("_WorldLightDir", LichtSource.rotation * Vector3.forward);
        }
    }
}
