using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TelreTro;
using Book;
using System;

/// <summary>
/// Display all characters to select a player from
/// </summary>
public class Popup_SelectCharacter : GameState
{
    private StoryModel story;               // Story data
    public SelectCharacterItem prefab;      // Ui character prefab
    public RectTransform content;           // List content
    public Button confirmButton;            // Confirm button
    public Vector2 position;                // Item position
    private SelectCharacterItem selected;   // Current selected character
    private Action<CharacterData> callbackFunc; // Callback on confirm after selecting a character

    /// <summary>
    /// Setup characters list
    /// </summary>
    /// <param name="storyModel">Story data</param>
    /// <param name="dialogId">Current dialog Id</param>
    /// <param name="characters">All characters in this chapter</param>
    /// <param name="callback">Callback after confirming</param>
    public Popup_SelectCharacter Setup(StoryModel storyModel, int dialogId, List<CharacterData> characters, Action<CharacterData> callback)
    {
        story = storyModel;
        UpdateViewTheme();
        callbackFunc = callback;
        // Stays disabled until a character is chosen, so OnConfirm always has a selection.
        confirmButton.interactable = false;
        foreach (CharacterData character in characters)
        {
            // The SKU is written back onto the shared character data, and OnConfirm relies on it.
            character.Sku = story.GetItemSku(AssetTypes.Character, character.assetId, dialogId, character.id);
            Debug.Log("SKU: " + character.Sku);
            // Instantiate and setup character prefab
            SelectCharacterItem script = prefab.Clone<SelectCharacterItem>(content).Setup(character, story.GetItemPrice(character.Sku), (response)=>
            {
                // Only one item stays highlighted: the old one goes gray before the new one turns
                // white.
                if (selected != null) selected.characterBorder.color = Color.gray;
                selected = response;
                selected.characterBorder.color = Color.white;
                confirmButton.interactable = selected != null;
            });
            script.characterBorder.color = Color.gray;
            // Update position
            script.rectTransform.anchoredPosition = position;
            // Lays items out in two columns by flipping x each time. The row moves down 160 after
            // a negative-x item and 90 after a positive one, e.g. (-100,0) then (100,-160) then
            // (-100,-250). This changes the public position field, so it keeps moving on each
            // Setup.
            position = new Vector2(position.x * -1, position.x < 0 ? position.y - 160 : position.y - 90);
        }
        return this;
    }
    #region VIEW
    /// <summary>
    /// Update sprite and styles
    /// </summary>
    private void UpdateViewTheme()
    {
        confirmButton.GetComponent<Image>().sprite = story.theme.choiceButton;
        confirmButton.GetComponentInChildren<Text>().font = story.theme.font;
        confirmButton.GetComponentInChildren<Text>().fontSize = story.theme.choiceFontSize;
        confirmButton.GetComponentInChildren<Text>().color = story.theme.choiceFontColor;
    }
    #endregion
    /// <summary>
    /// Trigger confirm, check sku state if its in chapter list
    /// </summary>
    public void OnConfirm()
    {
        // The popup closes and the callback fires only once the SKU check succeeds.
        gameManager.VerifyChapterItemSku(story, selected.data.Sku, () =>
        {
            base.Back();
            // Returns selected character
            callbackFunc(selected.data);
        });
    }
    /// <summary>
    ///  This popup can't back
    /// </summary>
    public override void Back()
    {
    } 
}
