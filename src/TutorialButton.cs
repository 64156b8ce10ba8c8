/*
 * A tutorial choice button that shows its caption and passes its own button data to the given
 * callback when clicked.
 */
using System;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialButton : MonoBehaviour
{
	public LocalText	label	= null;
	public Button		button	= null;
	

	public TutorialButton Setup(TutorialConfig.ButtonData data, Action<TutorialConfig.ButtonData> callback)
	{
		label.SetFormatedText(data.caption);
		button.onClick.AddListener(() => callback(data));

		return this;
	}
}
