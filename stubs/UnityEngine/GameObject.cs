// Stand-in for the Unity engine: headless GameObject (components, activation, component search).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isAsset;

		/// <summary>
		/// Unity's GameObject has public constructors; here objects are made through this internal
		/// one, and only non-asset objects join Engine.objects.
		/// </summary>
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			// Every object here gets a RectTransform, where Unity gives a new GameObject a plain
			// Transform.
			var rt = new RectTransform();
			rt.gameObjectRef = this;
			components.Add(rt);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform; t != null; t = t.parentTransform)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		internal bool Live { get { return !isAsset && !destroyed; } }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			Engine.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AttachComponent(typeof(T), true); }

		internal Component AttachComponent(Type type, bool notify)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = this;
			components.Add(c);
			// A component added to a prefab asset is filled like a placeholder (prefabs here have no data of their own).
			if (isAsset && notify) Placeholder.Fill(c, this, 2, 0);
			if (!isAsset && c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
				if (notify && activeInHierarchy) Engine.Wake(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			foreach (var c in go.components) if (c is T t) list.Add(t);
			foreach (var child in go.transform.children)
				if (includeInactive || child.gameObject.activeSelfValue) Collect(child.gameObject, includeInactive, list);
		}
	}
}
