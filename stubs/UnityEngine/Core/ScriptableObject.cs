// Stand-in for UnityEngine (engine core): ScriptableObject, a data object outside the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

		public ScriptableObject() { }

		internal void OnCreated()
		{
			s_All.Add(this);
			MonoBehaviour.Send(this, "Awake");
			MonoBehaviour.Send(this, "OnEnable");
		}
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			MonoBehaviour.Send(this, "OnDisable");
			MonoBehaviour.Send(this, "OnDestroy");
			s_All.Remove(this);
			m_Destroyed = true;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.OnCreated();
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(className);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
