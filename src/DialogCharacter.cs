/*
 * Dialog with a speaker portrait: it extends the choice dialog with a name, a border and a
 * Character preview whose face follows each dialog's CharacterFace.
 */
using TelreTro;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Book;

public class DialogCharacter : DialogChoice
{
    public Image border;
    public Character preview;
    public Text characterName;

    private int currFace = -1;

    public override DialogChoice UpdateData(DialogData dlg, State_BookView ownerBookView)
    {
        base.UpdateData(dlg, ownerBookView);
        var character = owner.Data.GetCharacterData(dlg);
        characterName.SetTextAndWrap(character.name);

        // On the first dialog the preview is built with face 0, then face is set to the dialog's
        // value so the check below animates to it; for example, face 2 starts a ChangeFace from 0
        // to 2.
        if (currFace < 0)
        {
            character.face = currFace = 0;
            border.sprite = StoryModel.Theme.characterBorder[character.face];
            preview.Setup(character);
            character.face = dlg.CharacterFace;
        }

        if (currFace != character.face)
        {
            StartCoroutine(ChangeFace(character));
        }
        currFace = character.face;

        return this;
    }

    private IEnumerator ChangeFace(CharacterData characterData)
    {
        // After half a second the old border fades over about a second, while a clone placed
        // first, and so behind it, takes the new face's border.
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(RemoveImage(border));
        border = border.Clone<Image>();
        border.transform.SetAsFirstSibling();
        border.sprite = StoryModel.Theme.characterBorder[characterData.face];
        preview.Setup(characterData);
    }

    private IEnumerator RemoveImage(Image image)
    {
        var wait = new WaitForEndOfFrame();
        var color = image.color;
        while (color.a > 0)
        {
            yield return wait;
            color.a = Mathf.Clamp01(color.a - Time.deltaTime);
            image.color = color;
        }
        Destroy(image.gameObject);
    }
}
