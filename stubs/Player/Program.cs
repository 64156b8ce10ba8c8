// Stand-in for the Unity player: runs the frames in real time and takes typed lines.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
	static string Setting(string[] args, string name, string fallback)
	{
		var i = Array.IndexOf(args, "--" + name);
		return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("GAME_" + name.ToUpperInvariant()) ?? fallback;
	}

	static int Main(string[] args)
	{
		var server = Setting(args, "server", "http://127.0.0.1:5080/");
		var market = Enum.Parse<Network.Market>(Setting(args, "market", "Bazaar"), true);
		var data = Path.GetFullPath(Setting(args, "data", "player-data"));
		Scene.Load(server, market, data);

		var lines = new BlockingCollection<string>();
		new Thread(() => { string line; while ((line = System.Console.ReadLine()) != null) lines.Add(line); lines.Add("quit"); }) { IsBackground = true }.Start();

		const float frame = 1f / 30;
		var clock = Stopwatch.StartNew();
		var last = 0.0;
		while (!Engine.QuitRequested)
		{
			if (Commands.waitSeconds <= 0 && lines.TryTake(out var typed))
			{
				var output = Commands.Run(typed);
				if (output.Length > 0) System.Console.Write(output.EndsWith("\n") ? output : output + "\n");
			}
			var now = clock.Elapsed.TotalSeconds;
			Commands.waitSeconds -= (float)(now - last);
			Engine.Frame((float)(now - last));
			last = now;
			var sleep = frame - (clock.Elapsed.TotalSeconds - now);
			if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
		}
		return 0;
	}
}
