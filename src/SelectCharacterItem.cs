/*
 * Selectable character card: Setup builds the preview, scales the body and the card, and uses the
 * theme's first border. It shows a price only when it is positive, and OnSelect passes the card
 * itself to the callback.
 */
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;
using Book;

public class SelectCharacterItem : GameState
{
    public Character preview;
    public CharacterData data;
    public Image characterBorder;

    public LocalText priceLabel;

    private Action<SelectCharacterItem> callbackFunc;
    public float characterScale = 0.9f;
    public float selectItemScale = 0.7f;

    public SelectCharacterItem Setup(CharacterData character, int price, Action<SelectCharacterItem> callback)
    {
        this.data = character;
        this.callbackFunc = callback;
        this.preview.Setup(data);
        this.preview.body.rectTransform.localScale = new Vector3(characterScale, characterScale, characterScale);
        this.rectTransform.localScale = new Vector3(selectItemScale, selectItemScale, selectItemScale);
        characterBorder.sprite = StoryModel.Theme.characterBorder.Count > 0 ? StoryModel.Theme.characterBorder[0] : null;
        if (price > 0)
        {
            priceLabel.SetText(price.ToString());
        }
        else
        {
            // A price of 0 or less hides the label's parent, not just the label.
            priceLabel.parentRectTransform.gameObject.SetActive(false);
        }
        return this;
    }

    public void OnSelect()
    {
        callbackFunc(this);
    }
}
