// Stand-in for Unity's UnityEngine.LayerMask; layer names live in a process-wide table (Unity's built-in layers, then project layers numbered from 8 as they are first named).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity keeps the project's layer names in its TagManager asset, which is not here:
        // the built-in names are fixed and every other name gets the next free user layer (8..31).
        static readonly string[] s_Names = new string[32];
        static readonly object s_Lock = new object();

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>Index of the named layer; a name not seen before takes the next free user layer, -1 once all 32 are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            lock (s_Lock)
            {
                for (int i = 0; i < 32; i++)
                    if (s_Names[i] == layerName)
                        return i;
                for (int i = 8; i < 32; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
