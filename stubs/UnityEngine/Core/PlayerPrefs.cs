// Stand-in for Unity's UnityEngine.PlayerPrefs (in memory; written to one JSON file under Application.persistentDataPath on Save and quit).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static bool s_Loaded;

        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static void EnsureLoaded()
        {
            if (s_Loaded) return;
            s_Loaded = true;
            s_Values.Clear();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                ReadSection(root, "ints", JTokenType.Integer);
                ReadSection(root, "floats", JTokenType.Float);
                ReadSection(root, "strings", JTokenType.String);
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
            }
        }

        static void ReadSection(JObject root, string section, JTokenType kind)
        {
            JObject o = root[section] as JObject;
            if (o == null) return;
            foreach (KeyValuePair<string, JToken> p in o)
            {
                if (kind == JTokenType.Integer) s_Values[p.Key] = p.Value.Value<int>();
                else if (kind == JTokenType.Float) s_Values[p.Key] = p.Value.Value<float>();
                else s_Values[p.Key] = p.Value.Value<string>();
            }
        }

        public static void SetInt(string key, int value) { EnsureLoaded(); s_Values[key] = value; }
        public static void SetString(string key, string value) { EnsureLoaded(); s_Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            EnsureLoaded();
            object v;
            return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            object v;
            return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { EnsureLoaded(); return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { EnsureLoaded(); s_Values.Remove(key); }

        /// <summary>Writes every value to the file.</summary>
        public static void Save()
        {
            EnsureLoaded();
            JObject ints = new JObject(), floats = new JObject(), strings = new JObject();
            foreach (KeyValuePair<string, object> p in s_Values)
            {
                if (p.Value is int) ints[p.Key] = (int)p.Value;
                else if (p.Value is float) floats[p.Key] = (float)p.Value;
                else strings[p.Key] = (string)p.Value;
            }
            JObject root = new JObject();
            root["ints"] = ints;
            root["floats"] = floats;
            root["strings"] = strings;
            File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
        }

        /// <summary>Forgets memory; the next access reads the file again.</summary>
        internal static void Reload()
        {
            s_Values.Clear();
            s_Loaded = false;
        }

        /// <summary>Clears memory and deletes the file.</summary>
        internal static void Clear()
        {
            s_Values.Clear();
            s_Loaded = true;
            try { if (File.Exists(FilePath)) File.Delete(FilePath); }
            catch (IOException) { }
        }
    }
}
