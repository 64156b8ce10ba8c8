// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Each value is kept with its kind ("i" or "s") so that a Get of another kind answers the default, as in Unity.
		static Dictionary<string, KeyValuePair<string, string>> values;
		static string loadedFrom;

		internal static void Reload() { values = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, KeyValuePair<string, string>> Values
		{
			get
			{
				if (values != null && loadedFrom == Application.persistentDataPath) return values;
				loadedFrom = Application.persistentDataPath;
				values = new Dictionary<string, KeyValuePair<string, string>>();
				if (File.Exists(FilePath))
					foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
						values[p.Key] = new KeyValuePair<string, string>(p.Value[0], p.Value[1]);
				return values;
			}
		}

		static string Get(string key, string kind)
		{
			return Values.TryGetValue(key, out var v) && v.Key == kind ? v.Value : null;
		}

		static void Set(string key, string kind, string value)
		{
			Values[key] = new KeyValuePair<string, string>(kind, value);
			// Every change is written to the file at once. Unity writes only on PlayerPrefs.Save
			// or when the application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }

		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }

		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }

		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Save()
		{
			var data = new Dictionary<string, string[]>();
			foreach (var p in Values) data[p.Key] = new[] { p.Value.Key, p.Value.Value };
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}
	}
}
