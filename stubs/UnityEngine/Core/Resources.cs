// Stand-in for UnityEngine (engine core): Resources and TextAsset. No asset files exist, so nothing is found but
// the placeholders that the start registers for a path.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>();

		// The start registers the blank asset that loads of path hand back.
		public static void Register(string path, Object placeholder) => s_placeholders[path] = placeholder;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance) => s_placeholders.TryGetValue(path, out Object o) && o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static AsyncOperation UnloadUnusedAssets() { var r = new AsyncOperation(); r.Finish(); return r; }

		// Every loaded object, inactive ones too; the array has the element type asked for.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var r = new List<Object>();
			foreach (var o in Object.AllObjects(true)) if (type.IsInstanceOfType(o)) r.Add(o);
			var a = (Object[])Array.CreateInstance(type, r.Count);
			r.CopyTo(a);
			return a;
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => (T[])FindObjectsOfTypeAll(typeof(T));
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => (byte[])m_Bytes.Clone();
		public override string ToString() => text;
	}
}
