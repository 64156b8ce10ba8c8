/*
 * Shows one chapter of a book: title, rating, summary, author, release date, play statistics and a
 * start or price button picked from the chapter's progress status. Setup fills every field and is
 * called again on the same popup to step to the previous or next chapter and to redraw after a
 * progress reset. OnStartStory opens a purchased chapter at once or buys it first, sending
 * shortages to the low-currency popup, and StartStory then loads the chapter data and opens the
 * book view. The Book, Info and Progress properties let other code, such as the rate-chapter test
 * command, read the chapter shown.
 */
using Book;
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup_VitrineInfo : GameState
{
    public LocalText title;
    public Image image;
    public VitrinInfoPriceButton priceButton;
    public LocalText chapterLabel;
    public LocalText desc;
    public LocalText autherLabel;
    public LocalText releaseText;
    public Button prevButton;
    public Button nextButton;
    public LocalText playReport;
    public LocalText parameterReport;
    public Button resetButton;
    public UiLoaderProgress loader;
    public LocalText rateCount;
    public LocalText rateValue;
    public Image rateBar;

    /// <summary>
    /// Set by Setup and read by every handler below; progress stays null for a chapter never
    /// played.
    /// </summary>
    BookData book;
    ChapterInfo info;
    ChapterProgress progress;

    public BookData Book { get { return book; } }
    public ChapterInfo Info { get { return info; } }
    public ChapterProgress Progress { get { return progress; } }

    public Popup_VitrineInfo Setup(BookData bookData, ChapterInfo chInfo)
    {
        // Reads genres[0], so a book with no genres throws here before any field is filled.
        AnalyticsManager.Set(AParam.value_story_name, bookData.name);
        AnalyticsManager.Set(AParam.value_chapter_number, chInfo.number);
        AnalyticsManager.Set(AParam.value_genre, bookData.genres[0].GetGenreStringName());
        AnalyticsManager.Send(AEvent.vitrin_story);

        book = bookData; info = chInfo;
        BookManager.SetBookAsSeen(book.id);
        // Marks the book and chapter as seen, which clears their new badges on the shelves.
        BookManager.SetChapterUnseen(info.id, false);
        title.SetText(book.name);

        rateCount.SetFormatedText(chInfo.rateCount);
        rateValue.SetText(chInfo.rate.ToString("0.0"));
        // The bar fills by rate out of five; a rate of 3.5 fills 0.7 of it.
        rateBar.fillAmount = chInfo.rate / 5f;
        
        desc.SetText(chInfo.summary);
        chapterLabel.SetFormatedText(chInfo.number.GetChapterNumberStringName(), chInfo.name);
        autherLabel.SetFormatedText(info.author.name);
        releaseText.SetText(info.releaseDate.UnixTimeToLocalTime().GetPersianDateTime());
        var status = BookManager.ProgressStatus(info);
        switch (status)
        {
            // An unreleased chapter cannot start or reset, and its release date is replaced by the
            // status label.
            case BookManager.ChapterStatus.CoomingSoon:
                resetButton.SetInteractable(false);
                priceButton.Setup(0, 0, status.GetChapterStartButtonLabel(), false);
                releaseText.SetText(status.GetChapterStartButtonLabel());
                break;
            case BookManager.ChapterStatus.NotPurchased:
                resetButton.SetInteractable(false);
                // Subscribers see the unpurchased chapter at zero price.
                if (Base.gameManager.profile.subscription)
                    priceButton.Setup(0, 0, status.GetChapterStartButtonLabel(), true);
                else
                    priceButton.Setup(info.KeyPrice, info.GemPrice, status.GetChapterStartButtonLabel(), true);
                break;
            // The reset button's state is not touched here, so it keeps what an earlier Setup call
            // or the prefab left.
            case BookManager.ChapterStatus.Start:
                priceButton.Setup(0, 0, status.GetChapterStartButtonLabel(), true);
                break;
            case BookManager.ChapterStatus.Continue:
                resetButton.SetInteractable(true);
                priceButton.Setup(0, 0, status.GetChapterStartButtonLabel(), true);
                break;
            case BookManager.ChapterStatus.Completed:
                resetButton.SetInteractable(true);
                priceButton.Setup(0, 0, status.GetChapterStartButtonLabel(), false);
                break;
            default:
                break;
        }

        var next = book.NextChapterInfo(info.id);
        // Next opens only after this chapter is completed, while previous opens whenever one
        // exists.
        bool nextActive = (next != null && status == BookManager.ChapterStatus.Completed);
        nextButton.interactable = nextActive;
        prevButton.interactable = (book.PreviousChapterInfo(info.id) != null);

        // Read before UpdateStatistic, which relies on it.
        progress = BookManager.profile.GetChapterProgress(info.id);
        UpdateStatistic();

        if (book.ImagePreviewUri.HasContent(5))
        {
            Base.gameManager.network.GetBookImage(book.ImagePreviewUri, book.imageVersion, (response) =>
            {
                // The popup may be destroyed before the download ends, so the loader is checked
                // here and before each progress update.
                if (!loader) return;
                image.sprite = response;
                loader.gameObject.SetActive(false);
            }, (progressValue) =>
            {
                if (loader)
                    loader.Progress = progressValue;
            });
        }
        // The tutorial waits until the player has progress in more than one chapter.
        if (Base.gameManager.profile.chapterProgress.Count > 1)
            TutorialModel.DisplayOnce(Base.gameManager.tutorials.vitrinInfo);
        return this;
    }

    /// <summary>
    /// Hides both reports first, so a chapter with no progress or under one second of play shows
    /// neither. For example, a play time of 3725 seconds prints as 01:02:05.
    /// </summary>
    private void UpdateStatistic()
    {
        playReport.gameObject.SetActive(false);
        parameterReport.gameObject.SetActive(false);
        if (progress == null || progress.playTime < 1) return;

        playReport.gameObject.SetActive(true);
        var playTime = TimeSpan.FromSeconds(progress.playTime);
        playReport.SetFormatedText(playTime.ToString(), progress.characterName);

        // The parameter report appears only when the book defines parameters.
        if (book.parameters.Count > 0)
        {
            parameterReport.gameObject.SetActive(true);
            parameterReport.SetText(BookUtility.GetCurrentChapterParameterReport(book, progress));
        }
    }

    public void OnStartStory()
    {
        // In viewer mode or for a purchased chapter the popup closes and the chapter loads without
        // buying.
        if (BookManager.isViewer || BookManager.profile.IsChapterPurchased(info.id))
        {
            Back();
            StartStory();
        }
        else
        {
            int deltaKeys, deltaGems;
            // CanBePurchased reports the key and gem shortfalls through its out values, which the
            // low-currency popup gets on both failure paths.
            if (info.CanBePurchased(out deltaKeys, out deltaGems))
            {
                Base.gameManager.network.BuyChapter(info.id,(success,msg)=>
                {
                    if(success)
                    {
                        Back();
                        StartStory();        
                    }
                    else
                    {
                        // Only this exact server message opens the low-currency popup; any other
                        // message is shown as it is.
                        if (msg == "insufficient_resources_exception")
                        {
                            Base.gameManager.OpenPopup<Popup_LowCurrency>().Setup(new StoryModel(BookManager.profile, book, info, null, book.theme), deltaKeys, deltaGems, VideoAdModel.AdReason.OpenChapter, (res) => { });
                        }
                        else
                        {
                            Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(msg, false, (isok) => { });
                        }
                    }
                });
            }
            else
            { Base.gameManager.OpenPopup<Popup_LowCurrency>().Setup(new StoryModel(BookManager.profile, book, info, null, book.theme), deltaKeys, deltaGems, VideoAdModel.AdReason.OpenChapter, (res) => { }); }
        }
    }

    void StartStory()
    {
        // Only a reply with at least one dialog and one player records progress and opens the book
        // view; anything else calls Back.
        Base.gameManager.network.GetChapterData(book.ImageLoadingUri, book.imageVersion, book.theme, info.id, (response) =>
        {
            if (response != null && response.dialogs.Count > 0 && response.players.Count > 0)
            {
                BookManager.profile.AddChapterProgress(info.id);
                var model = new StoryModel(BookManager.profile, book, info, response, book.theme);
                Base.gameManager.OpenState<State_BookView>().Setup(model);
            }
            else
                Back();
        });
    }

    /// <summary>
    /// Reuses Setup, which again sends the analytics event and marks the chapter seen.
    /// </summary>
    public void OnPreviousDialog()
    {
        var prev = book.PreviousChapterInfo(info.id);
        if (prev != null)
            Setup(book, prev);
    }

    public void OnNextDialog()
    {
        var next = book.NextChapterInfo(info.id);
        if (next != null)
            Setup(book, next);
    }

    public void OnResetProgress()
    {
        // Without progress there is nothing to reset, so no confirmation is shown.
        if (progress == null) return;
        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111045.Localized(), true, (isOk) =>
        {
            if (isOk)
            {
                Base.gameManager.network.ResetChapterProgress(info.id, (success, msg) =>
                {
                    if(success)
                    {
                        // Local progress is cleared only after the server agrees, then Setup
                        // redraws the buttons and statistics.
                        BookManager.profile.ResetProgress(info.id);
                        Setup(book, info);
                    }
                    else
                        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(msg, false, (isok) => { });
                });
            }
        });
    }

    public void OnReportAbuse()
    {
        Base.gameManager.OpenPopup<Popup_AbuseReport>().Setup(info.id);
    }

    public void OnComments()
    {
        // Hides both the current state and this popup while comments show; the close callback
        // shows them again.
        Base.gameManager.CurrentState.gameObject.SetActive(false);
        gameObject.SetActive(false);
        Base.gameManager.OpenPopup<Popup_ChapterComments>().Setup(book, info,()=>
        {
            Base.gameManager.CurrentState.gameObject.SetActive(true);
            gameObject.SetActive(true);
        });
    }
}
