/*
 * Drives tutorial steps through one Popup_Tutorial, choosing per step type what advancing or
 * choosing a button does, and can start a recommended book as a first story. Display closes the
 * popup on null, opens it if absent, sets the step's Text and passes Setup callbacks that call
 * Display with the next step, chaining the sequence.
 */
using UIEvents;
using UnityEngine;

using TelreTro;
using Book;

public class TutorialModel : Base
{
    /// <summary>
    /// Console test hook; indexes other than 0 to 2 do nothing.
    /// </summary>
    [ConsoleAttribute("Test", "Tutorial")]
	public static void TestIntro(int index)
	{
	    switch (index)
	    {
            case 0:
	            Display(gameManager.tutorials.intro);
	            break;
            case 1:
                Display(gameManager.tutorials.vitrinInfo);
	            break;
            case 2:
                Display(gameManager.tutorials.cancelStory);
	            break;
	    }
    }

	/// <summary>
	/// Returns false without marking the step seen when a tutorial popup is already open or the
	/// step was seen; otherwise marks it seen before showing it.
	/// </summary>
	public static bool DisplayOnce(TutorialConfig tutorial)
	{
        if (gameManager.CurrentPopup.As<Popup_Tutorial>() != null)
            return false;

		if(tutorial.Seen)
			return false;
			
		tutorial.Seen = true;
		Display(tutorial);

		return true;
	}

	private static TutorialConfig currentTutorial;

	public static void Display(TutorialConfig tutorial)
	{
        var popup = gameManager.CurrentPopup.As<Popup_Tutorial>();
		if(tutorial == null)
		{
            if (popup != null)
			{
                // Tutorial finish is sent only when the last step shown had "Intro_" in its asset
                // name.
                if (currentTutorial != null && currentTutorial.name.Contains("Intro_"))
                    AnalyticsManager.Send(AEvent.tutorial_finish);
                popup.Exit();
            }
            return;
        }

        currentTutorial = tutorial;

        if (popup == null)
		{
            popup = gameManager.OpenPopup<Popup_Tutorial>();

            // Start is sent only for the intro step, and only when showing it opened the popup.
            if (tutorial == gameManager.tutorials.intro)
            {
                AnalyticsManager.Send(AEvent.tutorial_start);
            }
        }

	    switch (tutorial.type)
	    {
            case TutorialConfig.Type.CloseAllPupups:
                tutorial.Text = tutorial.text;
                popup.Setup(tutorial, () =>
                {
                    gameManager.ClosePopup(true);
                    Display(tutorial.next);
                },
                    (button) =>
                    {
                        gameManager.ClosePopup(true);
                        Display(button.next);
                    });
                break;
            case TutorialConfig.Type.RecomendBooks:
                var shelfs = BookManager.GetBookShelfs();
                foreach (var shelf in shelfs)
                {
                    var book = BookManager.books.Find(x => x.id == shelf.recommendedBookId);
                    if (book == null || !BookUtility.CanBeDisplayed(book))
                        continue;

                    // Adds one button per shelf whose recommended book exists and can be
                    // displayed, inserted at the front so it comes before the authored buttons,
                    // each leading to this step's next.
                    tutorial.buttons.Insert(0, new TutorialConfig.ButtonData()
                    {
                        caption = shelf.title,
                        next = tutorial.next
                    });
                }

                tutorial.Text = tutorial.text;
                popup.Setup(tutorial, () => { }, (button) =>
                {
                    // Removes buttons whose next equals this step's next, which includes every
                    // inserted shelf button; the picked shelf is then found by matching its title
                    // to the caption.
                    tutorial.buttons.RemoveAll(x => x.next == tutorial.next);
                    SetRecomendedBook(shelfs.Find(x => x.title == button.caption));
                    Display(button.next);
                });
                break;
            case TutorialConfig.Type.RecomendBookResponse:
                // text is a format string whose {0} receives the selected shelf's intro name, so
                // SetRecomendedBook must run in an earlier step.
                tutorial.Text = string.Format(tutorial.text, selectedShelf.data.introName);
                popup.Setup(tutorial, () => { Display(tutorial.next); }, null);
                break;
            case TutorialConfig.Type.StartSelectedStory:
                tutorial.Text = tutorial.text;
                popup.Setup(tutorial, () => { }, (button) =>
                {
                    popup.Back();
                    StartRecomendedBook();
                });
                break;
            case TutorialConfig.Type.Normal:
                tutorial.Text = tutorial.text;
                popup.Setup(tutorial, () => { Display(tutorial.next); }, (button) => { Display(button.next); });
                break;
        }
    }

    static BookShelf selectedShelf = null;
    public static void SetRecomendedBook(BookShelf item)
    {
        // Each recommendation pick also increments the stored login count.
        LocalSettings.Logins++;

        selectedShelf = item;
    }

    public static void StartRecomendedBook()
    {
        if (selectedShelf == null) return;

        // value_ftue is set to 1 up front and reset to 0 if buying the chapter fails or the
        // chapter data comes back empty.
        AnalyticsManager.Set(AParam.value_ftue, 1);

        var book = BookManager.books.Find(x => x.id == selectedShelf.recommendedBookId);
        AnalyticsManager.Set(AParam.value_story_name, book.name);
        AnalyticsManager.Set(AParam.value_genre, BookUtility.GetGenreStringName(book.genres[0]));
        var chapterInfo = BookUtility.LatestChanpterInfo(book);
        AnalyticsManager.Set(AParam.value_chapter_number, chapterInfo.id);

        AnalyticsManager.Send(AEvent.story_load);
        gameManager.network.BuyChapter(chapterInfo.id, (success, msg) =>
        {
            if (!success)
            {
                AnalyticsManager.Set(AParam.value_ftue, 0);
                return;
            }

            gameManager.network.GetChapterData(book.ImageLoadingUri, book.imageVersion, book.theme, chapterInfo.id, (response) =>
            {
                // The book view opens only when the response has at least one dialog and one
                // player; the chapter's progress is recorded first.
                if (response != null && response.dialogs.Count > 0 && response.players.Count > 0)
                {
                    BookManager.profile.AddChapterProgress(chapterInfo.id);

                    var storyModel = new StoryModel(BookManager.profile, book, chapterInfo, response, book.theme);
                    gameManager.OpenState<State_BookView>().Setup(storyModel);
                }
                else
                {
                    AnalyticsManager.Set(AParam.value_ftue, 0);
                }
            });
        });
    }

}
