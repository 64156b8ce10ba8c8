/*
 * Copies the shared theme's font and sprite settings onto one Text and one Image when the
 * component starts. Start runs ApplyFont and then ApplyImage. Each step works on its own, skips
 * its work when its target is unassigned, and picks theme values by the enum chosen in the
 * Inspector. The values are copied only at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeHandler : MonoBehaviour
{
    /// <summary>
    /// Picks which size and color pair ApplyFont copies from the theme; the theme font is applied
    /// whatever this value is.
    /// </summary>
    public FontType fontType;
    public Text targetText;

    public ImageType imageType;
    public Image targetImage;

    void Start()
    {
        ApplyFont();
        ApplyImage();
    }

    private void ApplyFont()
    {
        // Without a Text, font handling stops here, but Start still goes on to ApplyImage.
        if (targetText == null)
        {
            return;
        }

        // The font is set before the switch, so a FontType outside the four cases still gets the
        // theme font but keeps its own size and color.
        targetText.font = Book.StoryModel.Theme.font;
        switch (fontType)
        {
            case FontType.Dialog:
                targetText.fontSize = Book.StoryModel.Theme.dialogFontSize;
                targetText.color = Book.StoryModel.Theme.dialogFontColor;
                break;
            case FontType.Choice:
                targetText.fontSize = Book.StoryModel.Theme.choiceFontSize;
                targetText.color = Book.StoryModel.Theme.choiceFontColor;
                break;
            case FontType.Parameter:
                targetText.fontSize = Book.StoryModel.Theme.paramFontSize;
                targetText.color = Book.StoryModel.Theme.paramFontColor;
                break;
            case FontType.Name:
                targetText.fontSize = Book.StoryModel.Theme.nameFontSize;
                targetText.color = Book.StoryModel.Theme.nameFontColor;
                break;
            default:
                break;
        }
    }

    private void ApplyImage()
    {
        if (targetImage == null)
        {
            return;
        }

        // Each ImageType selects exactly one theme sprite; only the sprite changes, and the
        // Image's color and other settings stay as they were.
        switch (imageType)
        {
            case ImageType.CharacterBalloon:
                targetImage.sprite = Book.StoryModel.Theme.characterBalloon;
                break;
            case ImageType.NarratorBalloon:
                targetImage.sprite = Book.StoryModel.Theme.narratorBalloon;
                break;
            case ImageType.ChoiceButton:
                targetImage.sprite = Book.StoryModel.Theme.choiceButton;
                break;
            case ImageType.ChoiceButtonGold:
                targetImage.sprite = Book.StoryModel.Theme.choiceButtonGold;
                break;
            case ImageType.ChoiceButtonSilver:
                targetImage.sprite = Book.StoryModel.Theme.choiceButtonSilver;
                break;
            case ImageType.TimerBackground:
                targetImage.sprite = Book.StoryModel.Theme.timerBackground;
                break;
            case ImageType.TimerCounter:
                targetImage.sprite = Book.StoryModel.Theme.timerCounter;
                break;
            case ImageType.ParamBorder:
                targetImage.sprite = Book.StoryModel.Theme.paramBorder;
                break;
            case ImageType.Hand:
                targetImage.sprite = Book.StoryModel.Theme.hand;
                break;
            default:
                break;
        }
    }

    public enum FontType
    {
        Dialog,
        Choice,
        Parameter,
        Name
    }

    /// <summary>
    /// Unity stores enum fields by their integer value, so inserting or reordering members in
    /// either enum changes what existing components pick.
    /// </summary>
    public enum ImageType
    {
        CharacterBalloon,
        NarratorBalloon,
        ChoiceButton,
        ChoiceButtonGold,
        ChoiceButtonSilver,
        TimerBackground,
        TimerCounter,
        ParamBorder,
        Hand
    }
}
