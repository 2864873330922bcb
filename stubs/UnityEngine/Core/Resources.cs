// Stand-in for Unity's UnityEngine.Resources and TextAsset (assets read from a Resources/ folder next to the running assembly; missing art is null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        readonly string m_Text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
            m_Bytes = Encoding.UTF8.GetBytes(m_Text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
            m_Text = Encoding.UTF8.GetString(m_Bytes);
        }

        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>();
        static readonly string[] s_Extensions = { ".json", ".txt", ".bytes", ".asset", ".xml", ".csv", "" };

        /// <summary>The Resources folder: beside the running assembly (Game.csproj copies Resources/** there).</summary>
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// A TextAsset for a text file; a ScriptableObject of the asked type (or of the type a JSON file names
        /// in "$type") filled from the JSON by JsonUtility. Anything else (art, prefabs) is not there: null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            // One asset per path, as in Unity: a later load of the same path hands back the same object.
            List<Object> cached;
            if (!s_Cache.TryGetValue(path, out cached)) { cached = new List<Object>(); s_Cache[path] = cached; }
            cached.RemoveAll(o => o == null);
            foreach (Object o in cached) if (type.IsInstanceOfType(o)) return o;
            string file = FindFile(path);
            if (file == null) return null;
            Object result = LoadFile(file, type);
            if (result != null)
            {
                result.name = Path.GetFileNameWithoutExtension(file);
                cached.Add(result);
            }
            return result;
        }

        static string FindFile(string path)
        {
            string root = Root;
            string baseName = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in s_Extensions)
            {
                string f = baseName + ext;
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool isText = ext == ".json" || ext == ".txt" || ext == ".bytes" || ext == ".asset" || ext == ".xml" || ext == ".csv" || ext == "";
            if (!isText) return null;
            if (type == typeof(TextAsset))
                return ext == ".bytes" ? new TextAsset(File.ReadAllBytes(file)) : new TextAsset(File.ReadAllText(file));
            string text = File.ReadAllText(file);
            Type soType = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) soType = type;
            string named = NamedType(text);
            if (named != null)
            {
                Type t = Engine.FindType(named);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && type.IsAssignableFrom(t)) soType = t;
            }
            if (soType != null)
            {
                // Unity builds a ScriptableObject asset from its own serialized asset data; this
                // stub instead creates a fresh instance and overwrites its fields from the file's
                // text as JSON through JsonUtility, so the file must hold JSON. The type comes
                // from the asked type, or from the "$type" name when it is a ScriptableObject
                // assignable to that type.
                ScriptableObject so = ScriptableObject.CreateInstance(soType);
                JsonUtility.FromJsonOverwrite(text, so);
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text);
            return null;
        }

        static string NamedType(string text)
        {
            string trimmed = text.TrimStart();
            if (!trimmed.StartsWith("{", StringComparison.Ordinal)) return null;
            try
            {
                JObject o = JObject.Parse(text);
                JToken t;
                return o.TryGetValue("$type", out t) && t.Type == JTokenType.String ? (string)t : null;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}
