// Stand-in for UnityEngine (engine core): Object, the base of every engine object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextId;
		int m_InstanceID;
		internal string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DestroyPending;
		internal bool m_DontDestroyOnLoad;

		public Object() { m_InstanceID = System.Threading.Interlocked.Add(ref s_NextId, 2); }

		public string name
		{
			get { var c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { var c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => m_InstanceID;
		public override int GetHashCode() => m_InstanceID;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
		public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

		internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;
		public static implicit operator bool(Object o) => IsAlive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = !IsAlive(a), bn = !IsAlive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		// Destroying: deferred to the end of the frame, as the engine does.
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target)) return;
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this marks its root as kept; Unity instead only logs a warning
			// for objects that are not at the root.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			target.m_DontDestroyOnLoad = true;
		}

		// Copying: a GameObject is copied with its children and components.
		protected internal virtual Object InstantiateCopy()
		{
			var copy = (Object)MemberwiseClone();
			copy.m_InstanceID = System.Threading.Interlocked.Add(ref s_NextId, 2);
			copy.m_DestroyPending = false;
			copy.m_DontDestroyOnLoad = false;
			return copy;
		}

		public static Object Instantiate(Object original) => Instantiate(original, null, false);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.InstantiateCopy();
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject so) so.OnCreated();
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var goCopy = srcGo.CloneTree(map);
			goCopy.m_Name = srcGo.m_Name + "(Clone)";
			if (parent != null) goCopy.transform.SetParentInternal(parent, instantiateInWorldSpace, false);
			GameObject.FixReferences(map);
			goCopy.ActivateTree();
			return map[original];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return Instantiate(original);
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var goCopy = srcGo.CloneTree(map);
			goCopy.m_Name = srcGo.m_Name + "(Clone)";
			if (parent != null) goCopy.transform.SetParentInternal(parent, false, false);
			goCopy.transform.position = position;
			goCopy.transform.rotation = rotation;
			GameObject.FixReferences(map);
			goCopy.ActivateTree();
			return map[original];
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Finding
		internal static IEnumerable<Object> AllObjects(bool includeInactive)
		{
			foreach (var go in GameObject.s_All.ToArray())
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				yield return go;
				foreach (var c in go.m_Components.ToArray()) yield return c;
			}
			foreach (var so in ScriptableObject.s_All.ToArray())
				if (!so.m_Destroyed) yield return so;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var r = new List<T>();
			foreach (var o in AllObjects(includeInactive)) if (o is T t) r.Add(t);
			return r.ToArray();
		}
	}
}
