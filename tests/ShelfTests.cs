/*
 * Exercises the shelf state and the chapter details popup through the harness. It checks shelf
 * layout, badges, balances and dragging; the shop, profile and settings buttons; the quit prompt;
 * and buying, leaving, finishing and resetting a chapter. Results are compared in both the local
 * BookManager.profile and the harness's server profile. The helpers build on one another: Item
 * finds a book on a shelf, Details taps it and steps to a chapter, and Read opens that chapter.
 * ShelfRuleTests checks chapter status, purchase shortfalls and chapter navigation against a
 * hand-made BookManager.profile, and the state and popup stack with small GameState subclasses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Book;
using TelreTro;
using UnityEngine;
using Xunit;

public class ShelfTests
{
	static VitrineItem Item(Harness h, int shelf, int bookId)
	{
		// Shelf index 0 is the first VitrineShelf, the one whose genre label the tests skip. Books
		// on it are in id order 2, 1.
		return h.Find<State_Vitrine>().content.GetComponentsInChildren<VitrineShelf>()[shelf].content.GetComponentsInChildren<VitrineItem>().First(x => x.data.id == bookId);
	}

	/// <summary>Taps the book on the first shelf and steps to the chapter in its details.</summary>
	static Popup_VitrineInfo Details(Harness h, int bookId, int chapterId)
	{
		// This uses the VitrineShelf at index 1, the second one, which holds books 1, 2 and 3.
		Item(h, 1, bookId).OnClick();
		var info = (Popup_VitrineInfo)h.game.CurrentPopup;
		while (info.Info.id < chapterId) h.Do("tap Popup_VitrineInfo.OnNextDialog");
		return info;
	}

	/// <summary>Opens a chapter from its details; a reader who stopped at dialogId resumes there.</summary>
	static State_BookView Read(Harness h, int bookId, int chapterId, int dialogId = 0)
	{
		Details(h, bookId, chapterId);
		h.Do("tap Popup_VitrineInfo.OnStartStory");
		h.Run(() => h.game.CurrentState is State_BookView);
		var view = (State_BookView)h.game.CurrentState;
		// dialogId is overwritten once the view exists, so callers can start mid-chapter, for
		// example at 14 for the last choice. The wait then ends only when no popup is open and the
		// play-time label has text.
		view.Data.chapterProgress.dialogId = dialogId;
		h.Run(() => h.game.CurrentPopup == null && view.playTimeText.target.text.Length > 0);
		return view;
	}

	static string Text(LocalText label)
	{
		return label.target.text;
	}

	[Fact]
	public void ShelfShowsBannerShelvesBadgesBalancesDragsButtonsAndAsksBeforeQuitting()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var vitrine = h.Find<State_Vitrine>();
			var shelves = vitrine.content.GetComponentsInChildren<VitrineShelf>();
			// Every shelf after the first shows a genre label; the first of these is the localized
			// text 111000.
			Assert.Equal(new[] { 111000.Localized(), "عاشقانه", "معمایی" }, shelves.Skip(1).Select(x => Text(x.genreLabel)));
			Assert.Equal(new[] { "2 1", "1 2 3", "1 3", "2 3" }, shelves.Select(x => string.Join(" ", x.content.GetComponentsInChildren<VitrineItem>().Select(i => i.data.id))));
			// Book 2 carries the premium badge and book 3 the lock; book 1 carries neither badge
			// nor notification.
			Assert.True(Item(h, 1, 2).premiumImage.activeSelf && !Item(h, 1, 1).premiumImage.activeSelf);
			Assert.True(Item(h, 1, 3).lockImage.activeSelf && !Item(h, 1, 2).lockImage.activeSelf);
			Assert.False(Item(h, 1, 1).notif.activeSelf);
			Assert.Equal("20 3", Text(vitrine.playerGems) + " " + Text(vitrine.playerKeys));
			Assert.Matches(@"^\d+:\d\d:\d\d$", Text(vitrine.specialOffer.GetComponent<VitrinSpecialOffer>().timerLabel));
			// Changing the profile's gems is picked up by the gem label within 1.1 s, without any
			// tap.
			BookManager.profile.Gems = 7;
			h.Wait(1.1f);
			Assert.Equal("7", Text(vitrine.playerGems));

			var shelf = shelves[1];
			// The shelf content is made wider than its view (1000 vs 400) and the vitrine content
			// taller than its view (2000 vs 1500), so both can scroll.
			shelf.content.sizeDelta = new Vector2(1000, 300);
			shelf.rectTransform.sizeDelta = new Vector2(400, 300);
			vitrine.content.sizeDelta = new Vector2(1080, 2000);
			vitrine.rectTransform.sizeDelta = new Vector2(1080, 1500);
			// The first drag is mostly sideways and the next two vertical. After 2 s the shelf and
			// the vitrine settle at the asserted positions, each within 1 unit.
			h.Do("drag VitrineItem#4 30 5");
			h.Do("drag VitrineItem#4 0 -40");
			h.Do("drag VitrineItem#4 0 10");
			h.Wait(2);
			Assert.Equal(330, shelf.content.anchoredPosition.x, 1);
			Assert.Equal(210, vitrine.content.anchoredPosition.y, 1);
			shelves[0].rectTransform.sizeDelta = new Vector2(1080, 480);
			// Once the first shelf is resized, its content moves by itself until its x passes
			// 1075.
			h.Run(() => shelves[0].content.anchoredPosition.x > 1075);

			// Tapping the locked book 3 opens a tutorial instead of the details.
			Item(h, 1, 3).OnClick();
			Assert.IsType<Popup_Tutorial>(h.game.CurrentPopup);
			h.Do("tap Popup_Tutorial.Exit");
			Item(h, 0, 2).OnClick();
			Assert.Equal(201, ((Popup_VitrineInfo)h.game.CurrentPopup).Info.id);
			h.game.ClosePopup(true);
			h.Do("tap State_Vitrine.OnKeyLabelClick");
			// The key label opens the shop on tab 1 and the gem label on tab 0.
			Assert.True(h.game.CurrentPopup is Popup_Shop && Popup_Shop.startTabIndex == 1);
			h.game.ClosePopup(true);
			h.Do("tap State_Vitrine.OnGemLabelClick");
			Assert.True(h.game.CurrentPopup is Popup_Shop && Popup_Shop.startTabIndex == 0);
			h.game.ClosePopup(true);
			h.Do("tap State_Vitrine.OnLogoClick");
			Assert.IsType<Popup_Profile>(h.game.CurrentPopup);
			h.game.ClosePopup(true);
			h.Do("tap State_Vitrine.OnVitrineSettings");
			Assert.IsType<Popup_VitrineSettings>(h.game.CurrentPopup);
			h.game.ClosePopup(true);

			h.Do("back");
			// Back on the shelf asks with a confirm box holding text 111047. Answering false keeps
			// the game running, and answering true sets Engine.QuitRequested.
			Assert.Contains(111047.Localized(), Commands.Show());
			h.Do("tap Popup_ConfirmBox.OnConfirm false");
			Assert.False(Engine.QuitRequested);
			h.Do("back");
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void BookDetailsShowTheChapterRatingStatsCoverAndStepBetweenChapters()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var info = Details(h, 1, 101);
			Assert.Equal("باغ انار", Text(info.title));
			Assert.Contains("دیدار", Text(info.chapterLabel));
			Assert.Contains("مریم راوی", Text(info.autherLabel));
			Assert.Equal("سارا به باغ قدیمی پدربزرگ می‌رسد.", Text(info.desc));
			Assert.Equal(info.Info.rate.ToString("0.0"), Text(info.rateValue));
			Assert.Equal(info.Info.rateCount.ToString(), Text(info.rateCount));
			// The rate shows with one decimal, and the bar fills to rate / 5, compared to three
			// decimal places.
			Assert.Equal(info.Info.rate / 5, info.rateBar.fillAmount, 3);
			Assert.False(info.playReport.gameObject.activeSelf);
			Assert.True(info.priceButton.priceButtons[0].gameObject.activeSelf);
			h.Run(() => info.image.sprite != null && !info.loader.gameObject.activeSelf);
			Assert.False(info.prevButton.interactable || info.nextButton.interactable);

			h.Do("tap Popup_VitrineInfo.OnNextDialog");
			// Chapter 102 shows the second price button with a key price of 2.
			Assert.Equal(102, info.Info.id);
			Assert.True(info.prevButton.interactable);
			Assert.True(info.priceButton.priceButtons[1].gameObject.activeSelf);
			Assert.Equal("2", Text(info.priceButton.priceButtons[1].keyPriceLabel));
			BookManager.profile.subscription = true;
			// Stepping back and forth re-renders chapter 102 under the new subscription flag. With
			// it, the first button shows the NotPurchased label, in line with the subscribed
			// key-price case in the rule test.
			h.Do("tap Popup_VitrineInfo.OnPreviousDialog");
			h.Do("tap Popup_VitrineInfo.OnNextDialog");
			Assert.True(info.priceButton.priceButtons[0].gameObject.activeSelf);
			Assert.Equal(BookManager.ChapterStatus.NotPurchased.GetChapterStartButtonLabel(), Text(info.priceButton.priceButtons[0].caption));
			// Chapter 103 is not released, so its start button is disabled and the release text
			// shows the CoomingSoon label.
			info.OnNextDialog();
			Assert.Equal(103, info.Info.id);
			Assert.False(info.priceButton.priceButtons[0].button.interactable);
			Assert.Equal(BookManager.ChapterStatus.CoomingSoon.GetChapterStartButtonLabel(), Text(info.releaseText));
			h.Do("tap Popup_VitrineInfo.OnPreviousDialog");
			h.Do("tap Popup_VitrineInfo.OnPreviousDialog");
			Assert.Equal(101, info.Info.id);
		}
	}

	[Fact]
	public void BuyingAChapterTakesItsPriceAndOpensItAndAShortfallOpensTheLowCurrencyPopup()
	{
		using (var h = new Harness().ToClearShelf())
		{
			Details(h, 2, 201);
			h.Do("tap Popup_VitrineInfo.OnStartStory");
			// Starting chapter 201 opens the special offer popup, and backing out of it leads to
			// the shop on its gem tab. The server still does not have the chapter as purchased.
			Assert.IsType<Popup_SpecialOffer>(h.game.CurrentPopup);
			h.Do("back");
			h.Run(() => h.game.CurrentPopup is Popup_Shop && Popup_Shop.startTabIndex == 0);
			Assert.False(h.ServerProfile().IsChapterPurchased(201));
			h.game.ClosePopup(true);

			// A chapter whose music bundle fails to download still arrives.
			var music = Path.Combine(System.AppContext.BaseDirectory, "data", "bundles", "music.json");
			// The bundle file is moved aside and then restored in finally, so later tests in the
			// same folder still find it even if the wait throws.
			File.Move(music, music + ".gone");
			ChapterData loaded = null;
			try
			{
				// The chapter data request is made only inside the purchase callback. The loop
				// waits for a non-null ChapterData even though the music bundle cannot be read.
				h.game.network.BuyChapter(101, (bought, msg) => h.game.network.GetChapterData(string.Empty, 0, 6, 101, x => loaded = x));
				h.Run(() => loaded != null);
			}
			finally
			{
				File.Move(music + ".gone", music);
			}

			var view = Read(h, 1, 102);
			Assert.Equal(102, view.Data.chapterInfo.id);
			// The shelf starts at 20 gems and 3 keys, and chapter 102 costs 2 keys, leaving 20 and
			// 1 both locally and on the server.
			Assert.Equal(new[] { 20, 1 }, BookManager.profile.wallet);
			var server = h.ServerProfile();
			Assert.True(server.IsChapterPurchased(102));
			Assert.Equal(new[] { 20, 1 }, server.wallet);
		}
	}

	[Fact]
	public void LeavingAChapterSavesItsProgressAndShowsTheCancelTip()
	{
		using (var h = new Harness().ToClearShelf())
		{
			Read(h, 1, 101, 6);
			h.Wait(2);
			h.Do("back");
			// Leaving a chapter shows the CancelStory tutorial; the wait is on its text appearing
			// in the shown commands.
			h.Run(() => Commands.Show().Contains(Resources.Load<TutorialConfig>("Tutorials/CancelStory").text));
			h.Do("tap Popup_Tutorial.Exit");
			var info = (Popup_VitrineInfo)h.game.CurrentPopup;
			Assert.IsType<State_Vitrine>(h.game.CurrentState);
			Assert.True(Text(info.playReport).Contains("سارا") && info.resetButton.interactable);
			Assert.Equal(BookManager.ChapterStatus.Continue, BookManager.ProgressStatus(info.Info));
			var saved = h.ServerProfile().GetChapterProgress(101);
			// The server keeps the resume point at dialog 6, at least the 2 s waited, and the
			// Reading status.
			Assert.True(saved.dialogId == 6 && saved.playTime >= 2 && saved.status == ChapterProgress.Status.Reading);
		}
	}

	[Fact]
	public void FinishingAChapterSavesItCompletedAsksForARateAndOffersTheReward()
	{
		using (var h = new Harness().ToClearShelf())
		{
			Read(h, 1, 101, 14);
			// Dialog 14 is the last choice, and picking its first choice ends the chapter;
			// dialogs[14] is IsEnd in the loader test.
			h.Run(() => h.Find<ChoiceItem>() != null);
			h.Do("tap ChoiceItem#1.OnSelect");
			h.Run(() => h.game.CurrentPopup is Popup_RateChapter);
			Assert.IsType<State_Vitrine>(h.game.CurrentState);
			h.Do("tap Popup_RateChapter.SetRate 4");
			h.Do("tap Popup_RateChapter.OnSend");
			h.Run(() => h.game.CurrentPopup is Popup_Reward);
			// The wallet goes from 20 gems and 3 keys to 22 and 4, so finishing this chapter adds
			// 2 gems and 1 key.
			Assert.Equal(new[] { 22, 4 }, BookManager.profile.wallet);
			h.Do("tap Popup_Reward.claimButton");
			h.Run(() => Text(((Popup_Reward)h.game.CurrentPopup).keyLabel) == "1");
			h.Do("back");
			// After the reward, the details popup has moved on to the next chapter, 102, and the
			// shelf balances catch up to 22 and 4.
			Assert.Equal(102, ((Popup_VitrineInfo)h.game.CurrentPopup).Info.id);
			var vitrine = (State_Vitrine)h.game.CurrentState;
			h.Run(() => Text(vitrine.playerGems) == "22" && Text(vitrine.playerKeys) == "4");
			var saved = h.ServerProfile().GetChapterProgress(101);
			Assert.True(saved.status == ChapterProgress.Status.Compeleted && saved.rate == 4);
		}
	}

	[Fact]
	public void ResettingProgressClearsItOnTheServerAndInTheDetails()
	{
		using (var h = new Harness().ToClearShelf())
		{
			Read(h, 1, 101, 6);
			h.Do("back");
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			h.Do("tap Popup_Tutorial.Exit");
			h.Do("tap Popup_VitrineInfo.OnResetProgress");
			// Reset asks first with a confirm box holding text 111045. After confirming, the
			// chapter status returns to Start and the play report hides.
			Assert.Contains(111045.Localized(), Commands.Show());
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			var info = (Popup_VitrineInfo)h.game.CurrentPopup;
			h.Run(() => BookManager.ProgressStatus(info.Info) == BookManager.ChapterStatus.Start);
			Assert.False(info.playReport.gameObject.activeSelf);
			var saved = h.ServerProfile().GetChapterProgress(101);
			Assert.True(saved.dialogId == 0 && saved.status == ChapterProgress.Status.ReOpen);
		}
	}
}

public class ShelfRuleTests
{
	public class StackState : GameState { }
	public class StackPopup : GameState { }
	/// <summary>
	/// PreClose returning 0.5 keeps this popup alive for half a second after it stops being
	/// current. The stack test relies on that timing.
	/// </summary>
	public class SlowPopup : GameState
	{
		public override float PreClose()
		{
			return 0.5f;
		}
	}

	static ChapterInfo Chapter(Status status, int gemPrice, int keyPrice)
	{
		// price holds the gem price first and the key price second.
		return new ChapterInfo { id = 7, status = status, price = new[] { gemPrice, keyPrice } };
	}

	[Theory]
	[InlineData(Status.Pending, 0, 0, false, -1, 0, BookManager.ChapterStatus.CoomingSoon)]
	[InlineData(Status.Pending, 0, 0, false, 1, 0, BookManager.ChapterStatus.CoomingSoon)]
	[InlineData(Status.Published, 40, 0, false, -1, 0, BookManager.ChapterStatus.NotPurchased)]
	[InlineData(Status.Published, 0, 2, false, -1, 0, BookManager.ChapterStatus.NotPurchased)]
	[InlineData(Status.Published, 0, 2, true, -1, 0, BookManager.ChapterStatus.NotPurchased)]
	[InlineData(Status.Published, 0, 0, false, -1, 0, BookManager.ChapterStatus.Start)]
	[InlineData(Status.Published, 0, 2, false, 0, 0, BookManager.ChapterStatus.Start)]
	[InlineData(Status.Published, 0, 2, false, 0, 5, BookManager.ChapterStatus.Continue)]
	[InlineData(Status.Published, 0, 2, false, 2, 0, BookManager.ChapterStatus.Start)]
	[InlineData(Status.Published, 0, 2, false, 1, 15, BookManager.ChapterStatus.Completed)]
	public void ChapterStatusFollowsReleasePriceSubscriptionAndProgress(Status status, int gemPrice, int keyPrice, bool subscribed, int progress, int dialogId, BookManager.ChapterStatus expected)
	{
		// Replacing the static profile gives each case an empty progress list and the chosen
		// subscription flag.
		BookManager.profile = new ProfileData { subscription = subscribed };
		if (progress >= 0)
			BookManager.profile.chapterProgress.Add(new ChapterProgress(7) { status = (ChapterProgress.Status)progress, dialogId = dialogId });
		Assert.Equal(expected, BookManager.ProgressStatus(Chapter(status, gemPrice, keyPrice)));
	}

	[Theory]
	[InlineData(20, 3, 40, 0, false, false, 0, 20)]
	[InlineData(20, 3, 0, 2, false, true, 0, 0)]
	[InlineData(20, 1, 0, 2, false, false, 1, 0)]
	[InlineData(5, 0, 10, 2, false, false, 2, 5)]
	[InlineData(40, 2, 40, 2, false, true, 0, 0)]
	[InlineData(0, 0, 40, 2, true, true, 0, 0)]
	public void AChapterCanBeBoughtOnlyWithoutAShortfall(int gems, int keys, int gemPrice, int keyPrice, bool subscribed, bool expected, int shortKeys, int shortGems)
	{
		BookManager.profile = new ProfileData { wallet = new[] { gems, keys }, subscription = subscribed };
		Assert.Equal(expected, Chapter(Status.Published, gemPrice, keyPrice).CanBePurchased(out var deltaKeys, out var deltaGems));
		Assert.Equal(new[] { shortKeys, shortGems }, new[] { deltaKeys, deltaGems });
	}

	[Fact]
	public void NextAndPreviousChapterFollowTheNumbersNotTheListOrder()
	{
		var book = new BookData();
		foreach (var (id, number) in new[] { (10, 3), (11, 1), (12, 7) })
			book.chapters.Add(new ChapterInfo { id = id, number = number });
		// Sorted by number 1, 3, 7, the ids run 11, 10, 12. Next and previous follow that order,
		// and an id not in the book gives null.
		Assert.Equal(10, book.NextChapterInfo(11).id);
		Assert.Equal(12, book.NextChapterInfo(10).id);
		Assert.Null(book.NextChapterInfo(12));
		Assert.Equal(10, book.PreviousChapterInfo(12).id);
		Assert.Null(book.PreviousChapterInfo(11));
		Assert.Null(book.NextChapterInfo(99));
		Assert.Null(book.PreviousChapterInfo(99));
	}

	[Fact]
	public void StatesAndPopupsStackAndEscapeClosesTheTopPopupFirst()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var backs = new List<GameState>();
			// Each back press passes the GameState it closed to OnBackButton, which is collected
			// to check the order at the end.
			h.game.OnBackButton += backs.Add;
			var vitrine = h.game.CurrentState;
			var state = h.game.OpenState<StackState>();
			// Opening a state keeps the previous state's object active beneath it.
			Assert.True(h.game.CurrentState == state && vitrine.gameObject.activeSelf && h.game.CurrentPopup == null);
			var first = h.game.OpenPopup<StackPopup>();
			var slow = h.game.OpenPopup<SlowPopup>();
			Assert.Same(slow, h.game.CurrentPopup);
			h.Do("back");
			// Back makes the popup below current at once, while the slow popup still exists at 0.3
			// s and is gone by 0.6 s. A destroyed UnityEngine.Object compares equal to null, which
			// these checks use.
			Assert.Same(first, h.game.CurrentPopup);
			h.Wait(0.3f);
			Assert.True(slow != null);
			h.Wait(0.3f);
			Assert.True(slow == null);

			h.game.OpenPopup<StackPopup>();
			// ClosePopup() closes only the top popup. ClosePopup(true) closes all of them, and the
			// first popup is destroyed within 0.1 s.
			h.game.ClosePopup();
			Assert.Same(first, h.game.CurrentPopup);
			h.game.OpenPopup<StackPopup>();
			h.game.ClosePopup(true);
			Assert.Null(h.game.CurrentPopup);
			h.Wait(0.1f);
			Assert.True(first == null);

			h.Do("back");
			Assert.True(h.game.CurrentState == vitrine && vitrine.gameObject.activeSelf);
			// The last back closes the extra state and returns to the shelf. The recorded closes
			// are the slow popup, then the state.
			Assert.Equal(new GameState[] { slow, state }, backs);
		}
	}
}
