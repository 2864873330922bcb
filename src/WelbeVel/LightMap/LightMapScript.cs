/*
 * Captures the baked lightmap assignments of this object and its child renderers, then restores
 * them at runtime by registering their lightmap textures in the scene's lightmap list. Setting
 * FillData in the editor triggers a capture on the next gizmo draw and clears the flag, while
 * Start reapplies the stored data. A capture must come before ApplyLights, because ApplyLights
 * reads the serialized Renderers array.
 */
namespace WelbeVel.LightMap
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]
    public class LightMapScript : MonoBehaviour
    {
        public bool FillData;
        [SerializeField]
        private RendererInfo[] Renderers;

        private void OnDrawGizmos()
        {
            if (this.FillData)
            {
                // Runs the capture once, then clears the flag so later gizmo draws skip it.
                this.FillRenderersData();
                this.FillData = false;
            }
        }

        private void Start()
        {
            this.ApplyLights();
        }

        public void FillRenderersData()
        {
            List<Renderer> list = new List<Renderer>(base.transform.GetComponentsInChildren<Renderer>());
            Renderer item = base.transform.GetComponent<Renderer>();
            if (item != null)
            {
                list.Add(base.transform.GetComponent<Renderer>());
            }
            List<RendererInfo> list2 = new List<RendererInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                RendererInfo info = new RendererInfo {
                    Renderer = list[i],
                    LightmapOffsetScale = list[i].lightmapScaleOffset,
                    LightmapIndex = list[i].lightmapIndex
                };
                // Renderers with index -1 are not lightmapped, so they are left out of the stored
                // array.
                if (info.LightmapIndex != -1)
                {
                    info.LightmapTexture = LightmapSettings.lightmaps[info.LightmapIndex].lightmapColor;
                    info.LightmapDirTexture = LightmapSettings.lightmaps[info.LightmapIndex].lightmapDir;
                    list2.Add(info);
                }
            }
            this.Renderers = list2.ToArray();
        }

        [ContextMenu("ApplyLights")]
        public void ApplyLights()
        {
            List<LightmapData> list = new List<LightmapData>(LightmapSettings.lightmaps);
            for (int i = 0; i < this.Renderers.Length; i++)
            {
                RendererInfo item = this.Renderers[i];
                // Matches by color texture reference, so a lightmap already in the scene list is
                // reused; a texture found at slot 2 gives index 2.
                int index = list.FindIndex(a => a.lightmapColor == item.LightmapTexture);
                if ((index == -1) && (item.LightmapTexture != null))
                {
                    list.Add(new LightmapData {
                        lightmapColor = item.LightmapTexture,
                        lightmapDir = item.LightmapDirTexture
                    });
                    // A texture not yet in the list is appended; with 3 existing entries, it gets
                    // index 3.
                    index = list.Count - 1;
                }
                if (item.Renderer != null)
                {
                    item.Renderer.lightmapIndex = index;
                    item.Renderer.lightmapScaleOffset = item.LightmapOffsetScale;
                }
            }
            // Writes back the list, including appended entries, so the indices assigned above
            // point at valid slots.
            LightmapSettings.lightmaps = list.ToArray();
        }

        [Serializable]
        private struct RendererInfo
        {
            public Renderer Renderer;
            public int LightmapIndex;
            public Vector4 LightmapOffsetScale;
            public Texture2D LightmapTexture;
            public Texture2D LightmapDirTexture;
        }
    }
}
