using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// A state machine over an enum, driven by the owner's methods named after the states: on
    /// entering state X it calls the owner's Begin_X(), and on every Update while in X it calls
    /// Update_X(). Methods may be non-public and inherited; a state without them does nothing.
    /// </summary>
    public class StateMachine<TState>
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly object owner;
        private readonly Dictionary<TState, MethodInfo> beginMethods = new Dictionary<TState, MethodInfo>();
        private readonly Dictionary<TState, MethodInfo> updateMethods = new Dictionary<TState, MethodInfo>();

        public StateMachine(object owner)
        {
            this.owner = owner;
            currentState = default(TState);
        }

        public TState currentState { get; private set; }

        /// <summary>
        /// Enters the state and calls its Begin method. Setting the current state again does
        /// nothing unless force is set.
        /// </summary>
        public void SetState(TState state, bool force)
        {
            if (!force && EqualityComparer<TState>.Default.Equals(currentState, state))
            {
                return;
            }

            currentState = state;
            Call(beginMethods, "Begin_", state);
        }

        /// <summary>
        /// Calls the current state's Update method.
        /// </summary>
        public void Update()
        {
            Call(updateMethods, "Update_", currentState);
        }

        private void Call(Dictionary<TState, MethodInfo> cache, string prefix, TState state)
        {
            MethodInfo method;
            if (!cache.TryGetValue(state, out method))
            {
                method = FindMethod(prefix + state);
                cache[state] = method;
            }

            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(owner, null);
            }
            catch (TargetInvocationException e)
            {
                // The state method's own exception is passed on as it was thrown.
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        private MethodInfo FindMethod(string name)
        {
            // Searches up the hierarchy so private methods of base classes are found too; the most
            // derived declaration wins, and virtual overrides dispatch as usual.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, Flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
