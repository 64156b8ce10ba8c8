/*
 * Dialog balloon that sizes itself to its text and types the text out one character at a time.
 * Skip makes the rest appear without pauses, and Hide plays a closing animation before destroying
 * the object.
 */
using TelreTro;
using System;
using System.Collections;
using Book;
using UnityEngine;
using UnityEngine.UI;

public class DialogText : Base
{
    public Text dialogText;
    public RectTransform balloon;

    public float defaultHeight = 126.5f;

    protected bool IsTyping { get; private set; }
    private Coroutine textCoroutine;

    private bool waitForText = true;

    public virtual DialogText SetText(string dlgText)
    {
        waitForText = true;
        dialogText.SetTextAndWrap(dlgText, false, true);

        // Height is the text's preferred height plus one line and 50 padding, never below
        // defaultHeight: 40 plus a 30 line gives 120, so 126.5 is used.
        float height = dialogText.preferredHeight + dialogText.font.lineHeight + 50;
        if (height > defaultHeight)
        {
            balloon.SetAnchordHeight(height);
        }
        else
        {
            balloon.SetAnchordHeight(defaultHeight);
        }

        // The wrapped text is read back here before typing, since DisplayText clears the field.
        var str = dialogText.text;
        if (textCoroutine != null) StopCoroutine(textCoroutine);
        textCoroutine = StartCoroutine(DisplayText(str));
        return this;
    }

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
        var animation = GetComponent<SimpleAnimation>();
        if (animation != null)
        {
            Destroy(this.gameObject, animation.PlayById(1).clip.length);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public bool Skip() 
    {
        if(IsTyping)
        {
            // Returns false while typing, after turning off the per-character wait; once typing is
            // done it returns true.
            return waitForText = false;
        }

        return true;
    }

    private IEnumerator DisplayText(string text)
    {
        IsTyping = true;
        dialogText.text = string.Empty;
        yield return new WaitForSeconds(0.5f);

        var waitForChar = new WaitForSeconds(0.01f);
        var lines = text.Split('\n');

        var strLines = string.Empty;
        foreach (var line in lines)
        {
            var stack = string.Empty;
            // Each line is revealed from its last character toward its first by prepending, with a
            // 0.01 second pause per character while waitForText is true.
            for (int j = line.Length - 1; j >= 0; j--)
            {
                stack = line[j] + stack;
                dialogText.text = strLines + stack;
                if (waitForText)
                    yield return waitForChar;
            }
            strLines += line + "\n";
        }
        IsTyping = false;
    }
}
