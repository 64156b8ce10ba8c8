/*
 * Lets the player give a chapter a star rating and an optional comment, then sends both to the
 * server. Setup stores the story model and callback, asks the server for the player's own comment
 * to prefill the input, and shows the rating saved in the chapter's progress. OnSend sends the
 * rating first and only after that call answers adds or updates the comment. OnConfirmed then
 * closes the popup and hands the rating, and whether text was sent, to the callback, sometimes
 * after the store rating prompt.
 */
using System;
using Book;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;
using TelreTro.Console;

public class Popup_RateChapter : GameState
{
    public Color enabledStar = Color.yellow;
    public Color disabledStar = Color.black;
    public Image[] stars;
    public InputField playerComment;

    StoryModel data;
    Action<int, bool> callbackFun;

    /// <summary>
    /// Set once the server holds this player's comment, so OnSend updates it instead of adding a
    /// second one.
    /// </summary>
    bool commentExist = false;
    /// <summary>
    /// Setup overwrites this default through SetRate.
    /// </summary>
    int rateValue = 5;

    public Popup_RateChapter Setup(StoryModel storyData, Action<int, bool> callback)
    {
        data = storyData; callbackFun = callback;
        // The reply comes later; until it arrives commentExist stays false, so a send before then
        // adds a new comment.
        Base.gameManager.network.GetComments(data.chapterInfo.id, 0, 1, (userComment, otherComments) =>
        {
            if (userComment != null && userComment.playerId == BookManager.profile.id)
            {
                commentExist = true;
                playerComment.text = userComment.comment;
            }
        });
        var progress = BookManager.profile.GetChapterProgress(data.chapterInfo.id);
        // With no stored progress zero stars are shown, which OnSend refuses until the player
        // picks a star.
        SetRate(progress != null ? progress.rate : 0);
        return this;
    }

    public void SetRate(int index)
    {
        rateValue = index;
        // Star i lights when i < index; for example, index 3 lights stars 0, 1 and 2, and index 0
        // clears them all.
        for (int i = 0; i < stars.Length; i++)
            stars[i].color = (i < index ? enabledStar : disabledStar);
    }

    public void OnSend()
    {
        // Zero stars shows a message and sends nothing.
        if (rateValue < 1)
            Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111058,false, (isOk) => { });
        else
            Base.gameManager.network.RateChapter(data.chapterInfo.id, rateValue, ()=>
            {
                var comment = playerComment.text.Trim().CleanFromCode();
                // Text of two characters or fewer is never sent; the popup closes right after the
                // rating.
                if (comment.Length > 2)
                {
                    if (commentExist)
                        Base.gameManager.network.UpdateComment(data.chapterInfo.id, comment, (res) =>
                        {
                            Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111054, false, (onYes) => OnConfirmed());
                        });
                    else
                        Base.gameManager.network.AddComment(data.chapterInfo.id, comment, (res) =>
                        {
                            // Later sends from this same popup update this comment instead of
                            // adding one.
                            commentExist = true;
                            Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111054, false, (onYes) => OnConfirmed());
                        });
                }
                else
                    OnConfirmed();
            });
    }

    void OnConfirmed()
    {
        Back();

        // True when OnSend sent the text, that is, when it is longer than two characters.
        var isNewComment = playerComment.text.Trim().CleanFromCode().Length > 2;
        // if user is happy about your game, forward him to store to rate it
        if (rateValue > 4 && isNewComment)
        {
            // Only a five-star rating with sent text goes through the store prompt; the callback
            // runs after it whatever the answer.
            Base.gameManager.CheckAndRateUs((yes) =>
            {
                callbackFun(rateValue, isNewComment);
            });
        }
        else
        {
            callbackFun(rateValue, isNewComment);
        }
    }

    // ------------------------- Testing -------------------------

    [Console("Test", "RateChapter", "")]
    public static void TestRateChapter()
    {
        // Works only while the chapter info popup is on top, since the model is built from its
        // book and chapter.
        var instance = Base.gameManager.CurrentPopup.As<Popup_VitrineInfo>();
        if (instance == null)
        {
            UnityEngine.Debug.Log("Please select a book and try again!");
            return;
        }
        var model = new StoryModel(BookManager.profile, instance.Book, instance.Info, null, 0);
        Base.gameManager.OpenPopup<Popup_RateChapter>().Setup(model, (res, filled) => { });
    }
}
