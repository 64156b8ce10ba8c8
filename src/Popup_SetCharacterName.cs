using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup to edit the player name
/// </summary>
public class Popup_SetCharacterName : GameState
{
    #region VARIABLES
    public Image dialogBalloon;             // Background balloon of the current dialog
    public Text dialogText;                 // Message of the current dialog
    public InputField nameInput;            // Name input field
    public Button confirmButton;            // Confirm button
    private ThemeInfo theme;                // Theme style
    private Action<string> callbackFunc;    // Callback after confirming
    #endregion

    #region SETUP
    /// <summary>
    /// Setup the popup
    /// </summary>
    /// <param name="themeInfo">Current theme to set</param>
    /// <param name="text">Text to show at the top of popup (dialog message)</param>
    /// <param name="name">Name to set for this input</param>
    /// <param name="callback">Callback after confirming</param>
    /// <returns>Current instance</returns>
    public Popup_SetCharacterName Setup(ThemeInfo themeInfo, string text, string name, Action<string> callback)
    {
        theme = themeInfo;
        UpdateViewTheme();
        callbackFunc = callback;
        // The dialog text is shown above the name field.
        dialogText.SetTextAndWrap(text, false, false);
        nameInput.text = name;
        // Places the confirm button at a fixed height inside this popup.
        confirmButton.transform.SetAnchordPositionY(50);
        return this;
    }
    #endregion

    #region VIEW
    /// <summary>
    /// Update the visual theme
    /// </summary>
    private void UpdateViewTheme()
    {
        dialogBalloon.sprite = theme.narratorBalloon;
        dialogText.font = theme.font;
        dialogText.fontSize = theme.dialogFontSize;
        dialogText.color = theme.dialogFontColor;
        confirmButton.GetComponent<Image>().sprite = theme.choiceButton;
        confirmButton.GetComponentInChildren<Text>().font = theme.font;
        confirmButton.GetComponentInChildren<Text>().fontSize = theme.choiceFontSize;
        confirmButton.GetComponentInChildren<Text>().color = theme.choiceFontColor;
    }
    #endregion

    #region HANDLERS
    /// <summary>
    /// Handle verifying input text and enable confirm button if is valid
    /// </summary>
    public void OnInputTextChanged()
    {
        // Confirm is enabled only when the cleaned name passes HasContent(3); the raw text is not
        // checked.
        if (nameInput.text.CleanFromCode().CleanForPersian().HasContent(3))
            confirmButton.interactable = true;
        else confirmButton.interactable = false;
    }
    /// <summary>
    /// Handle confirming the name: Close the popup and trigger callbackFunc
    /// </summary>
    public void OnConfirm()
    {
        // The callback gets the cleaned text, the same form that was checked on input.
        base.Back();
        callbackFunc(nameInput.text.CleanFromCode().CleanForPersian());
    }
    /// <summary>
    /// This popup can't back 
    /// </summary>
    public override void Back()
    {
    }
    #endregion
}
