/*
 * Marks a serialized field with an AudioType, kept in Soundtype for code reading the attribute.
 */
using UnityEngine;

namespace WelbeVel.Audio
{
    public class AudioMenuAttribute : PropertyAttribute
    {
        public readonly AudioType Soundtype;

        public AudioMenuAttribute(AudioType soundtype)
        {
            Soundtype = soundtype;
        }
    }
}
