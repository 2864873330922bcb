// Stand-in for Unity's UnityEngine.RenderSettings, LightmapSettings and LightmapData (the scene's render and lightmap settings, kept in memory).
namespace UnityEngine
{
    public static class RenderSettings
    {
        static RenderSettings() { EngineHooks.Ensure(); }

        static Material s_Skybox;

        /// <summary>The scene's skybox; a scene starts with Unity's default procedural skybox.</summary>
        public static Material skybox
        {
            get
            {
                if (s_Skybox == null && !s_SkyboxCleared)
                {
                    s_Skybox = new Material(Shader.Find("Skybox/Procedural"));
                    s_Skybox.name = "Default-Skybox";
                }
                return s_Skybox;
            }
            set { s_Skybox = value; s_SkyboxCleared = value == null; }
        }

        static bool s_SkyboxCleared;

        internal static void Reset()
        {
            s_Skybox = null;
            s_SkyboxCleared = false;
        }
    }

    public static class LightmapSettings
    {
        static LightmapSettings() { EngineHooks.Ensure(); }

        static LightmapData[] s_Lightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_Lightmaps.Clone(); }
            set { s_Lightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
        }

        internal static void Reset()
        {
            s_Lightmaps = new LightmapData[0];
        }
    }

    /// <summary>
    /// Holds only the colour and direction maps; Unity's LightmapData also has a shadowMask
    /// texture.
    /// </summary>
    public sealed class LightmapData
    {
        public Texture2D lightmapColor;
        public Texture2D lightmapDir;
    }
}
