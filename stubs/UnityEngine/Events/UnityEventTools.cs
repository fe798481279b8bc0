// Stand-in for UnityEditor.Events.UnityEventTools: the editor's way to wire an event's persistent
// listener (an object's method, with the argument set in the inspector), as a scene or prefab holds
// it. The start wires the first scene's objects with it.
using System;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, new object[0]);
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call, null);
		public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : Object => Add(unityEvent, call, new object[] { argument });
		public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) => Add(unityEvent, call, new object[] { argument });
		public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, new object[] { argument });
		public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) => Add(unityEvent, call, new object[] { argument });

		// As the engine: only a method of an object that the scene holds can be wired.
		static void Add(UnityEventBase unityEvent, Delegate call, object[] arguments)
		{
			if (!(call.Target is Object target))
				throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
			unityEvent.m_PersistentCalls.Add((target, call.Method, arguments));
		}
	}
}
