/*
 * Writes and reads XML with XmlSerializer for the type argument T, not the runtime type. A
 * dictionary is copied into a List<DictionaryEntry> and written by a recursive call, and reading a
 * dictionary type reads that list back the same way and refills a new instance. Any serializer
 * failure is logged, and it turns into an empty string on write and default(T) on read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// XML text form of save data, the format every profile value is stored in. Reading "" or text
    /// that does not parse gives default(T) (null for classes), so callers fall back with "??".
    /// A dictionary (which XmlSerializer refuses) is stored as a list of key/value entries.
    /// </summary>
    public static class SerializeToString
    {
        public static string XmlSerializeToString<T>(this T obj)
        {
            // Writing null gives "", and reading "" gives default(T), so null survives a round
            // trip.
            if (obj == null)
            {
                return string.Empty;
            }

            // Tested on the runtime object, so a dictionary passed as object is still flattened.
            IDictionary dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                List<DictionaryEntry> entries = new List<DictionaryEntry>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    entries.Add(entry);
                }
                return XmlSerializeToString(entries);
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
                // Types XmlSerializer can't write are not stored.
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

            // An interface or abstract T skips this branch, because Activator needs a concrete
            // type. A concrete T needs a public parameterless constructor.
            if (typeof(IDictionary).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                List<DictionaryEntry> entries = XmlDeserializeFromString<List<DictionaryEntry>>(xml);
                if (entries == null)
                {
                    return default(T);
                }
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(typeof(T));
                foreach (DictionaryEntry entry in entries)
                {
                    // The indexer is used here, not Add, so with duplicate keys the last entry
                    // wins and nothing throws.
                    dictionary[entry.Key] = entry.Value;
                }
                return (T)dictionary;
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
