// Stand-in for Unity's UnityEngine.WWW: no network here, so a web URL fails with "no network"; a file:// URL is read from disk.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        byte[] m_Bytes;
        string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            Load();
        }

        void Load()
        {
            if (string.IsNullOrEmpty(m_Url))
            {
                m_Error = "Empty URL";
                return;
            }
            if (!m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                m_Error = "no network";
                return;
            }
            string path = Uri.UnescapeDataString(m_Url.Substring("file://".Length));
            try
            {
                m_Bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_Error = "Cannot read " + path + ": " + e.Message;
            }
        }

        /// <summary>The request completes at once (from disk, or failing).</summary>
        public bool isDone { get { return true; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return m_Error; } }

        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }

        /// <summary>A texture sized from the PNG header of the data (1x1 when it is not a PNG); null on error.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Error != null)
                    return null;
                int w = 1, h = 1;
                byte[] b = bytes;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
                {
                    w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                Texture2D tex = new Texture2D(w, h);
                tex.name = Path.GetFileNameWithoutExtension(m_Url);
                return tex;
            }
        }

        public void Dispose()
        {
            m_Bytes = null;
        }
    }
}
