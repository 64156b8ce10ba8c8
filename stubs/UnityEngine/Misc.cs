// Stand-in for the Unity engine: Application, Debug, Time, Input, Screen, SystemInfo, Random and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath = Path.Combine(AppContext.BaseDirectory, "persistent");

		public static string persistentDataPath
		{
			get { return dataPath; }
			set { dataPath = value; }
		}

		public static string version { get { return "1.0"; } }

		public static string productName { get { return "Story"; } }

		public static int targetFrameRate { get; set; } = -1;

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

		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }

		public static void LogFormat(string format, params object[] args) { Console.Out.WriteLine(format, args); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static float unscaledDeltaTime { get { return deltaTime; } }

		public static float time { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }

		public static int height { get { return 1920; } }

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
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
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public readonly float height;

		public SpaceAttribute(float height) { this.height = height; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : Attribute
	{
		public readonly int lines;

		public MultilineAttribute(int lines) { this.lines = lines; }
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
