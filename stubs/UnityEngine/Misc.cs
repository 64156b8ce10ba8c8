// Stand-in for the Unity engine: Application, Debug, Time, Input, Screen, SystemInfo, Random and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Unity's persistentDataPath is read-only and set by the platform; here it defaults to a
		/// folder beside the program and can be set.
		/// </summary>
		static string dataPath = Path.Combine(AppContext.BaseDirectory, "persistent");

		public static string persistentDataPath
		{
			get { return dataPath; }
			set { dataPath = value; }
		}

		/// <summary>
		/// Fixed here; Unity returns the values set in Player Settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		public static string productName { get { return "Story"; } }

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only prints the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

		public static void Quit()
		{
			Console.Out.WriteLine("Quit");
			Engine.SendToAll(Messages.OnApplicationQuit);
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
	}

	public static class SystemInfo
	{
		// A GUID kept in a file of the data folder: stable for one data folder, as a device id is for one device.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				Directory.CreateDirectory(Application.persistentDataPath);
				var id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		/// <summary>
		/// Unity's float Range can return max; NextDouble is below 1, so here max is never
		/// returned.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : Attribute
	{
		public MultilineAttribute(int lines) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace UnityEngine.Networking
{
	internal static class NamespacePlaceholder
	{
	}
}
