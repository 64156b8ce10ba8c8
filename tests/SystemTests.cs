/*
 * Tests analytics events, the debug console, reminders on quit, rewarded video ads and how the
 * network layer copes with a stale token, partly through the harness and partly by calling models
 * directly. Events are checked through Adjust.Tracked, and AnalyticsManager.data is static, so
 * tests that depend on it clear it first. LoginElsewhere posts a login straight to the server with
 * HttpClient so the game's token goes stale, letting tests follow what a request does after an
 * access_denied reply. SystemRuleTests checks the underlying rules: profile progress, event
 * parameters, console argument parsing and ad quota bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Book;
using com.adjust.sdk;
using UnityEngine;
using Xunit;

public class SystemTests
{
	// A login from another client: the server gives a new token, so the game's one is stale.
	internal static void LoginElsewhere(Harness h, string path, string json)
	{
		using (var client = new HttpClient())
			client.PostAsync(h.game.network.address + path, new StringContent(json, Encoding.UTF8)).Result.EnsureSuccessStatusCode();
	}

	static AdjustEvent Event(string token)
	{
		// Returns the last tracked event with the token, or null if none was tracked.
		return Adjust.Tracked.LastOrDefault(x => x.eventToken == token);
	}

	[Fact]
	public void AnalyticsFollowStartUpAndAFailedShopPurchase()
	{
		AnalyticsManager.data.Clear();
		using (var h = new Harness().ToShelf())
		{
			// Start-up must track exactly these two events first, in this order.
			Assert.Equal(new[] { "lus31k", "a70bbf" }, Adjust.Tracked.Take(2).Select(x => x.eventToken));
			h.Do("tap State_Vitrine.OnGemLabelClick");
			h.Run(() => Event("1c1y5f") != null);
			h.Do("tap UiShopItemPresenter#2.OnClick");
			h.Run(() => h.game.CurrentPopup is Popup_Purchase);
			h.Do("tap UiPurchaseProviderItem.purchaseButton");
			h.Run(() => Event("gx6ucs") != null);
			// The failed event must carry the same item name as the other purchase event.
			var pack = Event("82a52n").partnerParameters["item_name"];
			var failed = Event("gx6ucs").partnerParameters;
			Assert.Equal((pack, "purchase_failed", "20"), (failed["item_name"], failed["activity_name"], failed["currency2_inv"]));
			// This is the token the rule test gets for a first successful purchase, so its absence
			// shows no success was reported.
			Assert.Null(Event("pkhb7g"));
		}
	}

	[Fact]
	public void ConsoleBooksShowAddsATestShelfWithEveryChapterOpen()
	{
		using (var h = new Harness().ToShelf())
		{
			Assert.Equal("Done.", Commands.Run("console books show 3"));
			Assert.Contains("\"Tests\"", Commands.Show());
			// The command also publishes the first chapter of book 3.
			Assert.Equal(Status.Published, BookManager.books.Find(x => x.id == 3).chapters[0].status);
		}
	}

	[Fact]
	public void QuitAfterReadingABookSchedulesAReminderNamingIt()
	{
		// Scheduling with null leaves no reminder, which the next assertion relies on.
		LocalPushModel.ScheduleNotification(null);
		Assert.Empty(DeviceNotifications.Scheduled);
		using (var h = new Harness().ToShelf())
		{
			// Searches only active items and is evaluated anew on each call, since the shelf items
			// may not exist yet when the test starts.
			Func<VitrineItem> item = () => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<VitrineItem>(false)).FirstOrDefault(x => x.data != null && x.data.id == 1);
			h.Run(() => item() != null);
			item().OnClick();
			h.Run(() => h.game.CurrentPopup is Popup_VitrineInfo);
			h.Do("tap Popup_VitrineInfo.OnStartStory");
			h.Run(() => h.game.CurrentState is State_BookView);
			// Waits for the story-open event that the rule test sees for a non-first open, so the
			// reading is recorded before quitting.
			h.Run(() => Adjust.Tracked.Any(x => x.eventToken == "44ftbf"));
			h.Do("quit");
			Assert.True(Engine.QuitRequested);
			var reminder = Assert.Single(DeviceNotifications.Scheduled);
			Assert.Equal("باغ انار", reminder.title);
			// The reminder is due about a day later; the 23 to 25 hour range leaves room for
			// timing.
			Assert.InRange((reminder.when - DateTime.Now).TotalHours, 23, 25);
		}
	}

	[Fact]
	public void AWatchedAdIsPaidByTheServerAndUsesUpItsQuotaBand()
	{
		using (var h = new Harness().ToShelf())
		{
			var network = h.game.network;
			List<VideoAdConfig> configs = null;
			network.GetBaseItem(res => configs = res.adProviders);
			h.Run(() => configs != null);
			h.Wait(1.1f);
			VideoAdModel model = null;
			// The lambda reads model only when an ad is shown, after the assignment, and reports
			// the result back through OnVideoDisplayed.
			model = new VideoAdModel().Setup(configs, (reason, provider) =>
				h.game.videoAdManager.ShowVideoAd((int)provider, VideoAdManager.AdType.RewardedVideo, ok => model.OnVideoDisplayed(reason, ok, string.Empty)));
			var config = model.IsAdAvailable(VideoAdModel.AdReason.OpenChapter);
			Assert.Equal(VideoAdConfig.Provider.Tapsell, config.id);
			string check = null;
			network.AdCheck(config.id, (ok, msg) => check = ok + msg);
			h.Run(() => check != null);
			Assert.Equal("Trueok", check);
			int keys = h.game.profile.Keys;
			WalletTransaction paid = null;
			// After the video plays, AdVisited asks the server to pay, which adds one key to the
			// profile.
			model.DisplayVideo(VideoAdModel.AdReason.OpenChapter, config.id, (ok, msg) => network.AdVisited(config.id, w => paid = w));
			h.Run(() => paid != null);
			Assert.Equal(keys + 1, h.game.profile.Keys);
			// One view uses up the OpenChapter quota, and DelayTime is then close to the 60
			// seconds seen in the rule test.
			Assert.Null(model.IsAdAvailable(VideoAdModel.AdReason.OpenChapter));
			Assert.InRange(model.DelayTime, 58, 60);
		}
	}

	[Fact]
	public void EditorLogsInWithAUsernameAndGetsItsBooksAgainAfterTheTokenWentStale()
	{
		using (var h = new Harness().ToShelf())
		{
			var network = h.game.network;
			string login = null;
			network.Login("editor", "editor123", (msg, profile) => login = msg + profile.roles);
			h.Run(() => login != null);
			Assert.Equal("okEditor", login);
			LoginElsewhere(h, "account/login-username", "{\"marketId\":1,\"userName\":\"editor\",\"password\":\"editor123\"}");
			List<BookData> books = null;
			network.GetBooks(list => books = list);
			h.Run(() => books != null);
			Assert.Equal(new[] { 1, 2, 3 }, books.Select(x => x.id));
			var log = h.Log();
			var denied = log.IndexOf("book/editor/get -> access_denied");
			// Math.Max keeps the search start valid when no denied line was found; the assertion
			// then fails on denied anyway.
			var relogin = log.IndexOf("login-username -> ok", Math.Max(denied, 0));
			// Expects the order denied, then a username re-login, then a successful retry, and
			// prints the log on failure.
			Assert.True(denied > 0 && relogin > denied && log.IndexOf("book/editor/get -> ok", relogin) > relogin, log);
		}
	}
}

public class SystemRuleTests
{
	static AdjustEvent Send(AEvent e)
	{
		var count = Adjust.Tracked.Count;
		AnalyticsManager.Send(e);
		// Returns the newly tracked event, or null when the send tracked nothing.
		return Adjust.Tracked.Count > count ? Adjust.Tracked.Last() : null;
	}

	[Fact]
	public void ProfileProgressIsAddedOnceUpdatedWhollyAndResetToReopen()
	{
		var profile = new ProfileData { levelInfo = new[] { 40 } };
		Assert.Equal((40, 0), (profile.XP, profile.Level));
		profile.AddChapterProgress(7);
		profile.UpdateChapterProgress(new ChapterProgress(7) { dialogId = 12, status = ChapterProgress.Status.Compeleted, characterName = "Sara", param3 = 4, rate = 5 });
		// A second add keeps the single entry and does not overwrite its updated fields.
		profile.AddChapterProgress(7);
		var kept = Assert.Single(profile.chapterProgress);
		Assert.Equal((12, ChapterProgress.Status.Compeleted, "Sara", 4, 5), (kept.dialogId, kept.status, kept.characterName, kept.param3, kept.rate));
		// Updating a chapter with no entry adds nothing, and neither does resetting one.
		profile.UpdateChapterProgress(new ChapterProgress(8) { dialogId = 3 });
		profile.ResetProgress(9);
		Assert.False(profile.IsChapterPurchased(8) || profile.IsChapterPurchased(9));
		Assert.Null(profile.GetChapterProgress(8));
		profile.ResetProgress(7);
		// Resetting keeps the same object and clears its fields, marking it ReOpen.
		Assert.Same(kept, profile.GetChapterProgress(7));
		Assert.Equal((0, ChapterProgress.Status.ReOpen, "", 0, 0), (kept.dialogId, kept.status, kept.characterName, kept.param3, kept.rate));
	}

	[Fact]
	public void AnalyticsSendFirstTimeFlagsOnceAndEachEventWithItsOwnParameters()
	{
		AnalyticsManager.data.Clear();
		using (var h = new Harness().ToShelf())
		{
			Adjust.Tracked.Clear();
			var open = Send(AEvent.app_open);
			Assert.Equal(("a70bbf", "session_start", "app_open"), (open.eventToken, open.partnerParameters["general_name"], open.partnerParameters["activity_name"]));
			Assert.Single(Adjust.Tracked);

			AnalyticsManager.SetPrice(AParam.price, 49900);
			var first = Send(AEvent.purchase_success);
			var second = Send(AEvent.purchase_success);
			Assert.Equal(new[] { "pkhb7g", "r96uzi", "r96uzi" }, Adjust.Tracked.Skip(1).Select(x => x.eventToken));
			Assert.Equal(("true", "false"), (first.partnerParameters["is_first"], second.partnerParameters["is_first"]));
			// The price 49900 becomes 4.99, divided by 10000, both as revenue and as the price
			// parameter.
			Assert.Equal(4.99, first.revenue.Value, 3);
			Assert.Equal("4.99", first.partnerParameters["price"]);

			// These events track nothing at all.
			Assert.Null(Send(AEvent.app_start));
			Assert.Null(Send(AEvent.subscription_gp_4kh));
			Assert.Null(Send(AEvent.tutorial_step));

			AnalyticsManager.Set(AParam.value_story_name, "Book");
			AnalyticsManager.Set(AParam.value_ftue, 1);
			var ftue = Send(AEvent.story_open);
			Assert.Equal(("cz9qop", "ftue", "Book"), (ftue.eventToken, ftue.partnerParameters["activity_type"], ftue.partnerParameters["page_name"]));
			Assert.Equal("smhjuh", Send(AEvent.story_end).eventToken);
			// After story_end, a new story_open is sent as progress with a different token.
			var later = Send(AEvent.story_open);
			Assert.Equal(("44ftbf", "progress", "story_start"), (later.eventToken, later.partnerParameters["activity_type"], later.partnerParameters["general_name"]));

			Adjust.Tracked.Clear();
			AnalyticsManager.SinkSource(-30, 2, "buy_chapter");
			AnalyticsManager.SinkSource(0, 0, "nothing");
			var p = Adjust.Tracked.Select(x => x.partnerParameters).ToList();
			Assert.Equal(new[] { "gem:30:sink", "key:2:source" }, p.Select(x => x["currency_name"] + ":" + x["amount"] + ":" + x["activity_name"]));
			// The gem sink and key source events share one event id, and the zero call tracks
			// nothing.
			Assert.Equal(p[0]["event_id"], p[1]["event_id"]);
		}
	}

	[Theory]
	[InlineData("Test Video 0 0", "Done.")]
	[InlineData("test video 0 1", "Done.")]
	[InlineData("Test Video 0", "Test Video <provider> <type> ")]
	[InlineData("Test Video zero 0", "Test Video <provider> <type> ")]
	[InlineData("network address none maybe", "network address <address> <restcache> ")]
	[InlineData("network address none True", "Done.")]
	[InlineData("no such", "Commands:")]
	public void ConsoleConvertsArgumentsOrAnswersTheUsage(string line, string answer)
	{
		using (var h = new Harness())
		{
			var result = TelreTro.Console.Commands.Run(line);
			// The answer may open the result or start a later line, since usage text can follow
			// other lines.
			Assert.True(result.StartsWith(answer) || result.Contains("\n" + answer), result);
			// Commands are matched ignoring case, as the lower-case row shows; a missing or
			// non-numeric argument, or a bool that fails to parse, returns the usage line.
			if (line.StartsWith("Test Video 0 "))
				Assert.Contains("Test Video Ad: success = True", h.Log());
			if (line.EndsWith("True"))
				Assert.Equal(("none", true), (PlayerPrefsEx.GetString("Network.address", ""), Engine.QuitRequested));
		}
	}

	[Fact]
	public void VideoAdQuotaBandsFollowTheRatiosOfTheActiveConfigs()
	{
		using (var h = new Harness())
		{
			var configs = new List<VideoAdConfig>
			{
				new VideoAdConfig { id = (VideoAdConfig.Provider)2, activate = true, delayTime = 30, unlockChapterRatio = 3, unlockHairRatio = 1 },
				new VideoAdConfig { id = (VideoAdConfig.Provider)3, activate = false, unlockChapterRatio = 9 },
				new VideoAdConfig { id = VideoAdConfig.Provider.Tapsell, activate = true, delayTime = 60, unlockChapterRatio = 2 }
			};
			VideoAdModel model = null;
			var succeed = true;
			model = new VideoAdModel().Setup(configs, (reason, provider) => model.OnVideoDisplayed(reason, succeed, string.Empty));
			Assert.True(model.DelayTime <= 0);
			var bands = new List<int>();
			for (int i = 0; i < 6; i++)
			{
				var config = model.IsAdAvailable(VideoAdModel.AdReason.OpenChapter);
				bands.Add(config == null ? 0 : (int)config.id);
				model.DisplayVideo(VideoAdModel.AdReason.OpenChapter, VideoAdConfig.Provider.Tapsell, (ok, msg) => { });
			}
			// Five OpenChapter views split 2 and 3 between the two active providers, the inactive
			// provider's ratio of 9 counts for nothing, and a sixth request gets null.
			Assert.Equal(new[] { 1, 1, 2, 2, 2, 0 }, bands);
			Assert.Equal(VideoAdConfig.Provider.Tapsell, model.IsAdAvailable(VideoAdModel.AdReason.Shop).id);
			Assert.Equal((VideoAdConfig.Provider)2, model.IsAdAvailable(VideoAdModel.AdReason.OpenHair).id);
			Assert.Null(model.IsAdAvailable(VideoAdModel.AdReason.DoubleReward));
			// DelayTime follows the 60 second delay of the provider passed to DisplayVideo.
			Assert.InRange(model.DelayTime, 58, 60);

			succeed = false;
			model.DisplayVideo(VideoAdModel.AdReason.OpenHair, VideoAdConfig.Provider.Tapsell, (ok, msg) => { });
			Assert.NotNull(model.IsAdAvailable(VideoAdModel.AdReason.OpenHair));
			// A failed view leaves OpenHair available but still counts, making 6 plus 1 ads.
			Assert.Equal(7, model.TotalAd);

			// Stored data from 25 hours ago starts a new day, so the OpenChapter quota is offered
			// again.
			PlayerPrefsEx.Serialize("VideoAdModel.playerData", new VideoAdData { lastTime = DateTime.Now.AddHours(-25).ToBinary(), openChaperCount = 5 });
			Assert.Equal(VideoAdConfig.Provider.Tapsell, model.IsAdAvailable(VideoAdModel.AdReason.OpenChapter).id);
		}
	}

	[Fact]
	public void ADeniedReplyGoesToTheCallbackWithoutStoredCredentialsOrWithoutACaller()
	{
		using (var h = new Harness().ToShelf())
		{
			var network = h.game.network;
			SystemTests.LoginElsewhere(h, "account/login", "{\"marketId\":1,\"identity\":\"" + TelreTro.Core.DeviceId + "\"}");
			var answered = false;
			List<BookData> books = new List<BookData>();
			network.GetBooks(list => { books = list; answered = true; });
			h.Run(() => answered);
			Assert.Empty(books);
			// Splitting on the reply marker gives two parts, so exactly one book request was
			// answered.
			Assert.Equal(2, h.Log().Split("book/editor/get -> ").Length);
			Assert.Contains("book/editor/get -> access_denied", h.Log());
			// With only a device login stored, the denied reply reaches the callback as an empty
			// list and no username re-login is tried.
			Assert.DoesNotContain("login-username", h.Log());

			string login = null;
			network.Login("editor", "editor123", (msg, profile) => login = msg);
			h.Run(() => login != null);
			SystemTests.LoginElsewhere(h, "account/login-username", "{\"marketId\":1,\"userName\":\"editor\",\"password\":\"editor123\"}");
			var mark = h.Log().Length;
			answered = false;
			List<NewsData> news = new List<NewsData>();
			network.GetNews(list => { news = list; answered = true; });
			h.Run(() => answered);
			Assert.Empty(news);
			// A denied news request also ends empty and tries no username re-login.
			Assert.DoesNotContain("login-username", h.Log().Substring(mark));

			// A wrong password is kept out of the error report, and a re-login with it ends in the denied reply.
			network.Login("editor", "guess-123", (msg, profile) => login = msg);
			h.Run(() => login == "invalid_user");
			Assert.DoesNotContain("guess-123", AnalyticsManager.data[AParam.value_error]);
			answered = false;
			network.GetBooks(list => { books = list; answered = true; });
			h.Run(() => answered);
			// With the wrong password stored, the retry after the denied reply still ends in an
			// empty book list.
			Assert.Empty(books);
		}
	}
}
