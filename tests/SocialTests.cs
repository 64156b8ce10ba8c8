/*
 * Drives the game through a test harness to check the social features: comments and ratings, abuse
 * reports, the profile and its rewards, settings, tutorials, news and the native banner. Most
 * tests start from Shelf, which clears the start-up popups, then use ReadChapter101 or OpenBook to
 * reach a book's details popup. Steps go in as text commands through h.Do, and h.Run waits until a
 * condition holds, so each step that starts asynchronous work is followed by a Run on the state it
 * should reach. Results are read back from screen text via Commands.Show, the harness log and the
 * server-side profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Book;
using TelreTro;
using Xunit;

/// <summary>Comments, rating, reports, profile, settings, news, tutorials, native banner.</summary>
public class SocialTests
{
	/// <summary>The shelf of a new player with the intro and news turned off and the daily reward and nickname prompt dismissed.</summary>
	internal static Harness Shelf()
	{
		var h = new Harness();
		// A login count of 2 skips the intro, and a seen news id of 99, above the latest id of 2
		// that the start-up theory expects, keeps the news popup shut; both must be set before
		// ToShelf reads them at start-up.
		LocalSettings.Logins = 2;
		LocalSettings.LatestNewsId = 99;
		h.ToShelf();
		h.Run(() => h.game.CurrentPopup is Popup_DailyReward);
		h.Do("tap Popup_DailyReward.OnCloseButton");
		h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
		// Declining the nickname prompt still brings up the profile popup, which back then closes,
		// leaving no popup open.
		h.Do("tap Popup_ConfirmBox.OnConfirm false");
		h.Run(() => h.game.CurrentPopup is Popup_Profile);
		h.Do("back");
		h.Run(() => h.game.CurrentPopup == null);
		return h;
	}

	internal static void OpenBook(Harness h, int id)
	{
		// The Unity bool conversion in the predicate skips destroyed items still held in the list;
		// First throws if no live item has the id.
		VitrineItem.all.First(x => x && x.data.id == id).OnClick();
	}

	/// <summary>Opens chapter 101 (free) and leaves it: its details popup is open again.</summary>
	internal static void ReadChapter101(Harness h)
	{
		h.Read(1);
		// Leaving the chapter first shows a tutorial tip, and the details popup returns only after
		// that tip is closed.
		h.Do("back");
		h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
		h.Do("tap Popup_Tutorial.Exit");
		h.Run(() => h.game.CurrentPopup is Popup_VitrineInfo);
	}

	internal static CommentItemData OwnComment(Harness h, long chapterId)
	{
		CommentItemData own = null;
		// A page of one comment is enough here because only the player's own comment, passed to
		// the callback separately from the others, is kept.
		h.game.network.GetComments(chapterId, 0, 1, (mine, others) => own = mine);
		h.Run(() => own != null);
		return own;
	}

	internal static bool Shows(string text)
	{
		// Matches a substring anywhere in the screen text, so a short text can also match inside a
		// longer one.
		return Commands.Show().Contains(text);
	}

	[Fact]
	public void CommentsShowTheFirstPageAndSendTheOwnCommentAndRate()
	{
		using (var h = Shelf())
		{
			ReadChapter101(h);
			h.Do("tap Popup_VitrineInfo.OnComments");
			var list = h.Find<CommentList>();
			// The first page holds 10 comments, and the more button stays on because the chapter
			// has further comments.
			h.Run(() => list.itemContainer.GetComponentsInChildren<CommentItem>().Length == 10);
			Assert.True(list.moreButton.gameObject.activeSelf);
			h.Do("type CommentList.playerComment Lovely story");
			h.Do("tap Popup_ChapterComments.SetRate 4");
			h.Do("tap Popup_ChapterComments.OnSend");
			h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
			Assert.True(Shows(LocalizationService.Get(111054)));
			// Both the comment and the rate are read back from the server, not from the popup, so
			// they must have been sent.
			Assert.Equal("Lovely story", OwnComment(h, 101).comment);
			Assert.Equal(4, h.ServerProfile().GetChapterProgress(101).rate);
		}
	}

	[Fact]
	public void RateChapterSendsRateAndCommentThenRateUsOpensTheStore()
	{
		using (var h = Shelf())
		{
			ReadChapter101(h);
			// The console command opens the rate popup directly, without finishing the chapter.
			h.Do("console Test RateChapter");
			h.Run(() => h.game.CurrentPopup is Popup_RateChapter);
			h.Do("type Popup_RateChapter.playerComment Great fun");
			h.Do("tap Popup_RateChapter.SetRate 5");
			h.Do("tap Popup_RateChapter.OnSend");
			h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
			// Confirming the thanks box leads to the rate-us prompt; confirming that one logs the
			// store link with two spaces after the tag.
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			h.Run(() => Shows(LocalizationService.Get(111055)));
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			Assert.Contains("[RateUs]  " + h.game.config.rateUsLink, h.Log());
			// Accepting the prompt leaves CanRateUs true; only declining turns it off, as
			// SocialRuleTests shows.
			Assert.True(LocalSettings.CanRateUs);
			Assert.True(h.game.CurrentPopup is Popup_VitrineInfo);
			Assert.Equal(5, h.ServerProfile().GetChapterProgress(101).rate);
			Assert.Equal("Great fun", OwnComment(h, 101).comment);
		}
	}

	[Fact]
	public void AbuseReportIsSentOnceAndASecondIsRefused()
	{
		// The set of reported chapters is static and outlives a test, so it is cleared first or
		// the first report here would be refused.
		Popup_AbuseReport.reportedChapters.Clear();
		using (var h = Shelf())
		{
			OpenBook(h, 1);
			h.Do("tap Popup_VitrineInfo.OnReportAbuse");
			h.Do("type Popup_AbuseReport.reportMessage Offensive words here");
			h.Do("tap Popup_AbuseReport.OnSend");
			h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
			Assert.True(Shows(LocalizationService.Get(111102)));
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			Assert.True(h.game.CurrentPopup is Popup_VitrineInfo);
			h.Do("tap Popup_VitrineInfo.OnReportAbuse");
			// The second report is refused on the device, and no report popup opens.
			Assert.True(Shows(LocalizationService.Get(111103)));
			Assert.Null(h.Find<Popup_AbuseReport>());
			string answer = null;
			// Sending the report straight through the network shows the server refuses a repeat
			// for chapter 101 as well.
			h.game.network.ReportAbuse(101, "again", msg => answer = msg);
			h.Run(() => answer != null);
			Assert.Equal("item_already_exist_exception", answer);
		}
	}

	[Fact]
	public void ProfileShowsLevelAndCodeAndPaysInviteInstagramTelegramAndSavesTheNickname()
	{
		using (var h = Shelf())
		{
			h.Do("tap State_Vitrine.OnLogoClick");
			Assert.True(Shows(LocalizationService.Get(111071)));
			Assert.True(Shows(h.game.profile.invitationCode));
			h.Do("tap Popup_Profile.OnInvite");
			// Only the log text after the last share entry is searched, so the code must appear in
			// the share this tap made.
			Assert.Contains(h.game.profile.invitationCode, h.Log().Split("[Share]").Last());
			// Each social button pays a reward shown in a purchased popup; back closes it and the
			// logo reopens the profile for the next button.
			foreach (var line in new[] { "tap Popup_Profile.OnInstagram", "tap Popup_Profile.OnTelegram" })
			{
				h.Do(line);
				h.Run(() => h.game.CurrentPopup is Popup_Purchased);
				h.Do("back");
				h.Do("tap State_Vitrine.OnLogoClick");
			}
			h.Do("tap Popup_Profile.OnInvitedMe");
			h.Do("type Popup_Advisor.advisorInput SARA2024");
			h.Do("tap Popup_Advisor.OnSend");
			h.Run(() => h.game.CurrentPopup is Popup_Purchased);
			h.Do("back");
			h.Do("tap State_Vitrine.OnLogoClick");
			// Once an invitation code is used, the invited-me button is disabled.
			Assert.False(h.Find<Popup_Profile>().invitedMe.interactable);
			h.Do("type Popup_Profile.userName Nima");
			h.Do("back");
			h.Run(() => h.game.CurrentPopup == null);
			var saved = h.ServerProfile();
			Assert.Equal("Nima", saved.nickName);
			Assert.True(saved.connectToInstagram && saved.connectToTelegram && saved.invitationCodeUsed);
			// The first two wallet slots are checked against sums written out term by term: 55 and
			// 4.
			Assert.Equal(new[] { 20 + 10 + 10 + 15, 3 + 1 }, saved.wallet.Take(2));
		}
	}

	[Fact]
	public void SettingsToggleMusicShowHelpAndSaveTheNickname()
	{
		using (var h = Shelf())
		{
			h.Do("tap State_Vitrine.OnVitrineSettings");
			var settings = h.Find<Popup_VitrineSettings>();
			h.Do("tap Popup_VitrineSettings.OnMusicToggle");
			// One tap turns music off three ways: the stored setting, the listener volume at 0 and
			// the off icon shown instead of the on icon.
			Assert.False(LocalSettings.MusicStatus);
			Assert.Equal(0, UnityEngine.AudioListener.volume);
			Assert.True(settings.musicToggleOff.gameObject.activeSelf && !settings.musicToggleOn.gameObject.activeSelf);
			h.Do("tap Popup_VitrineSettings.OnMoreGames");
			Assert.Contains("OpenURL " + h.game.config.norbevexMoreGamesLink, h.Log());
			h.Do("tap Popup_VitrineSettings.OnHelp");
			Assert.True(Shows(LocalizationService.Get(111190)));
			h.Do("back");
			h.Do("type Popup_VitrineSettings.nickName Reza");
			h.Do("back");
			h.Run(() => h.game.CurrentPopup == null);
			Assert.Equal("Reza", h.ServerProfile().nickName);
			// After a restart the volume is still 0, so the muted state comes back from the stored
			// setting.
			h.Restart().ToShelf();
			Assert.Equal(0, UnityEngine.AudioListener.volume);
		}
	}

	[Fact]
	public void StorySettingsToggleMusicShareAndGoBackToTheShelf()
	{
		using (var h = Shelf())
		{
			h.Read(1);
			h.Do("tap State_BookView.OnStorySettings");
			h.Do("tap Popup_StorySettings.OnMusicToggle");
			Assert.False(LocalSettings.MusicStatus);
			Assert.True(h.Find<Popup_StorySettings>().musicToggleOff.gameObject.activeSelf);
			Assert.Equal(0, UnityEngine.AudioListener.volume);
			// A second tap turns music back on at full volume 1.
			h.Do("tap Popup_StorySettings.OnMusicToggle");
			Assert.Equal(1, UnityEngine.AudioListener.volume);
			h.Do("tap Popup_StorySettings.OnShare");
			Assert.Contains("[Share]", h.Log());
			// Sharing closes the story settings popup.
			Assert.Null(h.game.CurrentPopup);
			h.Do("tap State_BookView.OnStorySettings");
			// Going back to the main screen reopens the book's details popup on the shelf, and the
			// chapter's progress is already on the server.
			h.Do("tap Popup_StorySettings.BackToMain");
			h.Run(() => h.Find<Popup_VitrineInfo>() != null);
			Assert.True(h.game.CurrentState is State_Vitrine);
			Assert.NotNull(h.ServerProfile().GetChapterProgress(101));
		}
	}

	[Fact]
	public void IntroRecommendsTheRomanceShelfAndOpensItsBook()
	{
		// A new harness with default settings starts with the intro.
		using (var h = new Harness().ToShelf())
		{
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			Next(h);
			Next(h);
			h.Run(() => h.Find<TutorialButton>() != null);
			h.Do("tap TutorialButton.button");
			// Waits until the quoted title of the recommended book is on screen.
			h.Run(() => Shows("«باغ انار»"));
			Next(h);
			h.Run(() => h.Find<TutorialButton>() != null);
			h.Do("tap TutorialButton.button");
			h.Run(() => h.game.CurrentState is State_BookView);
			// Finishing the intro leaves the login count at 1 and has already started chapter 101.
			Assert.Equal(1, LocalSettings.Logins);
			Assert.NotNull(h.ServerProfile().GetChapterProgress(101));
		}
	}

	static void Next(Harness h)
	{
		// Waits for the dialog to finish typing before tapping on to the next step.
		h.Run(() => !h.Find<TutorialDialog>().IsTyping);
		h.Do("tap Popup_Tutorial.OnNextTutorial");
	}

	[Fact]
	public void NativeBannerOpensItsPopupAndReportsShowAndClick()
	{
		using (var h = Shelf())
		{
			var shelf = h.Find<State_Vitrine>();
			// The banner shows only after an ad has loaded, so the test waits for it.
			h.Run(() => shelf.nativeBanner.activeSelf);
			h.Do("tap State_Vitrine.nativeBanner");
			Assert.True(h.game.CurrentPopup is Popup_NativeBanner);
			Assert.True(Shows("Sample ad"));
			// Opening the popup hides the shelf banner, and the popup's button closes the popup;
			// both the show and the click are logged.
			Assert.False(shelf.nativeBanner.activeSelf);
			h.Do("tap Popup_NativeBanner.button");
			Assert.Null(h.game.CurrentPopup);
			Assert.Contains("[Tapsell] native banner shown: Sample ad", h.Log());
			Assert.Contains("[Tapsell] native banner clicked: Sample ad", h.Log());
		}
	}
}

/// <summary>The rules those features rest on.</summary>
public class SocialRuleTests
{
	[Fact]
	public void CommentsPageByTheOldestIdAndHideMoreOnAShortPage()
	{
		using (var h = SocialTests.Shelf())
		{
			// Each pair is a chapter and a page size; 101 is tried with sizes below, equal to and
			// above 10.
			foreach (var (chapter, count) in new[] { (101, 10), (101, 6), (101, 12), (102, 10), (201, 10) })
			{
				var list = h.game.OpenPopup<Popup_ChapterComments>().commentList;
				var more = list.moreButton.gameObject;
				var got = new List<int>();
				list.Setup(chapter, 0, count);
				// Presses more until the button hides and records how many comments each press
				// added; a press that adds none still ends the wait because the button goes off.
				while (more.activeSelf)
				{
					var before = list.itemContainer.GetComponentsInChildren<CommentItem>().Length;
					list.DownloadMoreComments();
					h.Run(() => list.itemContainer.GetComponentsInChildren<CommentItem>().Length != before || !more.activeSelf);
					got.Add(list.itemContainer.GetComponentsInChildren<CommentItem>().Length - before);
				}
				var all = AllComments(h, chapter);
				// The presses should add full pages and then the remainder: with 25 comments and
				// pages of 10 that is 10, 10, 5, and with 20 it is 10, 10, 0, the empty page being
				// the one that hides the button.
				Assert.Equal(Enumerable.Repeat(count, all.Count / count).Append(all.Count % count), got);
				// The list must end up in the same order as one large request returns, text for
				// text.
				Assert.Equal(all.Select(x => x.comment), list.itemContainer.GetComponentsInChildren<CommentItem>().Select(x => x.message.target.text));
				h.game.ClosePopup();
			}
		}
	}

	/// <summary>Every comment of the chapter, newest first, in one page.</summary>
	static List<CommentItemData> AllComments(Harness h, long chapterId)
	{
		List<CommentItemData> all = null;
		// A page of 1000 is taken to hold every comment of the chapter.
		h.game.network.GetComments(chapterId, 0, 1000, (own, others) => all = others);
		h.Run(() => all != null);
		return all;
	}

	[Fact]
	public void RateUsIsAskedUntilDeclinedAndASecondRatingUpdatesTheOwnComment()
	{
		using (var h = SocialTests.Shelf())
		{
			SocialTests.ReadChapter101(h);
			foreach (var comment in new[] { "first words", "second words" })
			{
				h.Do("console Test RateChapter");
				var rate = h.Find<Popup_RateChapter>();
				// On the second round the popup must come up filled with the comment sent before.
				if (comment == "second words") h.Run(() => rate.playerComment.text == "first words");
				h.Do("type Popup_RateChapter.playerComment " + comment);
				h.Do("tap Popup_RateChapter.SetRate 5");
				h.Do("tap Popup_RateChapter.OnSend");
				h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
				h.Do("tap Popup_ConfirmBox.OnConfirm true");
				if (comment == "first words")
				{
					Assert.True(Shows(111055));
					// Back declines the rate-us prompt, which turns CanRateUs off for good.
					h.Do("back");
					Assert.False(LocalSettings.CanRateUs);
				}
				// After declining, a second rating goes straight back to the details popup with no
				// prompt.
				Assert.True(h.game.CurrentPopup is Popup_VitrineInfo);
			}
			Assert.DoesNotContain("[RateUs]", h.Log());
			Assert.Equal("second words", SocialTests.OwnComment(h, 101).comment);
			bool? answer = null;
			// The callback must answer before CheckAndRateUs returns, since the assertion follows
			// at once; after a decline it answers false.
			h.game.CheckAndRateUs(yes => answer = yes);
			Assert.False(answer);
		}
	}

	static bool Shows(int textId)
	{
		return SocialTests.Shows(LocalizationService.Get(textId));
	}

	[Fact]
	public void DisplayOnceShowsATipOnceAndNeverOverAnotherTutorial()
	{
		using (var h = SocialTests.Shelf())
		{
			var tips = h.game.tutorials;
			SocialTests.OpenBook(h, 3);
			Assert.True(h.game.CurrentPopup is Popup_Tutorial);
			h.Run(() => SocialTests.Shows(tips.comingSoon.text));
			// While the coming-soon tip is open, DisplayOnce refuses the details tip and leaves it
			// unseen.
			Assert.False(TutorialModel.DisplayOnce(tips.vitrinInfo));
			Assert.False(tips.vitrinInfo.Seen);
			h.Do("tap Popup_Tutorial.Exit");
			// With no tutorial open it shows the tip and marks it seen, so the next call after
			// closing it returns false.
			Assert.True(TutorialModel.DisplayOnce(tips.vitrinInfo));
			Assert.True(tips.vitrinInfo.Seen);
			h.Do("tap Popup_Tutorial.Exit");
			Assert.False(TutorialModel.DisplayOnce(tips.vitrinInfo));
			Assert.Null(h.game.CurrentPopup);
		}
	}

	[Theory]
	[InlineData(0, 1, "باغ انار")]
	[InlineData(2, 2, "خانه‌ی مه")]
	[InlineData(3, 1, "باغ انار")]
	public void IntroOffersOneChoicePerShelfWithAReadableRecommendedBook(int mysteryShelfBook, int choices, string offered)
	{
		using (var h = new Harness().ToShelf())
		{
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			// Sets which book the shelf with this intro name recommends before the choice step is
			// shown.
			BookManager.GetBookShelfs().Find(x => x.data.introName == "خانه‌ی مه").recommendedBookId = mysteryShelfBook;
			// The third step of the intro is the one offering a shelf choice.
			var pick = h.game.tutorials.intro.next.next;
			TutorialModel.Display(pick);
			// Id 0 matches no book and book 3 shows the coming-soon tip, so only id 2 adds a
			// second choice; with one choice the first shelf is offered.
			Assert.Equal(choices, pick.buttons.Count);
			h.Run(() => h.Find<TutorialButton>() != null);
			h.Do("tap TutorialButton.button");
			// Tapping a choice clears the step's buttons.
			Assert.Empty(pick.buttons);
			h.Run(() => SocialTests.Shows("«" + offered + "»"));
		}
	}

	[Theory]
	[InlineData(1, 0, typeof(Popup_Tutorial), 0)]
	[InlineData(2, 0, typeof(Popup_News), 2)]
	[InlineData(2, 1, typeof(Popup_News), 2)]
	[InlineData(2, 2, typeof(Popup_DailyReward), 2)]
	public void StartUpOpensTheIntroOrTheNewsOncePerLatestId(int logins, int latestSeen, Type first, int latestAfter)
	{
		using (var h = new Harness())
		{
			LocalSettings.Logins = logins;
			LocalSettings.LatestNewsId = latestSeen;
			h.ToShelf();
			h.Run(() => h.game.CurrentPopup != null);
			Assert.IsType(first, h.game.CurrentPopup);
			Assert.Equal(latestAfter, LocalSettings.LatestNewsId);
			if (first != typeof(Popup_News)) return;
			// Checks that two texts are on screen and a third is not.
			h.Run(() => SocialTests.Shows("فصل تازه") && SocialTests.Shows("خوش آمدید"));
			Assert.False(SocialTests.Shows("جشنواره"));
		}
	}
}
