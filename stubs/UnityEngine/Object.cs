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

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value ?? ""; }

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

		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) return g;
				foreach (var c in go.components) if (c is T t) return t;
			}
			return null;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }

		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneTree(go, parent, instantiateInWorldSpace).clone;
			if (original is Component c)
			{
				var r = Cloner.CloneTree(c.gameObject, parent, instantiateInWorldSpace);
				return r.map[c];
			}
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Cloner.CopyFields(original, copy, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
	}

	// Deep copy of a GameObject tree and of serialized values, with references into the tree remapped.
	internal static class Cloner
	{
		internal class Result
		{
			public GameObject clone;
			public Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		}

		internal static Result CloneTree(GameObject original, Transform parent, bool worldStays)
		{
			var r = new Result();
			var live = !(parent != null && parent.gameObject.isAsset);
			r.clone = CopyObjects(original, r.map, live);
			foreach (var pair in r.map)
				if (pair.Key is Component src) CopyFields(src, pair.Value, r.map);
			r.clone.name = original.name + "(Clone)";
			var t = r.clone.transform;
			if (parent != null)
			{
				var pos = worldStays ? original.transform.position : Vector3.zero;
				t.parentTransform = parent;
				parent.children.Add(t);
				if (worldStays) t.position = pos;
			}
			if (live && r.clone.activeInHierarchy) Engine.Activate(r.clone);
			return r;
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
			foreach (var child in src.transform.children)
			{
				var cc = CopyObjects(child.gameObject, map, live);
				cc.transform.parentTransform = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Ser.Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = v as Object;
				if (o == null) return null;
				return map != null && map.TryGetValue(o, out var m) ? m : o;
			}
			if (t == typeof(string)) return v ?? "";
			if (t.IsValueType) return v;
			if (depth > 10) return null;
			var et = Ser.ElementType(t);
			if (et != null)
			{
				var src = v as IList;
				var n = src == null ? 0 : src.Count;
				var list = Ser.NewList(t, et, n);
				for (int i = 0; i < n; i++) Ser.SetItem(list, i, CopyValue(src[i], et, map, depth + 1));
				return list;
			}
			var copy = Ser.Create(t);
			if (v != null)
				foreach (var f in Ser.Fields(t))
					f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return copy;
		}
	}
}
