using System;
using UnityEngine;

/// <summary>
/// A finite state machine component: one current state, Exit and Enter on each change, and the
/// current state's Execute every frame. States are plain serializable classes held by the scene's
/// controller; the machine hands each state itself as <c>fsm</c> before entering it.
/// </summary>
public class FSM : MonoBehaviour
{
    public interface StateI
    {
        void Exit();
        void Execute();
    }

    [Serializable]
    public class State : StateI
    {
        [NonSerialized]
        public FSM fsm;

        public virtual void Enter() { }
        public virtual void Exit() { }
        public virtual void Execute() { }

        public override string ToString()
        {
            return GetType().Name;
        }
    }

    [Serializable]
    public class State1Param<T> : State
    {
        public virtual void Enter(T param) { }
    }

    [Serializable]
    public class State2Params<T1, T2> : State
    {
        public virtual void Enter(T1 param1, T2 param2) { }
    }

    public StateI currentState { get; private set; }

    public event Action<FSM, StateI, StateI> OnStateChanged;

    public void ChangeState(State newState)
    {
        Switch(newState);
        newState.Enter();
    }

    public void ChangeState<T>(State1Param<T> newState, T param)
    {
        Switch(newState);
        newState.Enter(param);
    }

    public void ChangeState<T1, T2>(State2Params<T1, T2> newState, T1 param1, T2 param2)
    {
        Switch(newState);
        newState.Enter(param1, param2);
    }

    private void Switch(State newState)
    {
        var prevState = currentState;
        prevState?.Exit();
        newState.fsm = this;
        currentState = newState;
        OnStateChanged.SafeInvoke(this, prevState, newState);
    }

    void Update()
    {
        currentState?.Execute();
    }
}
