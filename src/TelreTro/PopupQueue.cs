using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows queued popups one after another: each runs, in order, after its delay once no popup is open.
/// </summary>
public static class PopupQueue
{
	private static readonly Queue<KeyValuePair<float, Action>> queue = new Queue<KeyValuePair<float, Action>>();
	private static Game owner;

	public static void Add(float delay, Action show)
	{
		// The queue runs on the game; a new game starts with an empty queue.
		if (owner != Base.gameManager)
		{
			queue.Clear();
			owner = Base.gameManager;
			owner.StartCoroutine(Run());
		}
		queue.Enqueue(new KeyValuePair<float, Action>(delay, show));
	}

	private static IEnumerator Run()
	{
		while (true)
		{
			yield return new WaitWhile(() => queue.Count < 1 || owner.CurrentPopup != null);
			yield return new WaitForSeconds(queue.Peek().Key);
			if (owner.CurrentPopup == null) queue.Dequeue().Value();
		}
	}
}
