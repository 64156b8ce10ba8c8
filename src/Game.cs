/*
 * Starts the app and sends the player into it. Awake sets the frame rate, sleep and logging
 * options. Start then chains four network callbacks: base data, login, news and purchase
 * initialization. After those come a subscription check and PostLogin. Each step runs inside the
 * previous step's callback, so BookManager's config, books and profile are filled in before
 * anything reads them. A null base-data reply ends the chain with no state opened. The other
 * public methods serve other screens: paying for story items, sharing, and the rate-us prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelreTro;
using System;
using Book;
using System.Linq;
using TelreTro.Console;

public class Game : GameManager
{
	[Serializable] public class Defaults
	{
		public Sprite gemSprite;
		public Sprite keySprite;
		public Material[] characterEffects;
		public Material[] backgroundEffects;
	}

	[Serializable] public class Tutorials
	{
		public TutorialConfig intro;
		public TutorialConfig vitrinInfo;
		public TutorialConfig cancelStory;
		public TutorialConfig comingSoon;
	}

	[Space(10)] public Network network;
	public PurchaseSystem purchaseSystem;
	public VideoAdManager videoAdManager;
	public ShopModel shopModel = new ShopModel();
	public Defaults defaults = new Defaults();
	public Tutorials tutorials = new Tutorials();

	/// <summary>
	/// Both properties forward to BookManager's static state, which Start fills in from the network
	/// replies, so they should not be read before that chain has run.
	/// </summary>
	public ProfileData profile { get { return BookManager.profile; } }
	public Config config { get { return BookManager.config; } }

	private void Awake()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		TouchScreenKeyboard.hideInput = true;
		TelreTro.Console.Logger.Enabled = LocalSettings.DisplayConsole;
		LocalPushModel.Initialize();
		// The lambda reads network.address each time the info text is built, not once at Awake.
		Info.OnDisplayInfo += (str) => { return "ver: " + Application.version + " net: " + network.address + "\nid: " + Info.DisplayDeviceID; };
	}

	void Start()
	{
		AnalyticsManager.Send(AEvent.app_open);

		// Base data comes first because its config supplies the CDN prefix for image URLs and its
		// provider list feeds purchase initialization further down.
		network.GetBaseItem((baseData) =>
		{
			if (baseData == null)
			{
				//error
				return;
			}

			BookManager.config = baseData.config;
			BookManager.genres = baseData.genres;
			BookManager.audiences = baseData.audience;
			BookManager.dailyRewards = baseData.dailyLoginRewardInfos;
			foreach(var b in baseData.books)
			{
				// Image URLs are the CDN address plus a fixed path per book, e.g. book id 7 gives
				// cdnAddress + "bookImages/7/cover.png".
				b.ImageThumbnailUri = baseData.config.cdnAddress + "bookImages/" + b.id + "/cover.png";
				b.ImagePreviewUri = baseData.config.cdnAddress + "bookImages/" + b.id + "/preview.jpg";
				b.ImageLoadingUri = baseData.config.cdnAddress + "bookImages/" + b.id + "/loading.jpg";
				b.ImageBannerUri = baseData.config.cdnAddress + "bookImages/" + b.id + "/banner.jpg";
				b.chapters.RemoveAll(x => x.IsDeleted);
			}

			network.Login(Core.DeviceId, (profileData) =>
			{
				BookManager.Setup(baseData.books, baseData.shelves, profileData);

				network.GetNews((news) =>
				{
					BookManager.news = news;

					//load shop data
					shopModel.Setup(BookManager.profile.shopItems);

					// The purchase result flags are ignored: once this callback fires, the
					// subscription check and PostLogin run whatever the initialization outcome
					// was.
					purchaseSystem.Initialize(baseData.purchaseProviders, BookManager.profile.shopItems.Select(item => item.sku).ToList(), (bool purchaseSuccess, string PurchaseMsg) =>
					{
						CheckPlayerSubscription(() =>
						{
							PostLogin();
						});
					});
				});
			});
		});
	}

	/// <summary>
	/// Runs at the end of the startup chain. It marks every chapter with profile progress as seen,
	/// hooks screen tracking onto state changes and opens the vitrine. It then adds popups to
	/// PopupQueue, with a first argument of 0 for sign-up and tutorial and 0.2 for news, daily
	/// reward and nickname.
	/// </summary>
	public void PostLogin()
	{
		//last viewed chapters
		foreach (ChapterProgress progress in BookManager.profile.chapterProgress)
			BookManager.SetChapterUnseen(progress.chapterId, false);

		OnOpenState += (state) => GoogleAnalytics.changeScreen(state.name);
		OnBackButton += (state) => GoogleAnalytics.changeScreen(state.name);
		OpenState<State_Vitrine>();

		// On the HamrahVas market a non-subscribed user gets the phone sign-up queued first, with
		// delay 0; on the Charkhooneh market, the Charkhoone subscription.
		if (network.market == Network.Market.HamrahVas && BookManager.profile.IsSubscribed == false)
			PopupQueue.Add(0, () =>
			{
				OpenPopup<State_Login>();
			});
		if (network.market == Network.Market.Charkhooneh && BookManager.profile.IsSubscribed == false)
			PopupQueue.Add(0, () =>
			{
				OpenPopup<Popup_CharKhone>();
			});

		//tutorial
		if (LocalSettings.Logins < 2 && BookManager.profile.chapterProgress.Count < 1)
			PopupQueue.Add(0, () =>
			{
				// Logins only increases on the else branch. A player with no chapter progress and
				// fewer than two logins therefore gets the intro tutorial on every launch until
				// some progress exists.
				TutorialModel.Display(tutorials.intro);
			});
		else
			LocalSettings.Logins++;

		//latest news
		if (LocalSettings.Logins > 1 && BookManager.news.Count > 0)
		{
			// The comparer y.id - x.id sorts the news list newest first.
			BookManager.news.Sort((x, y) => y.id - x.id);
			NewsData latest = BookManager.news.FindMax(x => x.id);

			// The stored id is updated before the popup is queued, so each newer item shows once,
			// e.g. stored 5 and latest 7 shows the popup and stores 7. This block only runs when
			// Logins is above 1.
			if (latest != null && latest.id > LocalSettings.LatestNewsId)
			{
				LocalSettings.LatestNewsId = latest.id;
				PopupQueue.Add(0.2f, () =>
				{
					OpenPopup<Popup_News>();
				});
			}
		}

		//daily rewards
		if (BookManager.dailyRewards.Count > 0 && BookManager.profile.dailyLoginRewardReady)
			PopupQueue.Add(0.2f, () =>
			{
				OpenPopup<Popup_DailyReward>();
			});

		//update profile
		if (MonoEx.IsNullOrEmpty(BookManager.profile.nickName))
			PopupQueue.Add(0.2f, () =>
			{
				OpenPopup<Popup_ConfirmBox>().Setup(111057, false, (yes) =>
				{
					OpenPopup<Popup_Profile>();
				});
			});
	}

	//subscription checker
	public void CheckPlayerSubscription(System.Action nextTask)
	{
		// The store query only runs when purchaseSystem has a provider matching the checked enum
		// value. Otherwise nextTask runs at once and the profile's subscription fields keep the
		// values from login.
		PurchaseProviderData provider = purchaseSystem.providers.Find(x => x.provider == PurchaseProvider.Charkhoone);

		if (provider != null)
			StartCoroutine(DoCheckPlayerSubscription(provider, nextTask));
		else
			nextTask.Invoke();
	}

	/// <summary>
	/// Queries each subscription SKU in turn, waiting for each reply before the next, and stops
	/// after the first one reported subscribed. If the result differs from the profile's flag, it
	/// tells the server (subscribe with that item's price and token, or unsubscribe) and waits. It
	/// then overwrites the local subscription fields and calls nextTask.
	/// </summary>
	IEnumerator DoCheckPlayerSubscription(PurchaseProviderData provider, System.Action nextTask)
	{
		bool subscribed = false;
		string subtoken = string.Empty;
		PurchaseProviderData subprovider = null;
		ShopItemData subdata = null;

		Debug.Log("Query inventory for " + provider.provider);
		var subItems = shopModel.GetSubscriptionItems();
		foreach(var subitem in subItems)
		{
			if (subscribed)
				break;

			bool waitForNetwork = true;
			Base.gameManager.purchaseSystem.QueryInventory(provider.provider, subitem.sku, (ressubscribed, restoken) =>
			{
				subscribed = ressubscribed;
				subtoken = restoken;
				// subdata and subprovider are set on every reply, subscribed or not, which is why
				// the later uses also test subscribed.
				subdata = subitem;
				subprovider = provider;
				waitForNetwork = false;
			});

			// WaitWhile checks the flag each frame; if a reply never arrives, nextTask and
			// therefore PostLogin are never reached.
			yield return new WaitWhile(() => waitForNetwork);
		}

		Debug.Log("Query inventory finished!");

		//is subscription state changed?
		if (Base.gameManager.profile.subscription != subscribed)
		{
			Debug.Log("Subscription Changed!\nSyncing with server...");

			bool waitForNetwork = true;
			if (subscribed && subdata != null)
				Base.gameManager.network.Subscribe(subprovider.marketId, subdata.id, subdata.finalPrice, "IRR", subtoken, (res) => waitForNetwork = false);
			else
				Base.gameManager.network.Unsubscribe(0, (res) => waitForNetwork = false);

			yield return new WaitWhile(() => waitForNetwork);
		}

		Debug.Log("Update profile subscription state...");
		Base.gameManager.profile.subscription = subscribed;
		Base.gameManager.profile.subscriptionToken = subtoken;
		// With no active subscription the SKU becomes empty and the provider becomes
		// PurchaseProvider.Null.
		Base.gameManager.profile.subscriptionSku = subscribed && subdata != null ? subdata.sku : string.Empty;
		Base.gameManager.profile.subscriptionProvider = subscribed && subprovider != null ? subprovider.provider : PurchaseProvider.Null;

		Debug.Log("Calling next task...");
		nextTask.Invoke();
	}

	/// <summary>
	/// Gates a story item behind its gem price. A price of 0 or less calls callback at once. With
	/// enough gems the item is bought over the network, and callback runs only on success. With too
	/// few gems the low-currency popup opens with the shortfall, e.g. price 30 with 12 gems passes
	/// 18, and callback is not called.
	/// </summary>
	public void VerifyChapterItemSku(StoryModel story, string sku, System.Action callback)
	{
		int price = story.GetItemPrice(sku);
		AnalyticsManager.Set(AParam.value_story_item, sku);

		if (price > 0)
		{
			if (BookManager.profile.Gems >= price)
			{
				BookItem item = story.GetItemData(sku);
				AnalyticsManager.Set(AParam.value_item_name, item.sku);
				network.BuyChapterItem(item.id, (success, msg) =>
				{
					if (success)
					{
						AnalyticsManager.Send(AEvent.story_shop_item_success);
						callback();
					}
					else
					{
						AnalyticsManager.Send(AEvent.story_shop_item_failed);
					}
				});
			}
			else
			{
				OpenPopup<Popup_LowCurrency>().Setup(story, 0, price - BookManager.profile.Gems, VideoAdModel.AdReason.OpenChoice, (success) =>
				{

				});
			}
		}
		else
		{
			callback();
		}
	}

	/// <summary>
	/// The book argument is unused; the text matches ShareInvitaion but uses the profile's own
	/// invitation code.
	/// </summary>
	public void ShareInGame(BookData book)
	{
		string text = string.Format(LocalizationService.Get(111064), Application.productName, profile.invitationCode, config.socialShareLink);
		SocialAndSharing.ShareText(text, LocalizationService.Get(111041));
	}

	public void ShareInvitaion(string invCode)
	{
		string text = string.Format(LocalizationService.Get(111064), Application.productName, invCode, config.socialShareLink);
		SocialAndSharing.ShareText(text, LocalizationService.Get(111041));
	}

	/// <summary>
	/// The prompt only appears while CanRateUs is set. Yes keeps it set and opens the rate link, no
	/// clears it so the prompt is not offered again. The callback gets the answer, or false when no
	/// prompt is shown.
	/// </summary>
	public void CheckAndRateUs(Action<bool> callback)
	{
		if (LocalSettings.CanRateUs)
			OpenPopup<Popup_ConfirmBox>().Setup(111055, true, (yes) =>
			{
				if (yes)
				{
					LocalSettings.CanRateUs = true;
					SocialAndSharing.RateUs(null, Base.gameManager.config.rateUsLink);
				}
				else
				{
					LocalSettings.CanRateUs = false;
				}
				callback(yes);
			});
		else
			callback(false);
	}

	void OnApplicationQuit()
	{
		// On quit, a local notification is scheduled from the last opened book.
		LocalPushModel.ScheduleNotification(StoryModel.LastBook);
	}

	void OnApplicationPause(bool pause)
	{
		if (pause) AnalyticsManager.Send(AEvent.app_minimize);
	}
}
