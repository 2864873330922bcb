// Stand-in for Unity's UnityEngine.Texture, Texture2D and Sprite; sizes only, no pixels (missing art is a blank placeholder).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width = 1;
        protected int m_Height = 1;

        /// <summary>
        /// Only width is exposed; Unity's Texture also exposes height, which is stored here but
        /// never returned.
        /// </summary>
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            s.name = texture != null ? texture.name : string.Empty;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
    }
}
