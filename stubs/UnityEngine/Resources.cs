// Stand-in for the Unity engine: Resources (files next to the program, placeholder prefabs for scripts), ScriptableObject, TextAsset, AssetBundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text) { content = text ?? ""; }

		public string text { get { return content; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		internal static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var found) && found) return found;
			var file = Path.Combine(Engine.ResourcesFolder, path);
			var name = Path.GetFileName(path);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
			{
				var so = ScriptableObject.CreateInstance(type);
				so.name = name;
				cache[key] = so;
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
				return so;
			}
			Object result = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var ext = new[] { ".txt", ".json", ".bytes", ".csv" }.FirstOrDefault(e => File.Exists(file + e));
				if (ext != null) result = new TextAsset(File.ReadAllText(file + ext)) { name = name };
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				result = Placeholder.Prefab(type).GetComponent(type);
			if (result != null) cache[key] = result;
			return result;
		}

		internal static void Clear() { cache.Clear(); }
	}

	// Stand-ins for the prefabs that exist only in the Unity editor: built from a script's serialized fields.
	internal static class Placeholder
	{
		const int MaxDepth = 4, MaxClassDepth = 7, ListSize = 5;
		static readonly Type[] assetTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Material), typeof(Font), typeof(AudioClip), typeof(AnimationClip) };

		internal static GameObject Prefab(Type type)
		{
			Engine.assetMode++;
			try
			{
				var go = new GameObject(type.Name);
				var c = go.AttachComponent(type, false);
				Fill(c, go, 1, 0);
				Dress(go);
				return go;
			}
			finally
			{
				Engine.assetMode--;
			}
		}

		// Fills the null Object references, empty lists and null serializable classes of target (children go under host).
		internal static void Fill(object target, GameObject host, int depth, int classDepth)
		{
			Engine.assetMode++;
			try
			{
				foreach (var f in Ser.Fields(target.GetType()))
				{
					var ft = f.FieldType;
					var v = f.GetValue(target);
					var name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
					bool template = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
					var et = Ser.ElementType(ft);
					if (et != null)
					{
						var list = v as IList;
						if ((list == null || list.Count == 0) && Fillable(et))
						{
							list = Ser.NewList(ft, et, ListSize);
							for (int i = 0; i < ListSize; i++) Ser.SetItem(list, i, Make(et, name + "_" + i, host, template, depth, classDepth));
							f.SetValue(target, list);
						}
						else if (list == null) f.SetValue(target, Ser.NewList(ft, et, 0));
						else if (Ser.IsSerializableClass(et) && !et.IsValueType && classDepth < MaxClassDepth)
							foreach (var item in list) if (item != null) Fill(item, host, depth, classDepth + 1);
					}
					else if (typeof(Object).IsAssignableFrom(ft))
					{
						if (!(v as Object)) f.SetValue(target, Make(ft, name, host, template, depth, classDepth));
					}
					else if (ft == typeof(string))
					{
						if (v == null) f.SetValue(target, "");
					}
					else if (Ser.IsSerializableClass(ft) && !ft.IsValueType)
					{
						if (v == null) f.SetValue(target, Make(ft, name, host, template, depth, classDepth));
						else if (classDepth < MaxClassDepth) Fill(v, host, depth, classDepth + 1);
					}
				}
			}
			finally
			{
				Engine.assetMode--;
			}
		}

		static bool Fillable(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) || assetTypes.Contains(t) || (Ser.IsSerializableClass(t) && !t.IsValueType);
		}

		static object Make(Type t, string name, GameObject host, bool template, int depth, int classDepth)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (depth > MaxDepth || t.IsAbstract) return null;
				var child = new GameObject(name);
				child.activeSelfValue = !template;
				child.transform.parentTransform = host.transform;
				host.transform.children.Add(child.transform);
				var c = t == typeof(GameObject) ? null : child.AttachComponent(t, false);
				if (c != null) Fill(c, child, depth + 1, 0);
				Dress(child);
				return (object)c ?? child;
			}
			if (assetTypes.Contains(t)) return Blank(t, name);
			if (Ser.IsSerializableClass(t) && classDepth < MaxClassDepth)
			{
				var o = Ser.Create(t);
				Fill(o, host, depth, classDepth + 1);
				return o;
			}
			return null;
		}

		// As a UI object made in the editor: an Image when it has no graphic, and a label Text under a button.
		static void Dress(GameObject go)
		{
			if (go.GetComponent<UI.Selectable>() && !go.GetComponentInChildren<UI.Text>(true))
			{
				var label = new GameObject("Text");
				label.transform.parentTransform = go.transform;
				go.transform.children.Add(label.transform);
				Fill(label.AttachComponent(typeof(UI.Text), false), label, MaxDepth, 0);
			}
			if (!go.GetComponent<UI.Graphic>()) Fill(go.AttachComponent(typeof(UI.Image), false), go, MaxDepth, 0);
		}

		internal static Object Blank(Type t, string name)
		{
			Object o = t == typeof(Sprite) ? Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one * 0.5f) : t == typeof(Texture) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}
	}

	// A bundle is UTF-8 JSON: {"objects":[{"name":..,"components":[{"type":..,"values":{..}}]}]}.
	public class AssetBundle : Object
	{
		readonly List<GameObject> assets = new List<GameObject>();

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle();
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(binary);
			}
			catch (JsonException)
			{
				Debug.LogError("Failed to read data for the AssetBundle.");
				return null;
			}
			var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			using (doc)
			{
				Engine.assetMode++;
				try
				{
					foreach (var obj in doc.RootElement.GetProperty("objects").EnumerateArray())
					{
						var go = new GameObject(obj.TryGetProperty("name", out var n) ? n.GetString() : "Object");
						if (obj.TryGetProperty("components", out var comps))
							foreach (var comp in comps.EnumerateArray())
							{
								var name = comp.GetProperty("type").GetString();
								var type = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
								if (type == null) continue;
								var c = go.AttachComponent(type, false);
								if (comp.TryGetProperty("values", out var values)) Json.ReadObject(values, c, 0);
								Placeholder.Fill(c, go, 2, 0);
							}
						bundle.assets.Add(go);
					}
				}
				finally
				{
					Engine.assetMode--;
				}
			}
			return bundle;
		}

		static Type[] SafeTypes(Assembly asm)
		{
			try
			{
				return asm.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null).ToArray();
			}
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var go in assets)
			{
				if (go is T g) list.Add(g);
				else foreach (var c in go.components) if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		// As in Unity, Unload(true) also destroys the objects loaded from the bundle.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (var go in assets)
					foreach (var c in go.GetComponentsInChildren<Component>(true))
					{
						c.destroyed = true;
						c.gameObjectRef.destroyed = true;
					}
			assets.Clear();
			destroyed = true;
		}
	}
}
