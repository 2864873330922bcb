using System;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// One menu of MenuManager: its name (the id menus are opened by), its root, the time scale
    /// while it is on top, its state, and the events raised on open, close and disable.
    /// </summary>
    [Serializable]
    public class MenuInfo
    {
        public string Name;
        public RectTransform MenuRect;
        public float TimeScale = 1f;
        public MenuState MenuState;
        public UnityEvent MenuOpen = new UnityEvent();
        public UnityEvent MenuClosed = new UnityEvent();
        public UnityEvent MenuDisable = new UnityEvent();

        /// <summary>
        /// The menu id; menus are named by their id.
        /// </summary>
        public string Id
        {
            get { return Name; }
        }
    }
}
