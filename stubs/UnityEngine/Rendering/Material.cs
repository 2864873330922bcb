// Stand-in for Unity's UnityEngine.Material and Shader; a material keeps its named properties in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader shader;
            // Any non-null name yields a shader, created on first request, while Unity's
            // Shader.Find returns null for a name with no shader in the project.
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>A copy of the source's shader and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in source.m_TextureScales) m_TextureScales[p.Key] = p.Value;
            foreach (var p in source.m_TextureOffsets) m_TextureOffsets[p.Key] = p.Value;
            foreach (var p in source.m_Matrices) m_Matrices[p.Key] = p.Value;
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name)
        {
            // This is true only for names set on this material, while Unity asks whether the
            // shader declares the property, set or not.
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name)
                || m_Textures.ContainsKey(name) || m_Matrices.ContainsKey(name);
        }

        public float GetFloat(string name)
        {
            float v;
            // A name never set gives 0, while Unity gives the shader's default for a property it
            // declares.
            return m_Floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c))
                return c;
            Vector4 v;
            if (m_Vectors.TryGetValue(name, out v))
                return new Color(v.x, v.y, v.z, v.w);
            return default(Color);
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; m_Vectors.Remove(name); }

        public Vector4 GetVector(string name)
        {
            Vector4 v;
            if (m_Vectors.TryGetValue(name, out v))
                return v;
            Color c;
            if (m_Colors.TryGetValue(name, out c))
                return new Vector4(c.r, c.g, c.b, c.a);
            return Vector4.zero;
        }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; m_Colors.Remove(name); }

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public void SetTextureScale(string name, Vector2 value) { m_TextureScales[name] = value; }

        public Matrix4x4 GetMatrix(string name)
        {
            Matrix4x4 m;
            return m_Matrices.TryGetValue(name, out m) ? m : Matrix4x4.identity;
        }

        public void SetMatrix(string name, Matrix4x4 value) { m_Matrices[name] = value; }
    }
}
