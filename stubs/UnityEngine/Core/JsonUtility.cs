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
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var obj = New(type);
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			return ReadObject(doc.RootElement, obj);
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

		static object ReadObject(JsonElement e, object target)
		{
			if (e.ValueKind != JsonValueKind.Object) return target;
			foreach (var f in Fields(target.GetType()))
				if (e.TryGetProperty(f.Name, out var p)) f.SetValue(target, ReadValue(p, f.FieldType, f.GetValue(target)));
			return target;
		}
		static object ReadValue(JsonElement e, Type t, object current)
		{
			try
			{
				if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? current : e.GetRawText();
				if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
				if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
				if (t == typeof(char)) return (char)e.GetInt32();
				if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture) : e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
				if (typeof(Object).IsAssignableFrom(t)) return current;
				if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
				{
					if (e.ValueKind != JsonValueKind.Array) return current;
					var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
					foreach (var item in e.EnumerateArray()) list.Add(ReadValue(item, et, null));
					if (!t.IsArray) return list;
					var arr = Array.CreateInstance(et, list.Count);
					list.CopyTo(arr, 0);
					return arr;
				}
				return ReadObject(e, current ?? New(t));
			}
			catch (Exception ex) when (!(ex is ArgumentException)) { throw new ArgumentException("JSON parse error: " + ex.Message, ex); }
		}
	}
}
