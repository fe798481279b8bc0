// Stand-in for UnityEngine (engine core): MonoBehaviour, its life-cycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
		internal bool m_Started;
		internal int m_EnabledPass;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal List<InvokeEntry> m_Invokes = new List<InvokeEntry>();

		internal sealed class InvokeEntry { public string name; public float time; public float repeat; }

		// Messages, found by reflection (private too) and cached per type.
		// Life-cycle messages take no argument; SendMessage and StartCoroutine(name, value) may pass one.
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, bool allowArgument = false)
		{
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue((type, name, allowArgument), out var m)) return m;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && m == null; t = t.BaseType)
				{
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int n = mi.GetParameters().Length;
						if (mi.Name == name && !mi.IsGenericMethodDefinition && (n == 0 || (allowArgument && n == 1))) { if (m == null || n == 0) m = mi; }
					}
				}
				s_Methods[(type, name, allowArgument)] = m;
				return m;
			}
		}
		// Sends a message; returns what it returned (a coroutine for IEnumerator messages such as Start).
		internal static object Send(object target, string name, object arg = null, bool allowArgument = false)
		{
			var m = FindMethod(target.GetType(), name, allowArgument);
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal bool InvokeMessage(string name, object arg)
		{
			if (FindMethod(GetType(), name, true) == null) return false;
			var r = Send(this, name, arg, true);
			if (r is IEnumerator en && isActiveAndEnabled) StartCoroutine(en);
			return true;
		}
		internal void SendStart()
		{
			m_Started = true;
			var r = Send(this, "Start");
			if (r is IEnumerator en) StartCoroutine(en);
		}

		internal override void OnBecameActive()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Send(this, "Awake");
				if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
			}
			if (m_Enabled) OnEnabling();
		}
		internal override void OnBecameInactive()
		{
			if (m_Enabled && m_Awoken) OnDisabling();
			StopAllCoroutines();
		}
		// As the engine, a behaviour enabled (again) joins the end of those the frame's passes run.
		internal override void OnEnabling() { m_EnabledPass = EngineLoop.s_Pass; s_All.Remove(this); s_All.Add(this); Send(this, "OnEnable"); }
		internal override void OnDisabling() { Send(this, "OnDisable"); }
		internal override void OnDestroying(bool wasActive)
		{
			if (wasActive && m_Enabled && m_Awoken) Send(this, "OnDisable");
			StopAllCoroutines();
			m_Invokes.Clear();
			if (m_Awoken) Send(this, "OnDestroy");
		}

		protected internal override Object InstantiateCopy()
		{
			var c = (MonoBehaviour)base.InstantiateCopy();
			c.m_Awoken = false; c.m_Started = false;
			c.m_Coroutines = new List<Coroutine>();
			c.m_Invokes = new List<InvokeEntry>();
			return c;
		}

		// Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			EngineLoop.s_Coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var r = Send(this, methodName, value, true) as IEnumerator;
			if (r == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var co = StartCoroutine(r);
			if (co != null) co.m_MethodName = methodName;
			return co;
		}
		/// <summary>
		/// Unity can also stop a coroutine by its Coroutine handle; this stub takes only the
		/// routine or name.
		/// </summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_Root == routine) co.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_MethodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (var co in m_Coroutines.ToArray()) co.Stop();
		}

		// Invoke
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
		/// <summary>
		/// This stub has no CancelInvoke or IsInvoking, unlike Unity.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			m_Invokes.Add(new InvokeEntry { name = methodName, time = Time.time + Math.Max(0f, time), repeat = repeatRate });
			if (!EngineLoop.s_Invokers.Contains(this)) EngineLoop.s_Invokers.Add(this);
		}
		internal void RunInvokes()
		{
			foreach (var e in m_Invokes.ToArray())
			{
				if (e.time > Time.time || !m_Invokes.Contains(e)) continue;
				if (e.repeat > 0f) e.time += e.repeat; else m_Invokes.Remove(e);
				if (m_Destroyed) return;
				// An unknown method name is skipped silently here, whereas Unity logs an error.
				if (m_GameObject.activeInHierarchy || e.repeat <= 0f) Send(this, e.name);
			}
		}
	}
}
