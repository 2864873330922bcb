using System.Collections.Generic;
using UnityEngine;
using WelbeVel.States.Api;

namespace WelbeVel.States.Impl.Unity
{
    /// <summary>
    /// A component that runs one IState at a time: switching exits the old state and enters the
    /// new one, and the current state is executed every frame. States are numbered in the order
    /// they are added.
    /// </summary>
    public class StateMachineBase : MonoBehaviour
    {
        protected List<IState> _states = new List<IState>();
        protected IState _currentState;

        protected void AddState(IState state)
        {
            _states.Add(state);
        }

        protected void SwitchState(int index)
        {
            if (index < 0 || index >= _states.Count)
            {
                Debug.LogError("No state at index " + index);
                return;
            }
            SwitchState(_states[index]);
        }

        protected void SwitchState(IState state)
        {
            if (_currentState != null)
            {
                _currentState.Exit();
            }
            _currentState = state;
            if (_currentState != null)
            {
                _currentState.Enter();
            }
        }

        protected virtual void Update()
        {
            if (_currentState != null)
            {
                _currentState.Execute();
            }
        }
    }
}
