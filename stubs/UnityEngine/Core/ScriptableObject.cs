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
	}
}
