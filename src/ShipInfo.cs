using UnityEngine;

/// <summary>
/// Sits on every hull prefab: how big the hull is, how far the camera zooms out for it and which
/// renderer carries its skin.
/// </summary>
public class ShipInfo : MonoBehaviour
{
    public float ShipSize = 10f;

    public float zoomDistance = 50f;

    public MeshRenderer MeshRenderer;

    /// <summary>
    /// Hides the hull's flags, for previews that show the bare model.
    /// </summary>
    public void DisableFlag()
    {
        Flag[] flags = gameObject.GetComponentsInChildren<Flag>(true);
        for (int i = 0; i < flags.Length; i++)
        {
            flags[i].gameObject.SetActive(false);
        }
    }
}
