/*
 * Fades a treasure object in as the player approaches and reports the player's distance band
 * through EventManager every frame. It also keeps billboard transforms turned toward the camera
 * around the vertical axis and forwards trigger enter and empty events. Start waits one frame,
 * then finds the player and camera, copies the renderer materials with their starting colours,
 * hides them and subscribes to the trigger. Update does nothing until Start has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WelbeVel;
public class TreasureObjectMission : MonoBehaviour
{
    /// <summary>
    /// The trigger.
    /// </summary>
    private TriggerObject trigger;

    /// <summary>
    /// The player.
    /// </summary>
    private Transform player;

    [SerializeField]
    private RendererGroup[] fadeRenderers;
    [SerializeField]
    private Transform[] faceCameraTransforms;

    private MaterialGroup[] fadeMaterials;

    private Transform mainCam;

    /// <summary>
    /// Both values are compared with the squared distance: the object is invisible beyond 30000 and
    /// fully opaque at 500.
    /// </summary>
    private const float FADE_DISTANCE_START = 30000f;
    private const float FADE_DISTANCE_MAX = 500f;
    /// <summary>
    /// Last alpha applied, from 0 at or beyond the start distance to 1 at the max distance.
    /// </summary>
    private float distanceFactor;

    private Transform _transform;
    

    /// <summary>
    /// Monobehaviour Start Function
    /// </summary>
    IEnumerator Start()
    {
		    yield return null;


        _transform = transform;

        player = EventManager.RequestPlayer();
        mainCam = Camera.main.transform;

        List<MaterialGroup> materialsList = new List<MaterialGroup>();
        for (int i = 0; i < fadeRenderers.Length; i++)
        {
            for (int j = 0; j < fadeRenderers[i].Renderers.Length; j++)
            {
                // Renderer.material gives each renderer its own material instance, so the fade
                // changes only this object.
                materialsList.Add(new MaterialGroup(fadeRenderers[i].Renderers[j].material, fadeRenderers[i].ShaderColor));
            }
        }

        fadeMaterials = materialsList.ToArray();

        // DefaultColor was captured in the MaterialGroup constructor before this zeroing, so
        // Update can restore the original colour channels.
        for (int i = 0; i < fadeMaterials.Length; i++)
        {
            Color col = fadeMaterials[i].Material.GetColor(fadeMaterials[i].ShaderColor);
            fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, 0));
        }

        trigger = GetComponent<TriggerObject>();
        trigger.OnTriggerEnterEvent += TriggerEnter;
        trigger.OnTriggerEmptyEvent += TriggerEmpty;
        
        _init = true;
    }
    private bool _init;
    /// <summary>
    /// Also squared distances: 45000 is about 212 units and 800000 about 894.
    /// </summary>
    private float CloseDistance = 45000;
    private float MediumDistance = 800000;

    protected void Update()
    {
        if (!_init) return;
        var initialDistanceFactor = distanceFactor;

        // Squared distance avoids a square root, which is why every threshold is squared to match.
        var dif = (player.position - _transform.position).sqrMagnitude;
        if (dif < CloseDistance)
        {
            // close
            EventManager.TreasureCloseDistance();
        }
        else if (dif < MediumDistance)
        {
            // medium
            EventManager.TreasureMediumDistance();
        }
        else
        {
            // far away
            EventManager.TreasureFarDistance();
        }
        // A squared distance of 15250 lies halfway and gives an alpha of 0.5.
        distanceFactor = Mathf.Clamp01((dif - FADE_DISTANCE_START) / (FADE_DISTANCE_MAX - FADE_DISTANCE_START));

        // Materials are rewritten only when the factor has changed, so nothing is written while
        // the player stays beyond the start distance.
        if (initialDistanceFactor != distanceFactor)
        {
            for (int i = 0; i < fadeMaterials.Length; i++)
            {
                Color col = fadeMaterials[i].DefaultColor;
                fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, distanceFactor));
            }            
        }

        for (int i = 0; i < faceCameraTransforms.Length; i++)
        {
            faceCameraTransforms[i].LookAt(mainCam);
            // Keeps only the yaw, so the transforms turn but stay upright.
            faceCameraTransforms[i].eulerAngles = new Vector3(0, faceCameraTransforms[i].eulerAngles.y, 0);
        }
    }

    void TriggerEnter()
    {
        EventManager.PlayerTreasureEnter();
    }

    void TriggerEmpty()
    {
        EventManager.PlayerTreasureExit();

    }

    [System.Serializable]
    private class RendererGroup
    {
        public Renderer[] Renderers;
        public string ShaderColor = "_Color";
    }

    [System.Serializable]
    private class MaterialGroup
    {
        public Material Material;
        public Color DefaultColor;
        public string ShaderColor = "_Color";

        /// <summary>
        /// Reads the colour at construction, so it holds the material's colour from before Start
        /// hides it.
        /// </summary>
        public MaterialGroup(Material material, string shaderColor)
        {
            Material = material;
            ShaderColor = shaderColor;
            DefaultColor = material.GetColor(shaderColor);
        }
    }
}
