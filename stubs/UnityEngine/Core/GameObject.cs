// Stand-in for UnityEngine (engine core): GameObject, a named holder of components in the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			s_All.Add(this);
			Component.s_PendingOwner = this;
			m_Transform = new Transform();
			Component.s_PendingOwner = null;
			m_Components.Add(m_Transform);
			Transform.s_Roots.Add(m_Transform);
			foreach (var t in components) AddComponent(t);
		}
		GameObject(bool bare) { }

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any tag string is stored here; Unity throws for a tag not defined in its tag settings.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		/// <summary>
		/// Only compares the strings; Unity logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) => m_Tag == tag;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			var before = ActiveStates();
			m_ActiveSelf = value;
			ApplyActiveChanges(before);
		}

		// Active state of every object of this tree, before a change.
		internal Dictionary<GameObject, bool> ActiveStates()
		{
			var d = new Dictionary<GameObject, bool>();
			foreach (var go in Tree()) d[go] = go.activeInHierarchy;
			return d;
		}
		internal void ApplyActiveChanges(Dictionary<GameObject, bool> before)
		{
			foreach (var kv in before)
			{
				var go = kv.Key;
				bool now = go.activeInHierarchy;
				if (now == kv.Value || go.m_Destroyed) continue;
				foreach (var c in go.m_Components.ToArray())
				{
					if (!(c is Behaviour b)) continue;
					if (now) b.OnBecameActive(); else b.OnBecameInactive();
				}
			}
		}
		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (var ch in m_Transform.m_Children.ToArray())
				foreach (var g in ch.m_GameObject.Tree()) yield return g;
		}
		// Awake/OnEnable for a freshly built (copied) tree.
		internal void ActivateTree()
		{
			foreach (var go in Tree())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_Components.ToArray()) if (c is Behaviour b) b.OnBecameActive();
			}
		}

		// Components
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type.");
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(m_Transform)) return m_Transform;
				var nt = (Transform)Create(componentType);
				nt.TakeOver(m_Transform);
				m_Components[m_Components.IndexOf(m_Transform)] = nt;
				m_Transform = nt;
				return nt;
			}
			var comp = Create(componentType);
			m_Components.Add(comp);
			if (comp is Behaviour b)
			{
				if (b is MonoBehaviour mb) MonoBehaviour.s_All.Add(mb);
				if (activeInHierarchy) b.OnBecameActive();
			}
			return comp;
		}
		Component Create(Type t)
		{
			Component.s_PendingOwner = this;
			try { return (Component)Activator.CreateInstance(t, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { Component.s_PendingOwner = null; }
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t;
			return default;
		}
		public T[] GetComponents<T>() { var r = new List<T>(); GetComponents(r); return r.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) results.Add(t);
		}
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (var go in Tree())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				var c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var c = GetComponentInChildren(typeof(T), includeInactive); return c is T t ? t : default; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); GetComponentsInChildren(includeInactive, r); return r.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (var go in Tree())
				if (includeInactive || go.activeInHierarchy)
					foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed) results.Add(t);
		}
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (var tr = m_Transform; tr != null; tr = tr.m_Parent)
			{
				if (!includeInactive && !tr.m_GameObject.activeInHierarchy) continue;
				var c = tr.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) { var c = GetComponentInParent(typeof(T), includeInactive); return c is T t ? t : default; }
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var r = new List<T>();
			for (var tr = m_Transform; tr != null; tr = tr.m_Parent)
				if (includeInactive || tr.m_GameObject.activeInHierarchy)
					foreach (var c in tr.m_GameObject.m_Components) if (c is T t && !c.m_Destroyed) r.Add(t);
			return r.ToArray();
		}

		// Messages
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) any |= mb.InvokeMessage(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Finding
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string rootName = i < 0 ? path : path.Substring(0, i);
				foreach (var r in Transform.s_Roots.ToArray())
				{
					if (r.m_GameObject.m_Name != rootName || !r.m_GameObject.activeInHierarchy) continue;
					var t = i < 0 ? r : r.Find(path.Substring(i + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (var go in s_All) if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// Only an empty object with the type's name is made; Unity's primitive also gets a
		/// MeshFilter, a MeshRenderer and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

		// Destroying: the whole tree, children first as the engine does.
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (var ch in m_Transform.m_Children.ToArray()) ch.m_GameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (var c in m_Components.ToArray())
				if (c is Behaviour b) b.OnDestroying(wasActive);
			foreach (var c in m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) MonoBehaviour.s_All.Remove(mb); }
			m_Transform.DetachFromParent();
			Transform.s_Roots.Remove(m_Transform);
			s_All.Remove(this);
			m_Destroyed = true;
		}
		internal void RemoveComponent(Component c)
		{
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + m_Name + "'."); return; }
			if (c is Behaviour b) b.OnDestroying(activeInHierarchy);
			m_Components.Remove(c);
			if (c is MonoBehaviour mb) MonoBehaviour.s_All.Remove(mb);
			c.m_Destroyed = true;
		}

		// Copying
		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var go = new GameObject(true);
			go.m_Name = m_Name; go.m_ActiveSelf = m_ActiveSelf; go.m_Tag = m_Tag; go.layer = layer; go.hideFlags = hideFlags;
			map[this] = go;
			s_All.Add(go);
			foreach (var c in m_Components)
			{
				var cc = (Component)c.InstantiateCopy();
				cc.m_GameObject = go;
				map[c] = cc;
				go.m_Components.Add(cc);
				if (cc is Transform t) { go.m_Transform = t; t.m_Children = new List<Transform>(); t.m_Parent = null; }
				if (cc is MonoBehaviour mb) MonoBehaviour.s_All.Add(mb);
			}
			Transform.s_Roots.Add(go.m_Transform);
			foreach (var ch in m_Transform.m_Children)
			{
				var chCopy = ch.m_GameObject.CloneTree(map);
				Transform.s_Roots.Remove(chCopy.m_Transform);
				chCopy.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(chCopy.m_Transform);
			}
			return go;
		}
		// Re-points the copies' references to the original's own objects at their copies, and copies
		// what the engine serializes: [Serializable] objects and events' persistent listeners (a
		// listener added at run time stays with the original).
		internal static void FixReferences(Dictionary<Object, Object> map)
		{
			foreach (var kv in map)
				if (kv.Value is Component c && !(c is Transform))
					RemapFields(c, map, 0);
		}
		static void RemapFields(object c, Dictionary<Object, Object> map, int depth)
		{
			for (var t = c.GetType(); t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && f.FieldType.IsValueType) continue;
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly;
					var v = f.GetValue(c);
					var nv = Remap(v, map, serialized ? depth : -1);
					if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
				}
		}
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		// depth: how deep in serialized objects the value lies (the engine stops at 10); -1 for a field
		// the engine does not serialize.
		static object Remap(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (v is Array a)
			{
				if (a.GetType().GetElementType().IsValueType) return a.Clone();
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) nl.Add(Remap(e, map, depth));
				return nl;
			}
			if (depth < 0 || depth >= 10 || v == null) return v;
			if (v is Events.UnityEventBase ev) return ev.CopyPersistent(x => Remap(x, map, -1));
			var type = v.GetType();
			if (type.IsClass && type.IsSerializable && !(v is Delegate) && !type.Assembly.GetName().Name.StartsWith("System"))
			{
				var copy = s_MemberwiseClone.Invoke(v, null);
				RemapFields(copy, map, depth + 1);
				return copy;
			}
			return v;
		}
	}
}
