using System;
using System.Text;
using Newtonsoft.Json;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// Turns any object into bytes and back, keeping its type, for the typed values of a cloud
    /// save. The bytes are UTF-8 JSON with type names (BinaryFormatter is gone from .NET).
    /// </summary>
    public static class SerializeHelper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, typeof(object), settings));
        }

        public static object ByteArrayToObject(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), settings);
        }
    }
}
