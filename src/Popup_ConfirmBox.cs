/*
 * Yes/no dialog that resizes itself to its message and reports the choice once through the stored
 * callback, whether the player answers or dismisses it.
 */
using System;
using UnityEngine;
using TelreTro;

public class Popup_ConfirmBox : GameState
{
    public RectTransform content;
    public LocalText desc;
    public GameObject cancelButton;
    Action<bool> callback;

    public Popup_ConfirmBox Setup(string text, bool displayCancelButton, Action<bool> onOkCallback)
    {
        // Captures the space around the description before the text changes; for example, content
        // 300 and desc 100 give 200, so a text needing 150 makes the box 350.
        var exceededHeight = content.rect.height - desc.rectTransform.rect.height;
        callback = onOkCallback;
        cancelButton.SetActive(displayCancelButton);
        desc.SetText(text);
        content.SetAnchordHeight(exceededHeight + desc.target.preferredHeight);
        return this;
    }
    public Popup_ConfirmBox Setup(int textId, bool displayCancelButton, Action<bool> onOkCallback) => Setup(LocalizationService.Get(textId), displayCancelButton, onOkCallback);

    public void OnConfirm(bool value)
    {
        // The popup is closed before the callback runs, so the callback can open another popup.
        base.Back();
        callback?.Invoke(value);
    }
    public override void Back()
    {
        OnConfirm(false);
    }
}
