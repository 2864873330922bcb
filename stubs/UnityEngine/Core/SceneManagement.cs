// Stand-in for Unity's UnityEngine.SceneManagement (records loaded scenes and the active scene; loading creates no objects).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.NameOf(m_Handle); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(m_Handle); } }
        public bool isLoaded { get { return SceneManager.IsLoadedHandle(m_Handle); } }

        public bool IsValid() { return m_Handle != 0 && SceneManager.NameOf(m_Handle) != null; }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        sealed class PendingOp
        {
            public AsyncOperation Op;
            public string Name;
            public LoadSceneMode Mode;
            public bool Unload;
            public int IssuedFrame;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        const string FirstSceneName = "Main";

        static readonly List<SceneInfo> s_Scenes = new List<SceneInfo>();
        static readonly Dictionary<string, int> s_BuildIndex = new Dictionary<string, int>();
        static readonly List<PendingOp> s_Pending = new List<PendingOp>();
        static int s_NextHandle;
        static int s_Active;

        static SceneManager() { ResetState(); }

        internal static void ResetState()
        {
            s_Scenes.Clear();
            s_BuildIndex.Clear();
            s_Pending.Clear();
            s_NextHandle = 0;
            SceneInfo first = NewScene(FirstSceneName);
            first.Loaded = true;
            s_Active = first.Handle;
        }

        /// <summary>
        /// Build indices are handed out in the order names are first seen, so the first scene gets
        /// 0; Unity instead takes them from the Build Settings list.
        /// </summary>
        static int IndexFor(string name)
        {
            int index;
            if (!s_BuildIndex.TryGetValue(name, out index))
            {
                index = s_BuildIndex.Count;
                s_BuildIndex[name] = index;
            }
            return index;
        }

        static SceneInfo NewScene(string name)
        {
            SceneInfo s = new SceneInfo();
            s.Handle = ++s_NextHandle;
            s.Name = name;
            s.BuildIndex = IndexFor(name);
            s_Scenes.Add(s);
            return s;
        }

        static SceneInfo Find(int handle)
        {
            foreach (SceneInfo s in s_Scenes) if (s.Handle == handle) return s;
            return null;
        }

        static SceneInfo FindLoaded(string name)
        {
            foreach (SceneInfo s in s_Scenes) if (s.Loaded && (s.Name == name || ("Assets/Scenes/" + s.Name + ".unity") == name)) return s;
            return null;
        }

        internal static int ActiveHandle { get { return s_Active; } }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return "DontDestroyOnLoad";
            SceneInfo s = Find(handle);
            return s == null ? null : s.Name;
        }

        internal static int BuildIndexOf(int handle)
        {
            SceneInfo s = Find(handle);
            return s == null ? -1 : s.BuildIndex;
        }

        internal static bool IsLoadedHandle(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return true;
            SceneInfo s = Find(handle);
            return s != null && s.Loaded;
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneInfo s = Find(scene.handle);
            if (s == null || !s.Loaded) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            if (s.Handle == s_Active) return true;
            s_Active = s.Handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            SceneInfo s = FindLoaded(name);
            return new Scene(s == null ? 0 : s.Handle);
        }

        static string NameForIndex(int buildIndex)
        {
            foreach (KeyValuePair<string, int> p in s_BuildIndex) if (p.Value == buildIndex) return p.Key;
            return "Scene" + buildIndex;
        }

        // ---- loading ----

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// An index that no name has received yet loads a scene named Scene plus the index, while
        /// Unity logs an error and loads nothing for an index outside the Build Settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameForIndex(sceneBuildIndex), LoadSceneMode.Single); }

        /// <summary>Loads at once (Unity finishes it at the start of the next frame; no objects are created here either way).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name loads here, while Unity logs an error and loads nothing for a scene that is
            // not in the Build Settings.
            DoLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Any name is queued here, while Unity returns null for a scene that is not in the
            // Build Settings.
            return Enqueue(sceneName, mode, false);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // The only loaded scene can still be queued for unloading here, while Unity refuses to
            // unload the last loaded scene.
            if (FindLoaded(sceneName) == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            return Enqueue(sceneName, LoadSceneMode.Additive, true);
        }

        static AsyncOperation Enqueue(string name, LoadSceneMode mode, bool unload)
        {
            PendingOp p = new PendingOp();
            p.Op = new AsyncOperation();
            p.Name = name;
            p.Mode = mode;
            p.Unload = unload;
            p.IssuedFrame = Time.s_FrameCount;
            s_Pending.Add(p);
            return p.Op;
        }

        /// <summary>Each frame: operations issued on earlier frames complete in order; one held by allowSceneActivation = false waits at 0.9 and holds the queue.</summary>
        internal static void ProcessOperations()
        {
            while (s_Pending.Count > 0)
            {
                PendingOp p = s_Pending[0];
                if (p.IssuedFrame >= Time.s_FrameCount) return;
                if (!p.Unload && !p.Op.allowSceneActivation)
                {
                    p.Op.SetProgress(0.9f);
                    return;
                }
                s_Pending.RemoveAt(0);
                if (p.Unload) DoUnload(p.Name);
                else DoLoad(p.Name, p.Mode);
                p.Op.Complete();
            }
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                List<SceneInfo> old = new List<SceneInfo>();
                foreach (SceneInfo s in s_Scenes) if (s.Loaded) old.Add(s);
                Engine.DestroyScene(h => h != DontDestroyOnLoadHandle);
                foreach (SceneInfo s in old)
                {
                    s.Loaded = false;
                }
                s_Scenes.RemoveAll(s => !s.Loaded);
            }
            SceneInfo scene = NewScene(name);
            scene.Loaded = true;
            if (mode == LoadSceneMode.Single)
            {
                s_Active = scene.Handle;
            }
        }

        static void DoUnload(string name)
        {
            SceneInfo s = FindLoaded(name);
            if (s == null) return;
            int handle = s.Handle;
            Engine.DestroyScene(h => h == handle);
            s.Loaded = false;
            s_Scenes.Remove(s);
            if (s_Active == handle)
            {
                SceneInfo next = null;
                foreach (SceneInfo o in s_Scenes) if (o.Loaded) { next = o; break; }
                if (next != null)
                {
                    s_Active = next.Handle;
                }
            }
        }
    }
}
