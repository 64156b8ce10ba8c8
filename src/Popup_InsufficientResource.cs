using UnityEngine.UI;
using TelreTro;

/// <summary>
/// Display when the story parameter value is unsufficient
/// </summary>
public class Popup_InsufficientResource : GameState
{
    public Image paramIcon;
    public LocalText paramValue;

    /// <summary>
    /// The value shown is the reader's current amount, formatted together with the parameter name.
    /// </summary>
    public Popup_InsufficientResource Setup(string name, UnityEngine.Sprite icon, int value)
    {
        paramIcon.sprite = icon;
        paramValue.SetFormatedText(name, value);
        return this;
    }
}
