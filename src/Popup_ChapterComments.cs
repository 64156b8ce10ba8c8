/*
 * Popup for a chapter's comments and rating. Setup loads the first ten comments from start 0, sets
 * the title, and reads the player's progress to set the stars and show or hide the comment input.
 * OnSend posts the comment first and, from its callback, sends the rating if there is one, then
 * shows a confirm box.
 */
using TelreTro;
using Book;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ChapterComments : GameState
{
    public LocalText title;
    public GameObject userCommentHider;

    public CommentList commentList;
    public Image[] stars;

    public Color enabledStar = Color.yellow;
    public Color disabledStar = Color.black;

    private BookData book;
    private ChapterInfo info;
    private System.Action onCloseFunc;
    private ChapterProgress chapterProgress;
    private int rateValue = 5;

    public Popup_ChapterComments Setup(BookData bookData, ChapterInfo chinfo, Action onClose)
    {
        this.info = chinfo;
        this.book = bookData;
        onCloseFunc = onClose;

        commentList.Setup(info.id, 0, 10).DownloadMoreComments();

        title.SetFormatedText(book.name, info.number.GetChapterNumberStringName());
        chapterProgress = BookManager.profile.chapterProgress.Find(x => x.chapterId == info.id);
        // Without progress on this chapter the hider covers the player's comment area, and the
        // rating starts at 0.
        userCommentHider.SetActive(chapterProgress == null);

        SetRate(chapterProgress != null ? chapterProgress.rate : 0);
        return this;
    }

    public void SetRate(int index)
    {
        rateValue = index;
        for (int i = 0; i < stars.Length; i++)
        {
            // Stars below the index are lit: SetRate(3) lights stars 0 to 2 and dims the rest.
            stars[i].color = (i < index) ? enabledStar : disabledStar;
        }
    }

    public void OnSend()
    {
        commentList.SendComment(res =>
        {
            if (rateValue > 0)
            {
                gameManager.network.RateChapter(info.id, rateValue, () =>
                {
                    chapterProgress.rate = rateValue;
                    Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111054, false, onYes =>
                    {
                    });
                });
            }
            else
            {
                Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111054, false, onYes =>
                {
                });
            }
        });
    }

    public override void Back()
    {
        base.Back();
        // onCloseFunc runs after the base Back on every close.
        onCloseFunc();
    }
}
