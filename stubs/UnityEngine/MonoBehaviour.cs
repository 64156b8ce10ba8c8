// Stand-in for the Unity engine: Component and MonoBehaviour (messages found by reflection, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;

		// A component's name is its object's name.
		public override string name
		{
			get { return gameObjectRef.name; }
			set { gameObjectRef.name = value; }
		}

		public GameObject gameObject { get { return gameObjectRef; } }

		public Transform transform { get { return gameObjectRef.transform; } }

		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>()
		{
			var all = GetComponentsInParent<T>(false);
			return gameObjectRef.activeInHierarchy && all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parentTransform)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components) if (c is T r) list.Add(r);
			return list.ToArray();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started, enabledSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObjectRef.Live || !gameObjectRef.activeInHierarchy)
			{
				// Unity shows this message as an error in its console; this stub writes it as an
				// ordinary Debug.Log line that begins with "Error:", and then returns null.
				Debug.Log("Error: Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}
	}

	// Unity messages looked up once per type: the most derived declaration wins, private or public.
	internal static class Messages
	{
		internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, OnDisable = 4, OnDestroy = 5, OnApplicationPause = 6, OnApplicationQuit = 7;
		static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy", "OnApplicationPause", "OnApplicationQuit" };
		static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

		static MethodInfo[] For(Type type)
		{
			if (cache.TryGetValue(type, out var found)) return found;
			var methods = new MethodInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				var args = i == OnApplicationPause ? new[] { typeof(bool) } : Type.EmptyTypes;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
					methods[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
			}
			cache[type] = methods;
			return methods;
		}

		internal static object Send(MonoBehaviour b, int message, params object[] args)
		{
			var m = For(b.GetType())[message];
			if (m == null) return null;
			try
			{
				return m.Invoke(b, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Engine.LogException(e.InnerException ?? e);
			}
			return null;
		}
	}
}
