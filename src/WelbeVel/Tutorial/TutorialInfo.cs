using System;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.Tutorial
{
    /// <summary>
    /// One tutorial panel of TutorialMenuManager: its id, its root, the time scale while it is
    /// open, its state, and the events raised on open, close and disable.
    /// </summary>
    [Serializable]
    public class TutorialInfo
    {
        public string Id;
        public RectTransform Holder;
        public float TimeScale = 1f;
        public MenuState MenuState;
        public UnityEvent MenuOpen = new UnityEvent();
        public UnityEvent MenuClosed = new UnityEvent();
        public UnityEvent MenuDisable = new UnityEvent();
    }
}
