// Stand-in for Behavior Designer's shared variables (BehaviorDesigner.Runtime.SharedVariable and its typed kinds).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A named value that tasks, trees and the global table can hold in common.</summary>
    public abstract class SharedVariable
    {
        public string Name { get; set; }

        /// <summary>Bound to the tree's variable of its Name.</summary>
        public bool IsShared { get; set; }

        /// <summary>Bound to GlobalVariables' variable of its Name.</summary>
        public bool IsGlobal { get; set; }

        public abstract object GetValue();

        public abstract void SetValue(object value);

        /// <summary>A separate copy holding the same value (lists copied).</summary>
        internal virtual SharedVariable Copy()
        {
            return (SharedVariable)MemberwiseClone();
        }

        public override string ToString()
        {
            object v = GetValue();
            return v == null ? "(null)" : v.ToString();
        }
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override object GetValue()
        {
            return mValue;
        }

        /// <summary>Takes a T (numbers are converted, e.g. a double into a SharedFloat).</summary>
        public override void SetValue(object value)
        {
            if (value == null)
            {
                // Null sets the value to default(T) here, for example 0 for a SharedFloat, where
                // the library's unboxing cast would throw for value types such as float.
                mValue = default(T);
            }
            else if (value is T)
            {
                mValue = (T)value;
            }
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                // Unlike Behavior Designer, whose SetValue casts straight to T and so throws when
                // a boxed double is given to a SharedFloat, this stub converts IConvertible values
                // with Convert.ChangeType, so 2.5 as a double is stored as 2.5f.
                mValue = (T)Convert.ChangeType(value, typeof(T));
            }
            else
            {
                throw new InvalidCastException("Cannot set " + GetType().Name + " " + Name + " to a " + value.GetType().Name);
            }
        }
    }

    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value)
        {
            SharedFloat v = new SharedFloat();
            v.mValue = value;
            return v;
        }
    }

    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value)
        {
            SharedInt v = new SharedInt();
            v.mValue = value;
            return v;
        }
    }

    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value)
        {
            SharedBool v = new SharedBool();
            v.mValue = value;
            return v;
        }
    }

    public class SharedString : SharedVariable<string>
    {
        public static implicit operator SharedString(string value)
        {
            SharedString v = new SharedString();
            v.mValue = value;
            return v;
        }
    }

    public class SharedObject : SharedVariable<UnityEngine.Object>
    {
        public static implicit operator SharedObject(UnityEngine.Object value)
        {
            SharedObject v = new SharedObject();
            v.mValue = value;
            return v;
        }
    }

    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value)
        {
            SharedTransform v = new SharedTransform();
            v.mValue = value;
            return v;
        }
    }

    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value)
        {
            SharedGameObject v = new SharedGameObject();
            v.mValue = value;
            return v;
        }
    }

    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public SharedGameObjectList()
        {
            mValue = new List<GameObject>();
        }

        public static implicit operator SharedGameObjectList(List<GameObject> value)
        {
            SharedGameObjectList v = new SharedGameObjectList();
            v.mValue = value;
            return v;
        }

        internal override SharedVariable Copy()
        {
            SharedGameObjectList v = (SharedGameObjectList)MemberwiseClone();
            v.mValue = mValue == null ? null : new List<GameObject>(mValue);
            return v;
        }
    }

    public class SharedTransformList : SharedVariable<List<Transform>>
    {
        public SharedTransformList()
        {
            mValue = new List<Transform>();
        }

        public static implicit operator SharedTransformList(List<Transform> value)
        {
            SharedTransformList v = new SharedTransformList();
            v.mValue = value;
            return v;
        }

        internal override SharedVariable Copy()
        {
            SharedTransformList v = (SharedTransformList)MemberwiseClone();
            v.mValue = mValue == null ? null : new List<Transform>(mValue);
            return v;
        }
    }
}
