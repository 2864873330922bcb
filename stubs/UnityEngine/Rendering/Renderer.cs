// Stand-in for Unity's UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer); they keep materials and settings, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        /// <summary>World bounds: the renderer holds no mesh, so a point at its transform.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copies of its shared materials.</summary>
        public Material material
        {
            get
            {
                Instantiate();
                return m_Materials.Length > 0 ? m_Materials[0] : null;
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        void Instantiate()
        {
            if (m_Instanced)
                return;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                {
                    Material copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                }
            }
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] next = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(m_Positions, next, Mathf.Min(next.Length, m_Positions.Length));
                m_Positions = next;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new System.IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds: " + index);
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }
    }
}
