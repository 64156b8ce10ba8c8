// Stand-in for the Unity engine: Resources (files next to the program, placeholder prefabs for scripts), ScriptableObject, TextAsset, AssetBundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		internal TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public static class Resources
	{
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		internal static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var found) && found) return found;
			var file = Path.Combine(folder, path);
			var name = Path.GetFileName(path);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
			{
				var so = (Object)Activator.CreateInstance(type, true);
				so.name = name;
				cache[key] = so;
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
				return so;
			}
			Object result = null;
			// Only .txt and .json files load as TextAssets. Unity also takes other text
			// extensions, such as .xml, .csv and .bytes.
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var ext = new[] { ".txt", ".json" }.FirstOrDefault(e => File.Exists(file + e));
				if (ext != null) result = new TextAsset(File.ReadAllText(file + ext)) { name = name };
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				result = Placeholder.Prefab(type);
			if (result != null) cache[key] = result;
			return result;
		}

		internal static void Clear() { cache.Clear(); }
	}

	// Stand-ins for the prefabs that exist only in the Unity editor: built from a script's serialized fields.
	internal static class Placeholder
	{
		const int MaxDepth = 4, MaxClassDepth = 7, ListSize = 5;
		static readonly Type[] assetTypes = { typeof(Sprite), typeof(Texture2D), typeof(Material), typeof(Font), typeof(AudioClip), typeof(AnimationClip) };

		internal static Component Prefab(Type type)
		{
			var go = new GameObject(type.Name, true);
			var c = go.AttachComponent(type, false);
			Fill(c, go, 1, 0);
			Dress(go);
			return c;
		}

		// Fills the null Object references, empty lists and null serializable classes of target (children go under host).
		internal static void Fill(object target, GameObject host, int depth, int classDepth)
		{
			foreach (var f in Serialization.Fields(target.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(target);
				var name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
				bool template = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				var et = Serialization.ElementType(ft);
				if (et != null)
				{
					var list = v as IList;
					if ((list == null || list.Count == 0) && Fillable(et))
					{
						list = Serialization.NewList(ft, et, ListSize);
						for (int i = 0; i < ListSize; i++) list[i] = Make(et, name + "_" + i, host, template, depth, classDepth);
						f.SetValue(target, list);
					}
					else if (list == null) f.SetValue(target, Serialization.NewList(ft, et, 0));
					else if (Serialization.IsSerializableClass(et) && !et.IsValueType && classDepth < MaxClassDepth)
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
				else if (Serialization.IsSerializableClass(ft) && !ft.IsValueType)
				{
					if (v == null) f.SetValue(target, Make(ft, name, host, template, depth, classDepth));
					else if (classDepth < MaxClassDepth) Fill(v, host, depth, classDepth + 1);
				}
			}
		}

		static bool Fillable(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) || assetTypes.Contains(t) || (Serialization.IsSerializableClass(t) && !t.IsValueType);
		}

		static object Make(Type t, string name, GameObject host, bool template, int depth, int classDepth)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (depth > MaxDepth || t.IsAbstract) return null;
				var child = new GameObject(name, true);
				child.activeSelfValue = !template;
				child.transform.Attach(host.transform);
				var c = t == typeof(GameObject) ? null : child.AttachComponent(t, false);
				if (c != null) Fill(c, child, depth + 1, 0);
				Dress(child);
				return (object)c ?? child;
			}
			if (assetTypes.Contains(t))
			{
				var art = (Object)Activator.CreateInstance(t, true);
				art.name = name;
				return art;
			}
			if (Serialization.IsSerializableClass(t) && classDepth < MaxClassDepth)
			{
				var o = Serialization.Create(t);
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
				var label = new GameObject("Text", true);
				label.transform.Attach(go.transform);
				Fill(label.AttachComponent(typeof(UI.Text), false), label, MaxDepth, 0);
			}
			if (!go.GetComponent<UI.Graphic>()) Fill(go.AttachComponent(typeof(UI.Image), false), go, MaxDepth, 0);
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
				Debug.Log("Error: Failed to read data for the AssetBundle.");
				return null;
			}
			var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			using (doc)
			{
				foreach (var obj in doc.RootElement.GetProperty("objects").EnumerateArray())
				{
					var go = new GameObject(obj.TryGetProperty("name", out var n) ? n.GetString() : "Object", true);
					if (obj.TryGetProperty("components", out var comps))
						foreach (var comp in comps.EnumerateArray())
						{
							var name = comp.GetProperty("type").GetString();
							var type = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
							if (type == null) continue;
							var c = go.AttachComponent(type, false);
							if (comp.TryGetProperty("values", out var values)) Json.ReadObject(values, c, 0);
							// After the JSON values are read, fields that are still null or empty
							// get placeholder objects. So a reference the bundle never wrote is
							// not null here, as it would be in Unity.
							Placeholder.Fill(c, go, 2, 0);
						}
					bundle.assets.Add(go);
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

		public T[] LoadAllAssets<T>() where T : Object { return assets.OfType<T>().ToArray(); }

		// The game unloads with false only: the loaded prefabs stay.
		public void Unload(bool unloadAllLoadedObjects)
		{
			assets.Clear();
			destroyed = true;
		}
	}
}
