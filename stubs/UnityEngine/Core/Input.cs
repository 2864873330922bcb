// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode (input state set by the host through EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        /// <summary>
        /// An axis with no stored value gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Vector3 acceleration { get { return s_Acceleration; } }
        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new System.ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        // ---- host side ----

        internal static void QueueKey(KeyCode key) { s_Queued.Add(key); }
        internal static void SetTouches(Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
        internal static void SetAcceleration(Vector3 a) { s_Acceleration = a; }

        /// <summary>A key pressed through EngineHost is down (and held) during the next frame and up in the frame after.</summary>
        internal static void BeginFrame()
        {
            s_Up = s_Down;
            s_Up.ExceptWith(s_Queued);
            s_Down = new HashSet<KeyCode>(s_Queued);
            s_Queued.Clear();
        }

        internal static void ResetState()
        {
            s_Queued.Clear();
            s_Down = new HashSet<KeyCode>();
            s_Up = new HashSet<KeyCode>();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            s_Acceleration = new Vector3(0f, 0f, -1f);
        }
    }
}
