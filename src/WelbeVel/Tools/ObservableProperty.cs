using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// A saved profile value that tells its listeners when it changes. Setting Property to a value
    /// that differs from the current one raises OnChanged; a list or dictionary changed in place
    /// (Property.Add, Property[i] = x) raises nothing.
    /// </summary>
    [Serializable]
    public class ObservableProperty<T>
    {
        [SerializeField]
        protected T _property;

        /// <summary>
        /// Raised after Property took a new value.
        /// </summary>
        public Action OnChanged;

        public ObservableProperty()
        {
        }

        public ObservableProperty(T initial)
        {
            _property = initial;
        }

        public virtual T Property
        {
            get { return _property; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_property, value))
                {
                    return;
                }

                _property = value;
                RaiseChanged();
            }
        }

        protected void RaiseChanged()
        {
            if (OnChanged != null)
            {
                OnChanged();
            }
        }
    }
}
