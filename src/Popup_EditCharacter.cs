/*
 * Lets the player pick a body or hair variant for their story character. Setup copies the current
 * look from chapter progress into a CharacterData and counts the available variants of the chosen
 * kind. OnChange steps an index through them, and UpdatePreview redraws and prices each choice.
 * Confirming passes the choice's SKU through the game's gem check and returns the character to the
 * callback only when that succeeds. Cancelling, or Back, returns null.
 */
using UnityEngine;
using UnityEngine.UI;
using TelreTro;
using Book;

public class Popup_EditCharacter : GameState
{
	public enum EditType { Body, Hair }

	public Character preview;
	public RectTransform content;
	public Button confirmButton;
	public RectTransform leftRightButtons;
	public LocalText priceLabel;
	public LocalText playerGemsLabel;

	StoryModel story;
	CharacterData current;
	EditType editType;
	int dialogId;
	int index;
	int number;
	System.Action<CharacterData> callbackFunc;

	public Popup_EditCharacter Setup(StoryModel storyModel, int dialogId, int characterId, AssetData source, EditType type, System.Action<CharacterData> callback)
	{
		this.story = storyModel;
		this.dialogId = dialogId;
		this.callbackFunc = callback;
		this.editType = type;

		playerGemsLabel.SetText(Base.gameManager.profile.Gems.ToString());

		var player = story.chapter.players.Find(x => x.id == story.chapterProgress.characterId);
		current = new CharacterData(player.id, player.assetId, story.chapterProgress.characterName, story.chapterProgress.characterBody, 0, story.chapterProgress.characterHair, CharacterData.Side.Left, player.mtrl);

		switch (editType)
		{
			case EditType.Body:
				index = story.chapterProgress.characterBody;
				number = source.prefabs.FindAll(x => x.type == AssetTypes.Body).Count;
				break;
			case EditType.Hair:
				index = story.chapterProgress.characterHair;
				number = source.prefabs.FindAll(x => x.type == AssetTypes.Hair).Count;
				// Hair mode raises the arrow buttons 300 units above their current anchored y.
				leftRightButtons.SetAnchordPositionY(leftRightButtons.anchoredPosition.y + 300);
				break;
		}

		UpdatePreview();
		UpdateViewTheme();
		return this;
	}

	public void UpdatePreview()
	{
		switch (editType)
		{
			case EditType.Body:
				current.Sku = story.GetItemSku(AssetTypes.Body, current.assetId, dialogId, current.body);
				break;
			case EditType.Hair:
				current.Sku = story.GetItemSku(AssetTypes.Hair, current.assetId, dialogId, current.hair);
				break;
		}

		Debug.Log("SKU: " + current.Sku);
		int price = story.GetItemPrice(current.Sku);

		if (price > 0)
		{
			priceLabel.SetText(price.ToString());
		}

		// Price and gem labels show only for paid variants; a free variant hides both.
		priceLabel.parentRectTransform.gameObject.SetActive(price > 0);
		playerGemsLabel.parentRectTransform.gameObject.SetActive(price > 0);
		preview.Setup(current, true);
		preview.body.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
	}

	public void UpdateViewTheme()
	{
		confirmButton.GetComponent<Image>().sprite = StoryModel.Theme.choiceButton;
		confirmButton.GetComponentInChildren<Text>().font = StoryModel.Theme.font;
		confirmButton.GetComponentInChildren<Text>().fontSize = StoryModel.Theme.choiceFontSize;
		confirmButton.GetComponentInChildren<Text>().color = StoryModel.Theme.choiceFontColor;
	}

	public void OnChange(int dir)
	{
		index += dir;

		// Wraps for single steps: with 4 variants, -1 becomes 3 and 4 becomes 0.
		if (index < 0) index = number - 1;
		if (index == number) index = 0;

		switch (editType)
		{
			case EditType.Body:current.body = index;break;
			case EditType.Hair:current.hair = index;break;
		}

		UpdatePreview();
	}

	public void OnConfirmed(bool isOk)
	{
		if (isOk == false)
		{
			callbackFunc(null);
			base.Back();
			return;
		}

		// The popup closes before the callback gets the character. If the purchase fails or gems
		// are short, neither runs and the popup stays open.
		Base.gameManager.VerifyChapterItemSku(story, current.Sku, () =>
		{
			base.Back();
			callbackFunc(current);
		});
	}

	public override void Back()
	{
		OnConfirmed(false);
	}
}
