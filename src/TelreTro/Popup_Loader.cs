using System;
using System.Collections;
using System.Collections.Generic;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading popup: runs the downloads it is given and shows their count and progress.
/// </summary>
public class Popup_Loader : GameState
{
	public UiLoaderProgress progress;
	public Image background;

	private int downloads;

	public bool isDownloading { get { return downloads > 0; } }

	public void DownloadText(string url, byte[] postData, Dictionary<string, string> headers, Action<string> onText)
	{
		// The headers are copied: the caller may change its own right after this call.
		var www = new WWW(url, postData, new Dictionary<string, string>(headers));
		StartCoroutine(Download(Wait(www), () => onText(www.text)));
	}

	public void DownloadAndCache(string url, int version, Action<WWW> onLoaded)
	{
		WWW result = null;
		StartCoroutine(Download(CacheOrDownload(url, version, (www) => result = www, (value) => progress.Progress = value), () => onLoaded(result)));
	}

	public void SetBackground(Sprite sprite)
	{
		background.sprite = sprite;
	}

	public void Close()
	{
		base.Back();
	}

	/// <summary>
	/// Counts the download while it runs; the callback comes after the count went down.
	/// </summary>
	private IEnumerator Download(IEnumerator routine, Action onDone)
	{
		progress.DownloadCount = ++downloads;
		yield return routine;
		progress.DownloadCount = --downloads;
		onDone();
	}

	private IEnumerator Wait(WWW www)
	{
		while (!www.isDone)
		{
			progress.Progress = www.progress;
			yield return null;
		}
	}
}
