using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of the game's scripts: the game manager, the RectTransform, delayed calls and cached downloads.
/// </summary>
public class Base : MonoBehaviour
{
	public static Game gameManager { get; protected set; }

	public RectTransform rectTransform { get { return transform as RectTransform; } }

	public void DelayCall(float seconds, Action callback)
	{
		StartCoroutine(Delay(seconds, callback));
	}

	/// <summary>
	/// Answers the cached copy of this URL and version when there is one, else downloads and caches it.
	/// A failed download answers null.
	/// </summary>
	public void LoadFromCacheOrDownload(string url, int version, Action<WWW> onLoaded, Action<float> onProgress)
	{
		StartCoroutine(CacheOrDownload(url, version, onLoaded, onProgress));
	}

	protected IEnumerator CacheOrDownload(string url, int version, Action<WWW> onLoaded, Action<float> onProgress)
	{
		var path = Path.Combine(Application.persistentDataPath, "cache", url.ComputeMD5(string.Empty) + "_" + version);
		var cached = File.Exists(path);
		var www = new WWW(cached ? new Uri(path).AbsoluteUri : url);
		while (!www.isDone)
		{
			if (onProgress != null) onProgress(www.progress);
			yield return null;
		}

		var ok = string.IsNullOrEmpty(www.error);
		if (ok && !cached)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, www.bytes);
		}
		onLoaded(ok ? www : null);
	}

	private static IEnumerator Delay(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
