// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent; listeners added are really called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);


	[Serializable]
	public abstract class UnityEventBase
	{
		// No persistent (inspector) listeners exist: there are no scenes to hold them.
	}

	// Listeners kept in order; Invoke calls a snapshot, so a listener may add or remove listeners.
	[Serializable]
	public abstract class UnityEventBase<D> : UnityEventBase where D : Delegate
	{
		readonly List<D> m_calls = new List<D>();
		public void AddListener(D call) { if (call != null) m_calls.Add(call); }
		protected void Call(Action<D> invoke) { foreach (var c in m_calls.ToArray()) invoke(c); }
	}

	[Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => Call(c => c()); }
	[Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 arg0) => Call(c => c(arg0)); }
	[Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 arg0, T1 arg1) => Call(c => c(arg0, arg1)); }
	[Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call(c => c(arg0, arg1, arg2)); }
	[Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => Call(c => c(arg0, arg1, arg2, arg3)); }
}
