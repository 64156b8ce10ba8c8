// Stand-in for the Unity engine: base Object (destroyed objects compare equal to null), Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool nx = IsNull(x), ny = IsNull(y);
			if (nx || ny) return nx && ny;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }

		public override int GetHashCode() { return id; }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		/// <summary>
		/// Unity accepts any Object here. This stub copies only components: the whole GameObject
		/// tree of original is cloned, and the copy of original itself is returned.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Component { return Instantiate(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Component
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)Cloner.CloneTree(original.gameObject, parent, worldPositionStays)[original];
		}
	}

	// Deep copy of a GameObject tree and of serialized values, with references into the tree remapped.
	internal static class Cloner
	{
		// Returns the map from each original object to its copy.
		internal static Dictionary<Object, Object> CloneTree(GameObject original, Transform parent, bool worldStays)
		{
			var map = new Dictionary<Object, Object>();
			var live = parent == null || !parent.gameObject.isAsset;
			var clone = CopyObjects(original, map, live);
			foreach (var pair in map)
				if (pair.Key is Component src)
					foreach (var f in Serialization.Fields(src.GetType())) f.SetValue(pair.Value, CopyValue(f.GetValue(src), f.FieldType, map, 0));
			clone.name = original.name + "(Clone)";
			if (parent != null)
			{
				clone.transform.Attach(parent);
				if (worldStays) clone.transform.position = original.transform.position;
			}
			if (live && clone.activeInHierarchy) Engine.Activate(clone);
			return map;
		}

		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map, bool live)
		{
			var go = new GameObject(src.name, !live);
			go.activeSelfValue = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			for (int i = 1; i < src.components.Count; i++)
			{
				var c = src.components[i];
				map[c] = go.AttachComponent(c.GetType(), false);
			}
			foreach (var child in src.transform.children) CopyObjects(child.gameObject, map, live).transform.Attach(go.transform);
			return go;
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = v as Object;
				if (o == null) return null;
				return map.TryGetValue(o, out var m) ? m : o;
			}
			if (t == typeof(string)) return v ?? "";
			if (t.IsValueType) return v;
			if (depth > 10) return null;
			var et = Serialization.ElementType(t);
			if (et != null)
			{
				var src = v as IList;
				var n = src == null ? 0 : src.Count;
				var list = Serialization.NewList(t, et, n);
				for (int i = 0; i < n; i++) list[i] = CopyValue(src[i], et, map, depth + 1);
				return list;
			}
			var copy = Serialization.Create(t);
			if (v != null)
				foreach (var f in Serialization.Fields(t))
					f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return copy;
		}
	}
}
