/*
 * Contract for menu effects on open, disable and close. It has an OnEffectFinish event carrying an
 * IMenuEffect and a WaitforEffectToFinish flag.
 */
using System;

namespace WelbeVel.UI
{
    public interface IMenuEffect
    {
        void MenuOpen();
        void MenuDisable();
        void MenuClose();

        event Action<IMenuEffect> OnEffectFinish;
        bool WaitforEffectToFinish { get; }
    }
}
