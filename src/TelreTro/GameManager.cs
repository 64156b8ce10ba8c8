using System;
using System.Collections.Generic;
using TelreTro;
using UnityEngine;

/// <summary>
/// Keeps the states (screens) as a stack and the popups as a stack above the current state.
/// Loaders are popups kept beside the stack: never CurrentPopup, left by ClosePopup(), closed by ClosePopup(true).
/// </summary>
public class GameManager : Base
{
	public event Action<GameState> OnOpenState;
	public event Action<GameState> OnBackButton;

	private readonly List<GameState> states = new List<GameState>();
	private readonly List<GameState> popups = new List<GameState>();
	private readonly List<GameState> loaders = new List<GameState>();

	public GameState CurrentState { get { return states.Count > 0 ? states[states.Count - 1] : null; } }
	public GameState CurrentPopup { get { return popups.Count > 0 ? popups[popups.Count - 1] : null; } }

	public T OpenState<T>() where T : GameState
	{
		return Open<T>(states);
	}

	public T OpenPopup<T>() where T : GameState
	{
		return Open<T>(typeof(T) == typeof(Popup_Loader) ? loaders : popups);
	}

	public void ClosePopup(bool all = false)
	{
		do Close(CurrentPopup);
		while (all && popups.Count > 0);
		if (all) foreach (var loader in loaders.ToArray()) Close(loader);
	}

	/// <summary>
	/// Takes the state or popup off its stack at once (the states below the top one are left as they are) and destroys
	/// it after its PreClose time.
	/// </summary>
	internal void Close(GameState state)
	{
		if (state == null) return;
		var delay = state.PreClose();
		states.Remove(state);
		popups.Remove(state);
		loaders.Remove(state);
		Destroy(state.gameObject, delay);
	}

	private T Open<T>(List<GameState> stack) where T : GameState
	{
		var state = Resources.Load<T>(typeof(T).Name).Clone(transform);
		state.name = typeof(T).Name;
		stack.Add(state);
		if (OnOpenState != null) OnOpenState(state);
		return state;
	}

	private void OnEnable()
	{
		gameManager = this as Game;
		AudioListener.volume = LocalSettings.MusicStatus ? 1 : 0;
	}

	/// <summary>
	/// Escape is the Android back key: Back on the current popup, else on the current state.
	/// </summary>
	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape)) return;
		var state = CurrentPopup ? CurrentPopup : CurrentState;
		if (state == null) return;
		if (OnBackButton != null) OnBackButton(state);
		state.Back();
	}
}
