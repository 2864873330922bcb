// Stand-in for GameSparks.RT (GameSparks real-time SDK): RTData, RTPacket and GameSparksRT.DeliveryIntent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GameSparks.RT
{
    public static class GameSparksRT
    {
        public enum DeliveryIntent
        {
            RELIABLE,
            UNRELIABLE,
            UNRELIABLE_SEQUENCED
        }
    }

    /// <summary>
    /// Numbered fields of a real-time packet. Numbers read back with conversion.
    /// </summary>
    public class RTData : IDisposable
    {
        private readonly Dictionary<uint, object> fields = new Dictionary<uint, object>();

        /// <summary>
        /// Get here always builds a new RTData, and Dispose further down only clears its fields,
        /// unlike the GameSparks RT SDK, which hands RTData out of a pool and takes it back on
        /// Dispose.
        /// </summary>
        public static RTData Get()
        {
            return new RTData();
        }

        public RTData SetInt(uint index, int value)
        {
            fields[index] = value;
            return this;
        }

        public RTData SetLong(uint index, long value)
        {
            fields[index] = value;
            return this;
        }

        public RTData SetFloat(uint index, float value)
        {
            fields[index] = value;
            return this;
        }

        public RTData SetString(uint index, string value)
        {
            fields[index] = value;
            return this;
        }

        public int? GetInt(uint index)
        {
            object value = Field(index);
            return value == null || value is string ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public long? GetLong(uint index)
        {
            object value = Field(index);
            return value == null || value is string ? (long?)null : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public float? GetFloat(uint index)
        {
            object value = Field(index);
            return value == null || value is string ? (float?)null : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public string GetString(uint index)
        {
            return Field(index) as string;
        }

        private object Field(uint index)
        {
            object value;
            return fields.TryGetValue(index, out value) ? value : null;
        }

        internal RTData Copy()
        {
            var copy = new RTData();
            foreach (var pair in fields)
                copy.fields[pair.Key] = pair.Value;
            return copy;
        }

        public void Dispose()
        {
            fields.Clear();
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (var pair in fields)
                sb.Append(" ").Append(pair.Key).Append(":").Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            return sb.Append(" }").ToString();
        }
    }

    /// <summary>
    /// A received packet: Data for SendData packets, Stream for SendBytes packets.
    /// </summary>
    public class RTPacket
    {
        internal RTPacket(int opCode, int sender, RTData data, byte[] bytes)
        {
            OpCode = opCode;
            Sender = sender;
            Data = data;
            Stream = bytes != null ? new MemoryStream(bytes, false) : null;
            PacketSize = bytes != null ? bytes.Length : 0;
        }

        public int OpCode { get; private set; }

        public int Sender { get; private set; }

        public RTData Data { get; private set; }

        public Stream Stream { get; private set; }

        public int PacketSize { get; private set; }
    }
}
