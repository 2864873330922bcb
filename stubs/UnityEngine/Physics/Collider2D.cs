// Stand-in for Unity's UnityEngine.Collider2D and BoxCollider2D (2D physics shapes; state only, nothing queries them).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds
        {
            // A zero-size box at the offset point here, while Unity's bounds enclose the
            // collider's actual shape.
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(offset), Vector3.zero);
                b.Encapsulate(t.TransformPoint(new Vector3(offset.x - h.x, offset.y - h.y, 0f)));
                b.Encapsulate(t.TransformPoint(new Vector3(offset.x + h.x, offset.y - h.y, 0f)));
                b.Encapsulate(t.TransformPoint(new Vector3(offset.x - h.x, offset.y + h.y, 0f)));
                b.Encapsulate(t.TransformPoint(new Vector3(offset.x + h.x, offset.y + h.y, 0f)));
                return b;
            }
        }
    }
}
