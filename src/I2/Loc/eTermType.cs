using TMPro;
using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using System.CodeDom.Compiler;
#endif

namespace I2.Loc
{
    public enum eTermType {Text, Font, Texture, AudioClip, GameObject, Sprite, Material, Object}
}
