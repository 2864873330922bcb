using System;
using System.Text;
using UnityEngine;

namespace DaldeRio.Networking {
    /// <summary>
    /// Builds one network message in a growing byte buffer. Numbers are written in the machine's
    /// byte order, strings as an int length (-1 for null) followed by their UTF-8 bytes, vectors
    /// and quaternions as their float components. NetworkReader reads the same layout back.
    /// </summary>
    public class NetworkWriter {
        byte[] buffer;
        int position;

        public NetworkWriter() : this(64) {
        }

        public NetworkWriter(int capacity) {
            buffer = new byte[Math.Max(capacity, 1)];
        }

        /// <summary>
        /// Starts a new message in the same buffer.
        /// </summary>
        public void Reset() {
            position = 0;
        }

        public void Write(byte value) {
            Reserve(1);
            buffer[position++] = value;
        }

        public void Write(bool value) {
            Write((byte)(value ? 1 : 0));
        }

        public void Write(int value) {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(long value) {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(float value) {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(double value) {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(string value) {
            if (value == null) {
                Write(-1);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(value);
            Write(bytes.Length);
            WriteBytes(bytes);
        }

        public void Write(Vector3 value) {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value) {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        /// <summary>
        /// A copy of the message written since the last Reset.
        /// </summary>
        public byte[] ToArray() {
            byte[] message = new byte[position];
            Array.Copy(buffer, message, position);
            return message;
        }

        void WriteBytes(byte[] bytes) {
            Reserve(bytes.Length);
            Array.Copy(bytes, 0, buffer, position, bytes.Length);
            position += bytes.Length;
        }

        void Reserve(int count) {
            if (position + count <= buffer.Length)
                return;

            byte[] larger = new byte[Math.Max(buffer.Length * 2, position + count)];
            Array.Copy(buffer, larger, position);
            buffer = larger;
        }
    }
}
