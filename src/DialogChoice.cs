/*
 * Dialog that shows its text, then adds its choices one by one after typing ends, and can run a
 * timer that moves on by itself. An optional UIMover shifts the dialog up as choices appear and
 * back down when they are cleared for the next dialog.
 */
using UnityEngine;
using System.Collections;
using Book;
using UnityEngine.UI;

public class DialogChoice : DialogText
{
    private const float movePerChoice = 20;

    public ChoiceItem choicePrefab;
    public RectTransform content;
    public GameObject timer;
    public Image timerCounter;

    public UIMover mover;

    protected DialogData data;
    protected State_BookView owner;
    private float timeCounter = -1;
    private WaitForSeconds waitForChoices = new WaitForSeconds(0.1f);
    private Coroutine displayChoices;

    public virtual DialogChoice UpdateData(DialogData dlg, State_BookView ownerBookView)
    {
        data = dlg;
        owner = ownerBookView;

        SetText(BookUtility.PrepareDialogText(owner.Data.chapter, owner.Data.chapterProgress, dlg.Text));

        if (mover != null && content.childCount > 0)
        {
            // Undoes the lift from the last dialog's choices: each choice moved it up 20, so 3 old
            // choices move the destination down 60.
            mover.Destination += Vector3.down * movePerChoice * content.childCount;
        }

        // The last dialog's choices stop coming before they are removed.
        if (displayChoices != null) StopCoroutine(displayChoices);
        content.RemoveChildren();
        if (dlg.HasChoices)
        {
            displayChoices = StartCoroutine(DisplayChoices(dlg, ownerBookView));
        }

        timeCounter = data.Time;
        timer.SetActive(data.Time > 0);
        timerCounter.fillAmount = 1;

        return this;
    }

    private IEnumerator DisplayChoices(DialogData dlg, State_BookView ownerBookView)
    {
        // Choices wait until the text is fully typed, checking every 0.1 seconds, then arrive one
        // per 0.1 seconds.
        while (IsTyping)
            yield return waitForChoices;

        if (mover != null)
            mover.Setup(rectTransform.anchoredPosition);

        foreach (var choice in dlg.Choices)
        {
            // item skus
            choice.Sku = owner.Data.GetItemSku(AssetTypes.Choice, 0, dlg.id, choice.id);
            Debug.Log("SKU: " + choice.Sku);
            
            choicePrefab.Clone<ChoiceItem>(content).Setup(owner.Data, choice, response =>
            {
                owner.OnSelectChoice(response);
            });
            if (mover != null) mover.Destination += Vector3.up * movePerChoice;
            yield return waitForChoices;
        }
    }

    protected virtual void Update()
    {
        // A Time of 0 or less leaves the counter off. Otherwise the fill shows the share of time
        // left, so 2 of 5 seconds gives 0.4, and at zero the owner goes to data.Next.
        if (timeCounter > 0)
        {
            timeCounter -= Time.deltaTime;
            if (timeCounter <= 0)
                owner.GoToNextDialog(data.Next);
            else
                timerCounter.fillAmount = timeCounter / data.Time;
        }
    }

}
