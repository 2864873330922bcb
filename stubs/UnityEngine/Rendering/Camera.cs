// Stand-in for Unity's UnityEngine.Camera: a perspective camera placed by its transform, projecting with Screen.width/height; main is the first enabled camera tagged MainCamera.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;

        float[] m_LayerCullDistances = new float[32];

        /// <summary>Per-layer cull distances (32 entries, 0 = use farClipPlane).</summary>
        public float[] layerCullDistances
        {
            get { return (float[])m_LayerCullDistances.Clone(); }
            set
            {
                if (value == null || value.Length != 32)
                    throw new System.ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
                m_LayerCullDistances = (float[])value.Clone();
            }
        }

        public float aspect
        {
            // This is only read from the screen here, while Unity's aspect can also be set and by
            // default follows the camera's pixelRect rather than the whole screen.
            get
            {
                float h = Screen.height;
                return h > 0f ? Screen.width / h : 1f;
            }
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.enabled && cam.gameObject.CompareTag("MainCamera"))
                        return cam;
                }
                return null;
            }
        }

        /// <summary>The enabled cameras on active objects, by depth.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.enabled)
                        list.Add(cam);
                }
                // stable sort by depth
                List<Camera> sorted = new List<Camera>();
                foreach (Camera cam in list)
                {
                    int i = sorted.Count;
                    while (i > 0 && sorted[i - 1].depth > cam.depth)
                        i--;
                    sorted.Insert(i, cam);
                }
                return sorted.ToArray();
            }
        }

        float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>Viewport (0..1 across the screen; z = distance along the view direction).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            if (Mathf.Abs(z) < 1e-6f)
                z = z < 0f ? -1e-6f : 1e-6f;
            float hh = HalfHeight;
            float x = 0.5f + local.x / (2f * z * hh * aspect);
            float y = 0.5f + local.y / (2f * z * hh);
            return new Vector3(x, y, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float hh = HalfHeight;
            float z = position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * z * hh * aspect, (position.y - 0.5f) * 2f * z * hh, z);
            return t.position + t.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float w = Mathf.Max(1, Screen.width), h = Mathf.Max(1, Screen.height);
            return new Vector3(position.x / w, position.y / h, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            // This maps across the whole screen, while Unity maps through the camera's pixelRect,
            // which is the full screen only for the default viewport rect.
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        /// <summary>Ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Transform t = transform;
            float hh = HalfHeight;
            Vector3 dirLocal = new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, 1f);
            Vector3 dir = t.rotation * dirLocal;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
