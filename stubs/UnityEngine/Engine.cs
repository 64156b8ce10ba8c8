// Stand-in for the Unity engine: the frame loop and life cycle that Unity's player runs (the host and tests drive it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static int frameCount;
		internal static double time;
		internal static bool endPass;

		public static bool QuitRequested { get; internal set; }

		public static IEnumerable<GameObject> Roots
		{
			get { return objects.Where(go => !go.destroyed && go.transform.parentTransform == null).ToList(); }
		}

		public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

		// Sends OnApplicationPause(paused) to every active behaviour, as Unity does when the app goes to the background and back.
		public static void Pause(bool paused) { SendToAll(Messages.OnApplicationPause, paused); }

		/// <summary>
		/// Frame sends only Start and Update to behaviours, then steps coroutines; unlike Unity's
		/// player loop, it sends no FixedUpdate or LateUpdate.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			frameCount++;
			time += deltaTime;
			Time.deltaTime = deltaTime;
			keysDown = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();

			var snapshot = behaviours.ToArray();
			foreach (var b in snapshot)
			{
				if (b.started || !b.awoken || !Running(b)) continue;
				b.started = true;
				if (Messages.Send(b, Messages.Start) is IEnumerator routine) b.StartCoroutine(routine);
			}
			foreach (var b in snapshot)
				if (b.started && Running(b)) Messages.Send(b, Messages.Update);

			foreach (var c in coroutines.ToArray())
				if (!c.done && frameCount > c.waitFrame && (c.wait == Coroutine.Wait.NextFrame || (c.wait == Coroutine.Wait.Seconds && time >= c.resumeTime - 1e-6))) c.Step();
			endPass = true;
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.wait == Coroutine.Wait.EndOfFrame && c.waitFrame <= frameCount) c.Step();
			endPass = false;

			for (int guard = 0; guard < 10; guard++)
			{
				var due = pendingDestroys.Where(p => p.Value <= time + 1e-6).ToList();
				if (due.Count == 0) break;
				pendingDestroys.RemoveAll(p => p.Value <= time + 1e-6);
				foreach (var p in due) DestroyNow(p.Key);
			}

			keysDown.Clear();
			coroutines.RemoveAll(c => c.done);
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(go => go.destroyed);
		}

		public static void Reset()
		{
			foreach (var go in Roots) DestroyNow(go);
			Resources.Clear();
			PlayerPrefs.Reload();
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			pendingKeys.Clear();
			keysDown.Clear();
			frameCount = 0;
			time = 0;
			Time.deltaTime = 0;
			QuitRequested = false;
			AudioListener.volume = 1;
		}

		// The list holds scene behaviours only, and a destroyed object's behaviours are marked destroyed.
		static bool Running(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

		internal static void SendToAll(int message, params object[] args)
		{
			foreach (var b in behaviours.ToArray())
				if (b.awoken && Running(b)) Messages.Send(b, message, args);
		}

		internal static void LogException(Exception e) { Console.Out.WriteLine("Exception: " + e); }

		// Awake (once) and OnEnable for a behaviour whose object is now active in the hierarchy.
		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Send(b, Messages.Awake);
			}
			if (!b.enabledSent && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledSent = true;
				Messages.Send(b, Messages.OnEnable);
			}
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (!go.Live) return;
			bool now = go.activeInHierarchy;
			if (now && !wasActive) Activate(go);
			else if (!now && wasActive) Deactivate(go);
		}

		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && go.activeInHierarchy) Wake(b);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue && go.activeInHierarchy) Activate(child.gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b) Disable(b);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) Deactivate(child.gameObject);
		}

		static void Disable(MonoBehaviour b)
		{
			StopCoroutines(b);
			if (!b.enabledSent) return;
			b.enabledSent = false;
			Messages.Send(b, Messages.OnDisable);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var c in coroutines)
				if (c.owner == mb) c.done = true;
		}

		internal static void ScheduleDestroy(Object obj, float t) { pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, t))); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				DestroyTree(go);
			}
			else if (obj is Component c)
			{
				// Unity also refuses to destroy a Transform, but it logs an error; here the call
				// is silently ignored.
				if (c is Transform) return;
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b) Disable(b);
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (var c in go.components.ToArray()) Kill(c);
			go.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour b)
			{
				Disable(b);
				if (b.awoken) Messages.Send(b, Messages.OnDestroy);
			}
			c.destroyed = true;
		}
	}
}
