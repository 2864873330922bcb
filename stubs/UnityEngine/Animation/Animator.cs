// Stand-in for Unity's UnityEngine.Animator: keeps parameter values, speed and the state last played; no clips are run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        string m_State = string.Empty;

        public float speed = 1f;

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName ?? string.Empty;
        }
    }
}
