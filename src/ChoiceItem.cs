/*
 * One choice button: Setup stores the story, choice and callback and decides whether to show a
 * requirement badge, and OnSelect hands the choice back only through the SKU check in gameManager.
 */
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;

using Book;

public class ChoiceItem : Base
{
    public LocalText choiceText;
    public RectTransform choiceRequirement;
    public Text choiceRequirementValue;
    public Image choiceRequirementIcon;

    private StoryModel story;
    private ChoicesData data;
    private Action<ChoicesData> callbackFunc;

    public ChoiceItem Setup(StoryModel storyModel, ChoicesData choice, Action<ChoicesData> callback)
    {
        data = choice;
        story = storyModel;
        callbackFunc = callback;

        // A positive SKU price wins over any existing requirement: it becomes the required gem
        // count before SetRequirement draws the badge, and NeedRequirement is then cleared.
        var sku_price = story.GetItemPrice(data.Sku);
        if (sku_price > 0)
        {
            data.RequiredGem = sku_price;
            SetRequirement();
            data.NeedRequirement = false;
        }
        else if (data.NeedRequirement)
        {
            // Setup Requirement
            SetRequirement();
        }
        else
        {
            choiceRequirement.gameObject.SetActive(false);
        }

        choiceText.SetText(choice.Text);
        return this;
    }

    public void SetRequirement()
    {
        choiceRequirementIcon.sprite = BookUtility.GetChoiceRequirementIcon(story.book, data);
        choiceRequirementValue.SetText(BookUtility.GetChoiceRequirementValue(data).ToString(), false, true);
        choiceRequirement.gameObject.SetActive(true);
        // Insets the text 15 on the left and 80 on the right to leave room for the badge, and
        // tints the button green.
        choiceText.rectTransform.offsetMin = new Vector2(15, choiceText.rectTransform.offsetMin.y);
        choiceText.rectTransform.offsetMax = new Vector2(-80, choiceText.rectTransform.offsetMax.y);
        GetComponent<Image>().color = new Color32(167, 255, 0, 255);
    }

    public void OnSelect()
    {
        // The stored callback runs inside the verify callback, so the choice is reported only if
        // VerifyChapterItemSku invokes it.
        gameManager.VerifyChapterItemSku(story, data.Sku, () =>
        {
            callbackFunc(data);
        });
    }
}
