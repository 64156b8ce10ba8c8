using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TelreTro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the host starts it (Scene.Load), against the server stand-in run in-process on a free loopback port, with
/// a fresh data folder (a new device, so a new player). Frames run until a condition holds; the game's output is kept, and
/// an exception printed by the engine fails the test.
/// </summary>
public sealed class Harness : IDisposable
{
	static readonly GameServer.Server server = StartServer();
	static readonly TextWriter console = System.Console.Out;

	public Game game;
	readonly Network.Market market;
	readonly StringWriter output = new StringWriter();
	readonly string folder = Path.Combine(Path.GetTempPath(), "story-test-" + Guid.NewGuid().ToString("N"));

	static GameServer.Server StartServer()
	{
		var started = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "data"), 0);
		started.Start();
		return started;
	}

	public Harness(Network.Market market = Network.Market.Bazaar)
	{
		Engine.Reset();
		AnalyticsManager.data.Clear();
		StoreBilling.Paying = false;
		com.adjust.sdk.Adjust.Tracked.Clear();
		DeviceNotifications.Scheduled.Clear();
		System.Console.SetOut(output);
		this.market = market;
		game = Scene.Load(server.Url, market, folder);
	}

	/// <summary>Quits and starts the game again on the same device (data folder).</summary>
	public Harness Restart()
	{
		Engine.Reset();
		game = Scene.Load(server.Url, market, folder);
		return this;
	}

	/// <summary>Runs frames of 1/30 s until the condition holds; fails after the given real seconds.</summary>
	public void Run(Func<bool> until, float seconds = 20)
	{
		var clock = Stopwatch.StartNew();
		while (!until())
		{
			if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not reached; output:\n" + Tail());
			Engine.Frame(1f / 30);
			System.Threading.Thread.Sleep(1);
		}
	}

	/// <summary>Runs frames for the given game seconds.</summary>
	public void Wait(float seconds)
	{
		for (var t = 0f; t < seconds; t += 1f / 30)
			Engine.Frame(1f / 30);
	}

	/// <summary>Starts the game and runs until the shelf screen is open.</summary>
	public Harness ToShelf()
	{
		Run(() => game.CurrentState is State_Vitrine);
		return this;
	}

	/// <summary>The shelf of a new player once the start-up popups (intro, daily reward, nickname prompt) are dismissed.</summary>
	public Harness ToClearShelf()
	{
		ToShelf();
		Run(() => game.CurrentPopup is Popup_Tutorial);
		Do("tap Popup_Tutorial.Exit");
		Run(() => game.CurrentPopup is Popup_DailyReward);
		Do("tap Popup_DailyReward.OnCloseButton");
		Run(() => game.CurrentPopup is Popup_ConfirmBox);
		Do("back");
		Run(() => game.CurrentPopup is Popup_Profile);
		Do("back");
		Run(() => game.CurrentPopup == null);
		return this;
	}

	/// <summary>Taps a book on the shelf, starts the chapter its details show and runs until the first dialog is up.</summary>
	public State_BookView Read(int bookId)
	{
		VitrineItem.all.First(x => x && x.data.id == bookId).OnClick();
		Run(() => game.CurrentPopup is Popup_VitrineInfo);
		Do("tap Popup_VitrineInfo.OnStartStory");
		Run(() => game.CurrentState is State_BookView view && view.playTimeText.target.text.Length > 0);
		return (State_BookView)game.CurrentState;
	}

	/// <summary>A typed line, as the host takes it; a line that fails fails the test.</summary>
	public void Do(string line)
	{
		var answer = Commands.Run(line);
		Assert.False(answer.StartsWith("error") || answer.StartsWith("unknown"), line + ": " + answer);
		Engine.Frame(1f / 30);
	}

	/// <summary>The player's profile as the server keeps it (a new login with the device's id).</summary>
	public ProfileData ServerProfile()
	{
		ProfileData profile = null;
		game.network.Login(TelreTro.Core.DeviceId, x => profile = x);
		Run(() => profile != null);
		return profile;
	}

	public T Find<T>() where T : Component
	{
		return Engine.Roots.SelectMany(root => root.GetComponentsInChildren<T>(false)).FirstOrDefault();
	}

	/// <summary>What the game and the in-process server printed (the server's thread prints through Console.Out's lock).</summary>
	public string Log()
	{
		lock (System.Console.Out) return output.ToString();
	}

	string Tail()
	{
		var text = Log();
		return text.Substring(Math.Max(0, text.Length - 3000));
	}

	public void Dispose()
	{
		Engine.Reset();
		var log = Log();
		System.Console.SetOut(console);
		try { Directory.Delete(folder, true); } catch (IOException) { }
		Assert.False(log.Contains("Exception:"), "the game threw:\n" + Tail());
	}
}
