// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 a) { foreach (UnityAction<T0> l in listeners.ToArray()) l(a); }
    }
}
