/*
 * Makes this camera cull two named layers beyond Range, while every other layer keeps the
 * far-plane distance.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour
{
    public string Layer;
    public string Layer2;
    public float Range = 30;

    void Start()
    {
        Camera c = GetComponent<Camera>();

        // Unity expects one entry per layer (32). An entry of 0 means the camera's far clip plane
        // is used.
        float[] distances = new float[32];
        // Layer and Layer2 must name existing layers, because NameToLayer returns -1 for an
        // unknown name.
        distances[LayerMask.NameToLayer(Layer)] = Range;
        distances[LayerMask.NameToLayer(Layer2)] = Range;

        c.layerCullDistances = distances;
    }
}
