using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TelreTro
{
	/// <summary>
	/// Marks a static method as the console command "group name args".
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ConsoleAttribute : Attribute
	{
		public readonly string group;
		public readonly string name;
		public readonly string description;

		public ConsoleAttribute(string group, string name, string description = "")
		{
			this.group = group;
			this.name = name;
			this.description = description;
		}
	}
}

namespace TelreTro.Console
{
	public static class Logger
	{
		/// <summary>
		/// Whether the in-game console is shown.
		/// </summary>
		public static bool Enabled;
	}

	/// <summary>
	/// Runs typed console lines against the game's [Console] methods.
	/// </summary>
	public static class Commands
	{
		private static MethodInfo[] methods;

		/// <summary>
		/// Runs "group name args": the arguments are converted to the method's parameter types.
		/// Answers the method's result, or what went wrong.
		/// </summary>
		public static string Run(string line)
		{
			if (methods == null)
				methods = typeof(ConsoleAttribute).Assembly.GetTypes()
					.SelectMany(x => x.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.Where(x => x.IsDefined(typeof(ConsoleAttribute))).ToArray();

			var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			var method = methods.FirstOrDefault(x => words.Length > 1 && Is(x, words[0], words[1]));
			if (method == null)
				return "Commands:\n" + string.Join("\n", methods.Select(Usage));

			var parameters = method.GetParameters();
			if (words.Length - 2 != parameters.Length)
				return Usage(method);
			try
			{
				var args = parameters.Select((x, i) => Convert.ChangeType(words[i + 2], x.ParameterType, CultureInfo.InvariantCulture)).ToArray();
				var result = method.Invoke(null, args);
				return result != null ? result.ToString() : "Done.";
			}
			catch (Exception e)
			{
				return (e.InnerException ?? e).Message + "\n" + Usage(method);
			}
		}

		private static bool Is(MethodInfo method, string group, string name)
		{
			var command = method.GetCustomAttribute<ConsoleAttribute>();
			return string.Equals(command.group, group, StringComparison.OrdinalIgnoreCase) && string.Equals(command.name, name, StringComparison.OrdinalIgnoreCase);
		}

		private static string Usage(MethodInfo method)
		{
			var command = method.GetCustomAttribute<ConsoleAttribute>();
			return command.group + " " + command.name + string.Concat(method.GetParameters().Select(x => " <" + x.Name + ">")) + " " + command.description;
		}
	}
}
