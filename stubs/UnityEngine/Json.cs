// Stand-in for the Unity engine: JsonUtility with Unity's serialization rules (fields only, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			Json.WriteObject(sb, obj, obj.GetType(), 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			if (typeof(T).IsAbstract || typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
			var obj = Serialization.Create(typeof(T));
			FromJsonOverwrite(json, obj);
			return (T)obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				Json.ReadObject(doc.RootElement, objectToOverwrite, 0);
			}
		}
	}

	// Which fields Unity serializes, and helpers to build lists and instances of serializable types.
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			lock (cache)
			{
				if (cache.TryGetValue(type, out var found)) return found;
				var chain = new List<Type>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
				var list = new List<FieldInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
							list.Add(f);
				return cache[type] = list.ToArray();
			}
		}

		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static bool IsSimple(Type t)
		{
			return (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
		}

		internal static bool IsSerializableType(Type t)
		{
			var et = ElementType(t);
			return et != null ? IsSimple(et) : IsSimple(t);
		}

		// T for T[] and List<T>, else null.
		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		internal static IList NewList(Type t, Type et, int count)
		{
			if (t.IsArray) return Array.CreateInstance(et, count);
			var list = (IList)Activator.CreateInstance(t);
			var def = et.IsValueType ? Activator.CreateInstance(et) : null;
			for (int i = 0; i < count; i++) list.Add(def);
			return list;
		}

		internal static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	internal static class Json
	{
		const int MaxDepth = 10;

		internal static void WriteObject(StringBuilder sb, object obj, Type type, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (var f in Serialization.Fields(type))
			{
				if (!first) sb.Append(',');
				first = false;
				Quote(sb, f.Name);
				sb.Append(':');
				WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type t, int depth)
		{
			var ci = CultureInfo.InvariantCulture;
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = v as Object;
				sb.Append("{\"instanceID\":").Append(o ? o.id : 0).Append('}');
			}
			else if (t == typeof(string)) Quote(sb, (string)v ?? "");
			else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
			else if (t.IsEnum) sb.Append(Convert.ToInt64(v, ci).ToString(ci));
			else if (t == typeof(float)) sb.Append(((float)v).ToString("R", ci));
			else if (t == typeof(double)) sb.Append(((double)v).ToString("R", ci));
			else if (t == typeof(char)) sb.Append((int)(char)v);
			else if (t.IsPrimitive) sb.Append(Convert.ToString(v, ci));
			else if (Serialization.ElementType(t) is Type et)
			{
				sb.Append('[');
				var list = v as IList;
				var n = list == null ? 0 : list.Count;
				for (int i = 0; i < n; i++)
				{
					if (i > 0) sb.Append(',');
					WriteValue(sb, list[i], et, depth + 1);
				}
				sb.Append(']');
			}
			else if (depth > MaxDepth) sb.Append("{}");
			else WriteObject(sb, v ?? Serialization.Create(t), t, depth);
		}

		static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (var c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		internal static void ReadObject(JsonElement e, object target, int depth)
		{
			var fields = Serialization.Fields(target.GetType());
			foreach (var p in e.EnumerateObject())
			{
				var f = fields.FirstOrDefault(x => x.Name == p.Name);
				if (f != null) f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target), depth + 1));
			}
			// The Unity serializer never leaves a serializable class or a list null.
			foreach (var f in fields)
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
				var et = Serialization.ElementType(f.FieldType);
				if (et != null) f.SetValue(target, Serialization.NewList(f.FieldType, et, 0));
				else if (Serialization.IsSerializableClass(f.FieldType) && depth < MaxDepth) f.SetValue(target, Fresh(f.FieldType, depth + 1));
			}
		}

		static object Fresh(Type t, int depth)
		{
			var o = Serialization.Create(t);
			using (var doc = JsonDocument.Parse("{}")) ReadObject(doc.RootElement, o, depth);
			return o;
		}

		static object ReadValue(JsonElement e, Type t, object current, int depth)
		{
			var ci = CultureInfo.InvariantCulture;
			var k = e.ValueKind;
			if (typeof(Object).IsAssignableFrom(t))
			{
				// Unity's JsonUtility never loads assets from JSON; here a string is passed to
				// Resources.Load as a path, and null clears the field. Any other value, an
				// instanceID object included, keeps the current reference.
				if (k == JsonValueKind.String) return Resources.Load(e.GetString(), t);
				return k == JsonValueKind.Null ? null : current;
			}
			if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? "" : e.GetRawText();
			if (t == typeof(bool))
			{
				if (k == JsonValueKind.True || k == JsonValueKind.False) return e.GetBoolean();
				if (k == JsonValueKind.Number) return e.GetDouble() != 0;
				return k == JsonValueKind.String && bool.TryParse(e.GetString(), out var b) ? b : current;
			}
			if (t.IsEnum || t.IsPrimitive)
			{
				if (k != JsonValueKind.Number && k != JsonValueKind.String) return current;
				var raw = k == JsonValueKind.String ? e.GetString() : e.GetRawText();
				try
				{
					if (t.IsEnum)
						return long.TryParse(raw, NumberStyles.Integer, ci, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, raw, true);
					if (t == typeof(float)) return float.Parse(raw, ci);
					if (t == typeof(double)) return double.Parse(raw, ci);
					if (t == typeof(char)) return raw.Length == 1 && k == JsonValueKind.String ? raw[0] : (char)long.Parse(raw, ci);
					if (long.TryParse(raw, NumberStyles.Integer, ci, out var l)) return Convert.ChangeType(l, t, ci);
					return Convert.ChangeType((long)Math.Round(double.Parse(raw, ci)), t, ci);
				}
				catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
				{
					return current;
				}
			}
			var et = Serialization.ElementType(t);
			if (et != null)
			{
				if (k != JsonValueKind.Array) return k == JsonValueKind.Null ? Serialization.NewList(t, et, 0) : current;
				var items = e.EnumerateArray().ToList();
				var list = Serialization.NewList(t, et, items.Count);
				for (int i = 0; i < items.Count; i++) list[i] = ReadValue(items[i], et, null, depth + 1);
				return list;
			}
			if (depth > MaxDepth) return current;
			var target = current ?? Serialization.Create(t);
			if (k == JsonValueKind.Object) ReadObject(e, target, depth);
			return target;
		}
	}
}
