// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent; listeners added are really called.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);


	// Persistent listeners, as a scene or prefab holds them (UnityEditor.Events.UnityEventTools adds
	// them): a target object, its method and the argument set with it (none: the event's own). They
	// are serialized, so Instantiate copies them onto the copy's objects; listeners added at run time
	// are not.
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<(Object target, MethodInfo method, object[] arguments)> m_PersistentCalls = new List<(Object, MethodInfo, object[])>();

		// The copy that Instantiate makes: the persistent listeners, re-pointed by remap.
		internal UnityEventBase CopyPersistent(Func<object, object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var p in m_PersistentCalls)
				copy.m_PersistentCalls.Add(((Object)remap(p.target), p.method, p.arguments == null ? null : Array.ConvertAll(p.arguments, a => remap(a))));
			return copy;
		}

		// A persistent listener whose target was destroyed is skipped, as the engine does.
		protected void CallPersistent(object[] eventArguments)
		{
			foreach (var p in m_PersistentCalls.ToArray())
				if (p.target)
					p.method.Invoke(p.target, BindingFlags.DoNotWrapExceptions, null, p.arguments ?? eventArguments, null);
		}
	}

	// Listeners kept in order, persistent ones first; Invoke calls a snapshot, so a listener may add
	// or remove listeners.
	[Serializable]
	public abstract class UnityEventBase<D> : UnityEventBase where D : Delegate
	{
		readonly List<D> m_calls = new List<D>();
		public void AddListener(D call) { if (call != null) m_calls.Add(call); }
		protected void Call(Action<D> invoke, params object[] arguments) { CallPersistent(arguments); foreach (var c in m_calls.ToArray()) invoke(c); }
	}

	[Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => Call(c => c()); }
	[Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 arg0) => Call(c => c(arg0), arg0); }
}
