// Stand-in for Unity's UnityEngine.LOD and LODGroup; keeps the levels, their bounds and a forced level.
namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        LOD[] m_LODs = new LOD[0];
        int m_ForcedLOD = -1;

        public Vector3 localReferencePoint;
        public float size = 1f;

        public void SetLODs(LOD[] lods)
        {
            m_LODs = lods != null ? (LOD[])lods.Clone() : new LOD[0];
        }

        public void ForceLOD(int index)
        {
            m_ForcedLOD = index < 0 ? -1 : index;
        }

        /// <summary>Fits the reference point and size around the levels' renderers.</summary>
        public void RecalculateBounds()
        {
            bool any = false;
            Bounds b = new Bounds(transform.position, Vector3.zero);
            foreach (LOD lod in m_LODs)
            {
                if (lod.renderers == null)
                    continue;
                foreach (Renderer r in lod.renderers)
                {
                    if (r == null)
                        continue;
                    if (!any)
                        b = r.bounds;
                    else
                        b.Encapsulate(r.bounds);
                    any = true;
                }
            }
            localReferencePoint = transform.InverseTransformPoint(b.center);
            // This size comes from world-space extents without undoing the transform's scale,
            // while Unity keeps LODGroup.size in local space, so the two differ on a scaled
            // object.
            Vector3 s = b.size;
            size = Mathf.Max(s.x, Mathf.Max(s.y, s.z));
        }
    }
}
