/*
 * Types a tutorial step's text into a balloon, then adds its choice buttons, and fades in the
 * portrait that matches the step's face. Setup resizes the balloon, clears old choices and
 * restarts typing; IsTyping stays true until typing ends.
 */
using System.Collections;
using System.Collections.Generic;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : Base
{
	public TutorialButton	itmePrefab	= null;
	public Text				textLabel	= null;
	public RectTransform	balloon		= null;
	public RectTransform	choices		= null;
	public Image[]			faces		= null;
	public SimpleAnimation	animator	= null;
	public UIMover			mover		= null;
	[HideInInspector]
	public TutorialConfig			data		= null;

	public bool			IsTyping			{ get; private set; }
	private Coroutine	textCoroutine		= null;
    private System.Action<TutorialConfig.ButtonData> onButtonClickedFunc;

    public TutorialDialog Setup(TutorialConfig tutorial, System.Action<TutorialConfig.ButtonData> onButtonClicked)
	{
		data = tutorial;
		onButtonClickedFunc = onButtonClicked;

        textLabel.SetTextAndWrap(data.Text, false, true);
		// Height is the preferred text height plus one line plus 50, applied only above 120;
		// preferred 100 with line height 20 gives 170.
		var height = textLabel.preferredHeight + textLabel.font.lineHeight + 50f;
		if (height > 120f)
            balloon.SetAnchordHeight(height);
		
		if (choices != null && choices.childCount > 0)
		{
            // Moves the mover target down 30 per old choice, undoing the 30 up added per button
            // when it was created.
            mover.Destination += Vector3.down * 30f * choices.childCount;
			choices.RemoveChildren();
		}

		var text = textLabel.text;
		if (textCoroutine != null)
			StopCoroutine(textCoroutine);
		textCoroutine = StartCoroutine(DisplayText(text));

		return this;
	}

	public float Close()
	{
		animator.PlayById(1);
		Destroy(gameObject, 1f);

		return 0.5f;
	}

	private void Update()
	{
		for (int i = 0; i < faces.Length; i++)
		{
			var color = faces[i].color;
			// The face whose index equals the enum value fades in at 2 alpha per second while the
			// rest fade out.
			color.a = Mathf.Clamp01(color.a + Time.deltaTime * (((int)data.face == i) ? 2 : -2));
			faces[i].color = color;
		}
	}

	private IEnumerator DisplayText(string text)
	{
		IsTyping = true;
		textLabel.text = string.Empty;

		yield return new WaitForSeconds(0.5f);

		var waitForChar = new WaitForSeconds(0.005f);
		var lines = text.Split('\n');
		var strLines = string.Empty;
		foreach (var line in lines)
		{
			var strChar = string.Empty;

			// Prepends from the line's end, so each line appears from its last character back to
			// its first.
			for (int i = line.Length - 1; i >=0; i--)
			{
				strChar = line[i] + strChar;
				textLabel.text = strLines + strChar;
				yield return waitForChar;
			}
			strLines += line + "\n";
		}

		IsTyping = false;
		mover.Setup(rectTransform.anchoredPosition);
        foreach (var item in data.buttons)
        {
            itmePrefab.Clone<TutorialButton>(choices, false).Setup(item, onButtonClickedFunc);
            yield return new WaitForSeconds(0.3f);
            mover.Destination += Vector3.up * 30f;
	    }
    }
}
