using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// One recycled row of a PooledScrollRect: it is set up again with another entry of the data
    /// list whenever the list scrolls.
    /// </summary>
    public abstract class PooledScrollRectElement<T> : MonoBehaviour, IPooledScrollRectElement<T>
    {
        /// <summary>
        /// Shows entry placement of allData.
        /// </summary>
        public abstract void Setup(int placement, List<T> allData);

        /// <summary>
        /// The scroll's callback for when this row is selected.
        /// </summary>
        public abstract void SetCallback(Action<MenuPart<T>> cb);

        /// <summary>
        /// The index of the entry shown.
        /// </summary>
        public abstract int GetIndex();

        void IPooledScrollRectElement<T>.SetCallBack(Action<MenuPart<T>> cb)
        {
            SetCallback(cb);
        }
    }
}
