/*
 * Loading indicator: Progress is the image's fill amount, DownloadCount shows the count in
 * brackets or blanks it at zero or below, and Update spins the circles.
 */
using UnityEngine;
using System;
using VP;
using TelreTro;
using Book;

public class UiLoaderProgress : MonoBehaviour
{
	public RectTransform[] loaderCircles;
	public UnityEngine.UI.Image progressImage;
	public LocalText numberLabel;

	public float Progress { get { return progressImage.fillAmount; } set { progressImage.fillAmount = value; } }

	public int DownloadCount
	{
		set
		{
			if (numberLabel == null)
				return;

			if (value > 0)
				numberLabel.SetText("[" + value + "]");
			else
				numberLabel.SetText(string.Empty);
		}
	}

	/// <summary>
	/// Even-indexed circles turn at 100 degrees per second and odd ones at -150, so neighbours spin
	/// in opposite directions.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < loaderCircles.Length; i++)
			loaderCircles[i].Rotate(0, 0, Time.deltaTime * (i % 2 == 0 ? 100 : -150));
	}
}
