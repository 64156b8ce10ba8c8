/*
 * Popup showing one parameter's name, icon and value; Setup fills the view and keeps a callback
 * that Back runs.
 */
using TelreTro;
using UnityEngine.UI;
using System;

/// <summary>
/// Display parameter name and value
/// </summary>
public class Popup_ParameterInfo : GameState
{
    public LocalText title;
    public Image paramIcon;
    public LocalText paramValue;
    private Action onCloseCallbackFunc;

    public Popup_ParameterInfo Setup(string paramName, UnityEngine.Sprite icon, int value, Action callbackClose)
    {
        onCloseCallbackFunc = callbackClose;
        title.SetText(paramName);
        paramIcon.sprite = icon;
        paramValue.SetFormatedText(paramName, value);
        return this;
    }

    public override void Back()
    {
        base.Back();
        // Runs only after base.Back; a null callback is skipped.
        if (onCloseCallbackFunc != null) onCloseCallbackFunc();
    }
}
