// Stand-in for UnityEngine (engine core): Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_PendingOwner;
		internal GameObject m_GameObject;

		/// <summary>
		/// A component made with new rather than AddComponent has no game object in this stub;
		/// Unity logs a warning when a MonoBehaviour is made that way.
		/// </summary>
		public Component() { m_GameObject = s_PendingOwner; s_PendingOwner = null; }

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(results);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();

		public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (m_GameObject != null) m_GameObject.RemoveComponent(this); else m_Destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_Awoken && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy)
				{
					if (value) OnEnabling(); else OnDisabling();
				}
			}
		}
		public bool isActiveAndEnabled => m_Enabled && m_Awoken && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;

		// Life-cycle hooks; MonoBehaviour sends the messages.
		internal virtual void OnBecameActive() { m_Awoken = true; }
		internal virtual void OnBecameInactive() { }
		internal virtual void OnEnabling() { }
		internal virtual void OnDisabling() { }
		internal virtual void OnDestroying(bool wasActive) { }
	}
}
