// Stand-in for Unity's UnityEngine.JsonUtility (JSON of serialized fields, handed on to Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static JsonSerializerSettings s_Settings;

        internal static JsonSerializerSettings Settings
        {
            get
            {
                if (s_Settings == null)
                {
                    s_Settings = new JsonSerializerSettings();
                    s_Settings.ContractResolver = new UnityFieldsResolver();
                    s_Settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    s_Settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                    s_Settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                    s_Settings.Converters.Add(new ObjectReferenceConverter());
                }
                return s_Settings;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        /// <summary>Serializes what Unity serializes: public fields and [SerializeField] fields (not properties, not [NonSerialized]).</summary>
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> list = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                     && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral) continue;
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        // Unity also skips fields whose type it cannot serialize, such as a
                        // Dictionary or a custom class without [Serializable]. This stub drops
                        // only delegate fields, so it fills fields Unity would leave untouched.
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (!names.Add(f.Name)) continue;
                        list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Fields holding engine objects: a ScriptableObject is read inline; a string names a
        /// resource path (Resources.Load).
        /// </summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            /// <summary>
            /// Unity's JsonUtility stores references to engine objects as instance IDs. This stub
            /// reads a string value as a path for Resources.Load, and builds a ScriptableObject
            /// from an inline JSON object.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String)
                {
                    return Resources.Load((string)reader.Value, objectType);
                }
                if (reader.TokenType == JsonToken.StartObject)
                {
                    Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Load(reader);
                    Type t = objectType;
                    Newtonsoft.Json.Linq.JToken typeName;
                    if (o.TryGetValue("$type", out typeName))
                    {
                        Type named = Engine.FindType((string)typeName);
                        if (named != null && objectType.IsAssignableFrom(named)) t = named;
                    }
                    if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) return null;
                    ScriptableObject so = ScriptableObject.CreateInstance(t);
                    Newtonsoft.Json.Linq.JToken nameToken;
                    if (o.TryGetValue("name", out nameToken) && nameToken.Type == Newtonsoft.Json.Linq.JTokenType.String) so.name = (string)nameToken;
                    using (JsonReader r = o.CreateReader()) serializer.Populate(r, so);
                    return so;
                }
                reader.Skip();
                return null;
            }

            public override bool CanWrite { get { return false; } }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
