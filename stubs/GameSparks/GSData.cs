// Stand-in for GameSparks.Core.GSData and GSEnumerable<T> (GameSparks SDK data wrapper): a Dictionary, JSON via Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace GameSparks.Core
{
    /// <summary>
    /// Key/value data as the GameSparks backend hands it out. Numbers are read back with
    /// conversion, so a value stored as a long reads as int, float or long.
    /// </summary>
    public class GSData
    {
        private readonly Dictionary<string, object> data;

        public GSData()
        {
            data = new Dictionary<string, object>();
        }

        public GSData(IDictionary<string, object> values)
        {
            data = values != null ? new Dictionary<string, object>(values) : new Dictionary<string, object>();
        }

        public string JSON
        {
            get { return JsonConvert.SerializeObject(ToPlain(this)); }
        }

        public override string ToString()
        {
            return JSON;
        }

        public object GetObject(string name)
        {
            object value;
            return name != null && data.TryGetValue(name, out value) ? value : null;
        }

        public string GetString(string name)
        {
            object value = GetObject(name);
            if (value == null)
                return null;
            if (value is string)
                return (string)value;
            if (value is IConvertible)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return null;
        }

        public int? GetInt(string name)
        {
            object value = GetObject(name);
            return IsNumber(value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : (int?)null;
        }

        public long? GetLong(string name)
        {
            object value = GetObject(name);
            return IsNumber(value) ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : (long?)null;
        }

        public float? GetFloat(string name)
        {
            object value = GetObject(name);
            return IsNumber(value) ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : (float?)null;
        }

        public GSData GetGSData(string name)
        {
            return AsGSData(GetObject(name));
        }

        public List<GSData> GetGSDataList(string name)
        {
            IEnumerable list = AsList(GetObject(name));
            if (list == null)
                return null;
            var result = new List<GSData>();
            foreach (object item in list)
                result.Add(AsGSData(item));
            return result;
        }

        public List<string> GetStringList(string name)
        {
            IEnumerable list = AsList(GetObject(name));
            if (list == null)
                return null;
            var result = new List<string>();
            foreach (object item in list)
                result.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
            return result;
        }

        public List<int> GetIntList(string name)
        {
            IEnumerable list = AsList(GetObject(name));
            if (list == null)
                return null;
            var result = new List<int>();
            foreach (object item in list)
                result.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
            return result;
        }

        public List<long> GetLongList(string name)
        {
            IEnumerable list = AsList(GetObject(name));
            if (list == null)
                return null;
            var result = new List<long>();
            foreach (object item in list)
                result.Add(Convert.ToInt64(item, CultureInfo.InvariantCulture));
            return result;
        }

        /// <summary>Sets a value (used by the stand-in backend when it builds answers).</summary>
        internal GSData Add(string name, object value)
        {
            data[name] = value;
            return this;
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is float || value is double || value is decimal
                || value is short || value is byte || value is uint || value is ulong;
        }

        private static IEnumerable AsList(object value)
        {
            if (value == null || value is string || value is GSData || value is IDictionary)
                return null;
            return value as IEnumerable;
        }

        private static GSData AsGSData(object value)
        {
            if (value == null)
                return null;
            if (value is GSData)
                return (GSData)value;
            var dict = value as IDictionary<string, object>;
            return dict != null ? new GSData(dict) : null;
        }

        /// <summary>Turns nested GSData into plain dictionaries so Newtonsoft writes them as objects.</summary>
        internal static object ToPlain(object value)
        {
            var gsData = value as GSData;
            if (gsData != null)
            {
                var dict = new Dictionary<string, object>();
                foreach (var pair in gsData.data)
                    dict[pair.Key] = ToPlain(pair.Value);
                return dict;
            }
            if (value is string || value == null)
                return value;
            var list = value as IEnumerable;
            if (list != null && !(value is IDictionary))
            {
                var result = new List<object>();
                foreach (object item in list)
                    result.Add(ToPlain(item));
                return result;
            }
            return value;
        }
    }

    /// <summary>
    /// The typed list the SDK hands out for message parts such as match participants.
    /// </summary>
    public class GSEnumerable<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        public GSEnumerable(IEnumerable<T> items)
        {
            this.items = new List<T>(items ?? new T[0]);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
