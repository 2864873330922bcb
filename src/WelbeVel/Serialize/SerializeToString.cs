using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// XML text form of save data, the format every profile value is stored in. Reading "" or text
    /// that does not parse gives default(T) (null for classes), so callers fall back with "??".
    /// </summary>
    public static class SerializeToString
    {
        public static string XmlSerializeToString<T>(this T obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, obj);
                    return writer.ToString();
                }
            }
            catch (Exception e)
            {
                // Types XmlSerializer can't write (e.g. dictionaries) are not stored.
                Debug.LogWarning("XmlSerializeToString: can't serialize " + typeof(T).Name + ": " + e.Message);
                return string.Empty;
            }
        }

        public static T XmlDeserializeFromString<T>(this string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringReader reader = new StringReader(xml))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("XmlDeserializeFromString: can't read " + typeof(T).Name + ": " + e.Message);
                return default(T);
            }
        }
    }
}
