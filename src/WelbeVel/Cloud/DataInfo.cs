namespace WelbeVel.Cloud
{
    using System;

    /// <summary>
    /// One typed value of a cloud save. A class, because CloudDatabase changes entries in place.
    /// </summary>
    [Serializable]
    public class DataInfo
    {
        /// <summary>
        /// How value is to be read.
        /// </summary>
        public DataType DataType;

        /// <summary>
        /// The value's bytes.
        /// </summary>
        public byte[] value;

        public DataInfo()
        {
        }
    }
}
