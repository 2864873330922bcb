// The one host hook of the engine stand-in (not a Unity API): runs frames, sets input and device settings, resets and restarts the engine.
using System;

namespace UnityEngine
{
    public static class EngineHost
    {
        const float DefaultDt = 1f / 60f;

        /// <summary>Raised at the start of every frame, after time and input advanced.</summary>
        public static event Action BeforeFrame;

        /// <summary>Raised every frame after LateUpdate, before end-of-frame coroutines and destroys.</summary>
        public static event Action AfterFrame;

        /// <summary>Raised once per fixed step, after the FixedUpdate messages (Time.deltaTime is the fixed step then).</summary>
        public static event Action FixedStep;

        /// <summary>Raised by Reset and Restart after the engine was cleared, so other stand-ins clear their static state.</summary>
        public static event Action OnReset;

        // ---- device settings (kept by Restart; Reset restores the defaults) ----

        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int ScreenWidth = 1920;
        public static int ScreenHeight = 1080;

        /// <summary>The last URL given to Application.OpenURL (null if none since the last Reset/Restart).</summary>
        public static string LastOpenedUrl { get { return Application.s_LastOpenedUrl; } }

        // ---- frames ----

        /// <summary>Runs one frame of dt seconds (unscaled): Start, FixedUpdate, Update, coroutines and invokes, LateUpdate, end of frame, destroys.</summary>
        public static void Frame(float dt = DefaultDt)
        {
            Engine.RunFrame(dt);
        }

        public static void Frames(int n, float dt = DefaultDt)
        {
            for (int i = 0; i < n; i++) Engine.RunFrame(dt);
        }

        /// <summary>Runs frames of dt until the given unscaled seconds have passed (at least one frame).</summary>
        public static void RunFor(float seconds, float dt = DefaultDt)
        {
            if (dt <= 0f) dt = DefaultDt;
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            if (n < 1) n = 1;
            Frames(n, dt);
        }

        // ---- input ----

        /// <summary>The key is down (GetKeyDown and GetKey) during the next frame, and up (GetKeyUp) in the frame after.</summary>
        public static void PressKey(KeyCode key) { Input.QueueKey(key); }

        /// <summary>The touches Input reports from now on, until the next call (no argument: no touches).</summary>
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

        public static void SetAcceleration(Vector3 acceleration) { Input.SetAcceleration(acceleration); }

        // ---- application messages ----

        public static void SendApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused, true); }
        public static void SendApplicationFocus(bool focused) { Engine.SendToAll("OnApplicationFocus", focused, true); }

        // ---- reset and restart ----

        /// <summary>
        /// A clean engine: every object destroyed (OnDisable/OnDestroy run), PlayerPrefs cleared in memory and on disk,
        /// time, scenes, input and device settings back to their defaults. A path given becomes Application.persistentDataPath.
        /// </summary>
        public static void Reset(string persistentDataPath = null)
        {
            Engine.DestroyAll();
            ClearEngine();
            if (persistentDataPath != null) Application.SetPersistentDataPath(persistentDataPath);
            PlayerPrefs.Clear();
            Platform = RuntimePlatform.Android;
            SystemLanguage = SystemLanguage.English;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ScreenWidth = 1920;
            ScreenHeight = 1080;
            Raise(OnReset);
        }

        /// <summary>
        /// A run begins on a device: its data folder becomes Application.persistentDataPath and the PlayerPrefs saved
        /// there are read back.
        /// </summary>
        public static void Start(string persistentDataPath)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// As a new run of the game: OnApplicationQuit is sent, PlayerPrefs are saved, every object is destroyed,
        /// time, scenes and input are reset, and PlayerPrefs are read back from their file.
        /// </summary>
        public static void Restart()
        {
            Engine.SendToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            Engine.DestroyAll();
            ClearEngine();
            PlayerPrefs.Reload();
            Raise(OnReset);
        }

        static void ClearEngine()
        {
            Scheduler.Clear();
            Time.ResetClock();
            SceneManagement.SceneManager.ResetState();
            Input.ResetState();
            Random.ResetState();
            Resources.ClearCache();
            Application.s_LastOpenedUrl = null;
        }

        // ---- raising ----

        internal static void RaiseBeforeFrame() { Raise(BeforeFrame); }
        internal static void RaiseAfterFrame() { Raise(AfterFrame); }
        internal static void RaiseFixedStep() { Raise(FixedStep); }

        static void Raise(Action e)
        {
            if (e == null) return;
            foreach (Delegate d in e.GetInvocationList())
            {
                try { ((Action)d)(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
