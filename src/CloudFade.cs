/*
 * Fades a cloud with the mission map zoom: each zoom event runs the zoom through alphaCurve,
 * scales the result by the material's starting alpha, and hides the renderer at 0.2 or below.
 */
using UnityEngine;

public class CloudFade : MonoBehaviour
{
    private float baseAlpha;
    
    public AnimationCurve alphaCurve;
    private const string CLOUD_ALPHA_PROPERTY = "_Alpha";
    private Material cloudmaterial;
    private MeshRenderer meshRenderer;

    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        cloudmaterial = meshRenderer.material;      //Fancy way of material instancing!
        // Read once, so the curve always scales the starting alpha rather than an already faded
        // one.
        baseAlpha = cloudmaterial.GetFloat(CLOUD_ALPHA_PROPERTY);
    }

    void OnEnable()  { MissionMap.MissionMapEvents.OnCameraZoom += OnCameraZoom; }
    void OnDisable() { MissionMap.MissionMapEvents.OnCameraZoom -= OnCameraZoom; }

    private void OnCameraZoom(float zoom)
    {
        float alpha = alphaCurve.Evaluate(zoom) * baseAlpha;

        cloudmaterial.SetFloat(CLOUD_ALPHA_PROPERTY, alpha);
        meshRenderer.enabled = alpha > 0.2;
    }
}
