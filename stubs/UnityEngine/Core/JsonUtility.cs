// Stand-in for UnityEngine (engine core): JsonUtility, over public and [SerializeField] fields as the engine's serializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Only writing is offered here; Unity's JsonUtility also reads JSON back with FromJson and
	/// FromJsonOverwrite, which this stub lacks.
	/// </summary>
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var t = obj.GetType();
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || obj is IList) throw new ArgumentException("JsonUtility.ToJson does not support engine types or arrays; pass an object.");
			using var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		static object New(Type t) => t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			foreach (var t in chain)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.Name.Contains("<")) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					yield return f;
				}
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || t == typeof(decimal) || t == typeof(DateTime)) return false;
			return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (obj != null && depth < 10)
				foreach (var f in Fields(obj.GetType())) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1); }
			w.WriteEndObject();
		}
		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
			if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
			if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
			if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject();
				return;
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null && depth < 10) foreach (var e in (IList)v) WriteValue(w, e, et, depth + 1);
				w.WriteEndArray();
				return;
			}
			WriteObject(w, v ?? (depth < 10 ? New(t) : null), depth);
		}
	}
}
