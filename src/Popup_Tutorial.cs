/*
 * Shows tutorial steps in a popup that holds one dialog, replaced by a clone of the other side's
 * prefab when a step switches side. Setup must run before OnNextTutorial or Back, which read the
 * stored dialog and callback.
 */
using TelreTro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_Tutorial : GameState
{
	public TutorialDialog leftDialogPrefab	= null;
	public TutorialDialog rightDialogPrefab	= null;
	public RectTransform focuse				= null;
    public AudioSource audioPlayer = null;

	private TutorialDialog currDialog;
	private System.Action onNextFunc;

	public Popup_Tutorial Setup(TutorialConfig tutorial, System.Action onNext, System.Action<TutorialConfig.ButtonData> onClick)
	{
		onNextFunc = onNext;

		if (currDialog == null || currDialog.data.IsLeft != tutorial.IsLeft)
		{
			if (currDialog != null)
				currDialog.Close();
			currDialog  = tutorial.IsLeft ? leftDialogPrefab.Clone<TutorialDialog>(transform, false) : rightDialogPrefab.Clone<TutorialDialog>(transform, false);
		}

		currDialog.Setup(tutorial, onClick);

        focuse.gameObject.SetActive(tutorial.focuseBox.active);
        focuse.anchoredPosition = tutorial.focuseBox.center;
		focuse.SetAnchordSize(tutorial.focuseBox.size.x, tutorial.focuseBox.size.y);

	    if (tutorial.music != null)
	    {
            audioPlayer.clip = tutorial.music;
	        audioPlayer.Play();
	    }

		return this;
	}

	public void OnNextTutorial()
	{
		// Ignored while text is still typing or the step has buttons, so choices advance only by
		// clicking them.
		if (currDialog.IsTyping || currDialog.data.HasChoice)
			return;

		onNextFunc();
    }

    public void Exit()
	{
		base.Back();
	}

	/// <summary>
	/// Back advances the tutorial instead of closing it; Exit is what closes.
	/// </summary>
	public override void Back()
	{
		OnNextTutorial();
	}
}
