/*
 * Abstract ScriptableObject base for the hub menu tab settings assets.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    [Serializable]
    public abstract class MenuTab : ScriptableObject
    {
        #region Variables

        /// <summary>
        /// The base getter creates and returns a new empty GameObject in the scene on every read;
        /// overrides replace it.
        /// </summary>
        public virtual GameObject MenuPrefab
        {
            get { return new GameObject(); }
        }

        #endregion Variables
    }
}
