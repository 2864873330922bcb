using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace DaldeRio.Networking {
    /// <summary>
    /// Reads one network message in the layout NetworkWriter writes. Every message starts with its
    /// type byte (MessageConstants), which NetworkGameHandler routes on through Data[0]; reading
    /// starts after it, so a handler reads the body only. Reading past the end throws
    /// EndOfStreamException.
    /// </summary>
    public class NetworkReader {
        byte[] data;
        int start;
        int position;

        public NetworkReader() : this(new byte[0], 0) {
        }

        public NetworkReader(byte[] data) : this(data, 0) {
        }

        public NetworkReader(byte[] data, int offset) {
            SetData(data, offset);
        }

        /// <summary>
        /// Points the reader at a new message that starts at offset, and returns the reader itself
        /// so a transport can reuse one reader for every packet.
        /// </summary>
        public NetworkReader SetData(byte[] data, int offset) {
            this.data = data ?? new byte[0];
            start = Mathf.Clamp(offset, 0, this.data.Length);
            position = Math.Min(start + 1, this.data.Length);
            return this;
        }

        /// <summary>
        /// The message, type byte first.
        /// </summary>
        public byte[] Data {
            get {
                if (start == 0)
                    return data;

                byte[] message = new byte[data.Length - start];
                Array.Copy(data, start, message, 0, message.Length);
                return message;
            }
        }

        public byte ReadByte() {
            Need(1);
            return data[position++];
        }

        public bool ReadBool() {
            return ReadByte() != 0;
        }

        public int ReadInt() {
            Need(4);
            int value = BitConverter.ToInt32(data, position);
            position += 4;
            return value;
        }

        public long ReadLong() {
            Need(8);
            long value = BitConverter.ToInt64(data, position);
            position += 8;
            return value;
        }

        public float ReadFloat() {
            Need(4);
            float value = BitConverter.ToSingle(data, position);
            position += 4;
            return value;
        }

        public double ReadDouble() {
            Need(8);
            double value = BitConverter.ToDouble(data, position);
            position += 8;
            return value;
        }

        public string ReadString() {
            int length = ReadInt();
            if (length < 0)
                return null;

            Need(length);
            string value = Encoding.UTF8.GetString(data, position, length);
            position += length;
            return value;
        }

        public Vector3 ReadVector3() {
            float x = ReadFloat();
            float y = ReadFloat();
            float z = ReadFloat();
            return new Vector3(x, y, z);
        }

        public Quaternion ReadQuaternion() {
            float x = ReadFloat();
            float y = ReadFloat();
            float z = ReadFloat();
            float w = ReadFloat();
            return new Quaternion(x, y, z, w);
        }

        void Need(int count) {
            if (count < 0 || position + count > data.Length)
                throw new EndOfStreamException("Network message ends after " + (position - start) + " bytes");
        }
    }
}
