/*
 * Covers buying from the shop, offers, subscriptions, phone sign-up and daily rewards in the
 * harness. StoreBilling.Paying decides whether the store payment in the harness succeeds. The
 * harness log records store calls and sent analytics events, which Sent and the log assertions
 * match. ShopRuleTests checks ShopItemData's kind and place flags and ShopModel's choice of offers
 * and packs from a fixed list. It also checks which offer, pack or shop tab Popup_LowCurrency
 * leads to for different shortfalls and subscription states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Book;
using TelreTro;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static bool Sent(Harness h, string aevent)
	{
		// The trailing space makes the event name match as a whole word in the log line, so
		// "purchase_failed" does not also match a longer name that starts with it.
		return h.Log().Contains("Adjust sent: " + aevent + " ");
	}

	/// <summary>Opens the shop and taps its big gem pack (the shop lists the packs biggest first).</summary>
	static void TapGemPack(Harness h)
	{
		h.Do("tap State_Vitrine.OnGemLabelClick");
		h.Run(() => h.Find<Popup_Shop>() != null);
		// The pack at position 4 is the one the paid test checks: it takes gems from 20 to 240, so
		// it adds 220.
		h.Do("tap UiShopItemPresenter#4.OnClick");
		h.Run(() => h.game.CurrentPopup is Popup_Purchase);
		h.Do("tap UiPurchaseProviderItem.purchaseButton");
	}

	[Fact]
	public void ShopPurchaseOnTheUnpaidStoreFailsAndGrantsNothing()
	{
		using (var h = new Harness().ToClearShelf())
		{
			TapGemPack(h);
			h.Run(() => Sent(h, "purchase_failed"));
			Assert.Contains("[Store] buy Bazaar Consumable gem_200: not paid", h.Log());
			Assert.IsType<Popup_Shop>(h.game.CurrentPopup);
			// A failed purchase sends purchase_failed, leaves the shop open and leaves the
			// server's 20 gems unchanged.
			Assert.Equal(20, h.ServerProfile().Gems);

			// With no special offer, a tap on the empty banner does nothing.
			h.game.shopModel.Setup(h.game.shopModel.shopItems.FindAll(x => !x.IsSpecialOffer));
			h.game.ClosePopup(true);
			h.Run(() => h.Find<Popup_Shop>() == null);
			h.Do("tap State_Vitrine.OnGemLabelClick");
			h.Run(() => h.Find<Popup_Shop>() != null);
			h.Find<Popup_Shop>().keyBaner.OnClick();
			h.Wait(0.5f);
			Assert.IsType<Popup_Shop>(h.game.CurrentPopup);
		}
	}

	[Fact]
	public void ShopPurchasePaidIsConfirmedByTheServerAndCounted()
	{
		using (var h = new Harness().ToClearShelf())
		{
			StoreBilling.Paying = true;
			TapGemPack(h);
			h.Run(() => h.game.CurrentPopup is Popup_Purchased);
			var counter = h.Find<Popup_Purchased>();
			Assert.Equal("20", counter.gemLabel.target.text);
			// The purchased popup starts from the old 20 and counts up to 240. The store purchase
			// is then consumed, as the log shows.
			h.Run(() => counter.gemLabel.target.text == "240");
			Assert.Equal(240, BookManager.profile.Gems);
			Assert.Equal(240, h.ServerProfile().Gems);
			Assert.True(Sent(h, "purchase_success"));
			Assert.Contains("[Store] consume Bazaar", h.Log());
		}
	}

	[Fact]
	public void StartUpCheckSendsTheStoreSubscriptionToTheServer()
	{
		using (var h = new Harness())
		{
			// Paying is set before ToShelf so the start-up subscription check finds a paid store.
			// The profile then holds the subscription, its sku and provider, and the server has it
			// too.
			StoreBilling.Paying = true;
			h.ToShelf();
			Assert.True(h.game.profile.subscription);
			Assert.Equal("sub_monthly", h.game.profile.subscriptionSku);
			Assert.Equal(PurchaseProvider.Charkhoone, h.game.profile.subscriptionProvider);
			Assert.True(h.ServerProfile().subscription);
		}
	}

	[Fact]
	public void ShopSubscribesThenUnsubscribes()
	{
		using (var h = new Harness().ToClearShelf())
		{
			StoreBilling.Paying = true;
			h.Do("tap State_Vitrine.OnGemLabelClick");
			h.Run(() => h.Find<Popup_Shop>() != null);
			h.Do("tap UiShopItemPresenter#1.OnClick");
			h.Run(() => h.game.CurrentPopup is Popup_Purchase);
			// The subscription item is bought through the second provider entry. The reopened shop
			// then hides its subscription view, and tapping the item again cancels the
			// subscription locally and on the server.
			h.Do("tap UiPurchaseProviderItem#2.purchaseButton");
			h.Run(() => h.game.CurrentPopup == null);
			Assert.True(BookManager.profile.subscription);
			Assert.Equal(PurchaseProvider.Charkhoone, BookManager.profile.subscriptionProvider);

			h.Do("tap State_Vitrine.OnGemLabelClick");
			h.Run(() => h.Find<Popup_Shop>() != null);
			Assert.False(h.Find<Popup_Shop>().subscription.gameObject.activeSelf);
			h.Do("tap UiShopItemPresenter#1.OnClick");
			h.Run(() => h.game.CurrentPopup == null);
			Assert.False(BookManager.profile.subscription);
			Assert.False(h.ServerProfile().subscription);
		}
	}

	[Fact]
	public void CharkhoonehStartOpensTheCharKhonePopupUntilTheStorePays()
	{
		using (var h = new Harness(Network.Market.Charkhooneh).ToShelf())
		{
			h.Run(() => h.game.CurrentPopup is Popup_CharKhone);
			h.Wait(0.1f);
			h.Do("tap Popup_CharKhone.OnSubscribe");
			h.Run(() => h.Log().Contains("sub_monthly: not paid"));
			// An unpaid subscribe only logs "not paid", and 2 s later the popup is still open, so
			// it only closes through OnClose.
			h.Wait(2);
			Assert.IsType<Popup_CharKhone>(h.game.CurrentPopup);
			h.Do("tap Popup_CharKhone.OnClose");
			Assert.False(h.game.CurrentPopup is Popup_CharKhone);

			// Restart keeps the harness server, so after a paid subscribe a later start skips this
			// popup and shows the tutorial with the subscription kept.
			h.Restart().ToShelf().Run(() => h.game.CurrentPopup is Popup_CharKhone);
			h.Wait(0.1f);
			StoreBilling.Paying = true;
			h.Do("tap Popup_CharKhone.OnSubscribe");
			h.Run(() => !(h.game.CurrentPopup is Popup_CharKhone));
			Assert.True(BookManager.profile.subscription);
			Assert.True(h.ServerProfile().subscription);

			h.Restart().ToShelf().Run(() => h.game.CurrentPopup is Popup_Tutorial);
			Assert.True(h.game.profile.subscription);
		}
	}

	[Fact]
	public void HamrahVasSignUpBySmsCodeThenUnsubscribe()
	{
		using (var h = new Harness(Network.Market.HamrahVas).ToShelf())
		{
			h.Run(() => h.game.CurrentPopup is State_Login);
			h.Do("type State_Login.inputPhone 989121234567");
			h.Do("tap State_Login.OnSendPhone");
			var sms = new Regex(@"HamrahVas SMS to 989121234567: code (\d+)");
			h.Run(() => sms.IsMatch(h.Log()));
			// The code is read back from the logged SMS text through the regex's first group and
			// typed in.
			h.Do("type State_Login.inputCode " + sms.Match(h.Log()).Groups[1].Value);
			h.Do("tap State_Login.OnSendCode");
			h.Run(() => !(h.game.CurrentPopup is State_Login));
			Assert.True(h.game.profile.subscription);
			// Signing up by SMS code leaves the wallet at 30 gems and 4 keys and survives a
			// restart. Unsubscribing from the profile returns to the login screen and clears it on
			// the server.
			Assert.Equal(new[] { 30, 4 }, BookManager.profile.wallet);
			h.Restart().ToClearShelf();
			Assert.True(h.game.profile.subscription);

			h.Do("tap State_Vitrine.OnLogoClick");
			h.Run(() => h.game.CurrentPopup is Popup_Profile);
			h.Do("tap Popup_Profile.OnUnsubscription");
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			h.Run(() => h.game.CurrentPopup is State_Login);
			Assert.False(h.ServerProfile().subscription);
		}
	}

	[Fact]
	public void MainMenuOfferCountsDownAndSellsItsPack()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var card = h.Find<VitrinSpecialOffer>();
			// The card's countdown shows hours 23 with minutes and seconds each from 00 to 59.
			h.Run(() => Regex.IsMatch(card.timerLabel.target.text, @"^23:[0-5]\d:[0-5]\d$"));
			h.Do("tap VitrinSpecialOffer.OnClick");
			var offer = h.Find<Popup_SpecialOffer>();
			Assert.True(offer.gemItem.gameObject.activeSelf);
			Assert.Equal("30,000", offer.gemItem.discountedPrice.target.text);

			StoreBilling.Paying = true;
			h.Do("tap Popup_SpecialOffer.OnPurchase");
			h.Run(() => h.game.CurrentPopup is Popup_Purchase);
			h.Do("tap UiPurchaseProviderItem.purchaseButton");
			h.Run(() => h.game.CurrentPopup is Popup_Purchased);
			Assert.Null(h.Find<Popup_SpecialOffer>());
			// From the shelf's 20 gems and 3 keys, buying the offer leaves 120 and 13 on the
			// server, a gain of 100 gems and 10 keys.
			Assert.Equal(new[] { 120, 13 }, h.ServerProfile().wallet);
		}
	}

	[Fact]
	public void LowCurrencyOnAChapterOffersThePackThenTheShop()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var items = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<VitrineItem>(false)).ToList();
			// Item tap commands are counted over the active VitrineItem objects in root order, so
			// the command uses book 2's index plus one.
			h.Do("tap VitrineItem#" + (items.FindIndex(x => x.data.id == 2) + 1) + ".OnClick");
			h.Run(() => h.game.CurrentPopup is Popup_VitrineInfo);
			h.Do("tap Popup_VitrineInfo.OnStartStory");
			h.Run(() => h.game.CurrentPopup is Popup_SpecialOffer);
			Assert.Equal("offer_low_gems", LowCurrencyOffer(h));

			h.Do("back");
			h.Run(() => h.game.CurrentPopup is Popup_Shop);
			h.Wait(0.1f);
			// Backing out of the low-gems offer leads to the shop with only its gem tab active.
			Assert.True(h.Find<Popup_Shop>().tabs[0].activeSelf);
			Assert.False(h.Find<Popup_Shop>().tabs[1].activeSelf);
		}
	}

	static string LowCurrencyOffer(Harness h)
	{
		// The sku of the shop item whose id is the last low-currency offer shown, or null when
		// none matches.
		return h.game.shopModel.shopItems.Find(x => x.id == h.game.shopModel.LastSpecialOfferInLowCurrency)?.sku;
	}

	[Fact]
	public void DailyRewardClaimPaysTheDayAndMarksItClaimed()
	{
		using (var h = new Harness().ToShelf())
		{
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			h.Do("tap Popup_Tutorial.Exit");
			h.Run(() => h.Find<DailyRewardItem>() != null);
			var day = h.Find<DailyRewardItem>();
			Assert.Equal(DailyRewardData.Status.Ready, day.data.status);
			h.Do("tap DailyRewardItem.OnClaim");
			h.Run(() => h.game.CurrentPopup is Popup_Purchased);
			Assert.Equal(DailyRewardData.Status.Claimed, day.data.status);
			// The claim marks the day Claimed, adds 5 gems to the 20 and 3 on the server, and
			// clears dailyLoginRewardReady.
			Assert.Equal(new[] { 25, 3 }, h.ServerProfile().wallet);
			Assert.False(BookManager.profile.dailyLoginRewardReady);

			// The server's base call shows the days of the last player: a fresh one must be last for the next game.
			ProfileData fresh = null;
			h.game.network.Login("fresh-" + Guid.NewGuid().ToString("N"), p => fresh = p);
			h.Run(() => fresh != null);
		}
	}
}

public class ShopRuleTests
{
	/// <summary>
	/// Display positions are flags, and the list below combines them with |.
	/// </summary>
	const ShopItemData.DisplayPosition Shop = ShopItemData.DisplayPosition.Shop, Main = ShopItemData.DisplayPosition.Main,
		Offer = ShopItemData.DisplayPosition.SpecialOffer, Low = ShopItemData.DisplayPosition.LowCurrency;

	static ShopItemData Item(long id, string picture, ShopItemData.DisplayPosition position, int gem = 0, int bonusGem = 0, int key = 0, int bonusKey = 0,
		ShopItemData.PurchaseType type = ShopItemData.PurchaseType.Purchase, int price = 0)
	{
		// The key and bonusKey arguments go into the gold and bonusGold fields.
		return new ShopItemData { id = id, picture = picture, position = position, gem = gem, bonusGem = bonusGem, gold = key, bonusGold = bonusKey, purchaseType = type, finalPrice = price };
	}

	[Theory]
	[InlineData("gem_small", 1, 1, true, false, false, true, false)]
	[InlineData("Gem_small", 1, 1, false, false, false, true, false)]
	[InlineData("gem_key", 1, 12, true, true, true, false, true)]
	[InlineData("gem_sub", 2, 15, false, false, false, false, false)]
	public void ItemKindComesFromPictureAndPlacesFromFlagsOfPurchasesOnly(string picture, int type, int position, bool gem, bool key, bool offer, bool shop, bool low)
	{
		var item = Item(1, picture, (ShopItemData.DisplayPosition)position, type: (ShopItemData.PurchaseType)type);
		Assert.Equal(new[] { gem, key, offer, shop, low }, new[] { item.IsGemPackage, item.IsKeyPackage, item.IsSpecialOffer, item.CanDisplayInShop, item.CanDisplayInLowCurrency });
	}

	[Fact]
	public void ShopModelPicksEachOfferByFlagsKindAndAmounts()
	{
		var model = new ShopModel().Setup(new List<ShopItemData>
		{
			Item(2, "gem_b", Shop | Low, gem: 200, bonusGem: 20),
			Item(1, "gem_a", Shop | Low, gem: 50),
			Item(4, "key_b", Shop | Low, key: 20, bonusKey: 2),
			Item(3, "key_a", Shop | Low, key: 5),
			Item(5, "gem_c", Main | Offer, gem: 100),
			Item(6, "offer", Main | Offer, gem: 100, key: 10),
			Item(7, "offer", Shop | Offer, gem: 300),
			Item(8, "offer", Shop | Offer, key: 30),
			Item(9, "key_low", Low | Offer, key: 10),
			Item(10, "gem_low", Low | Offer, gem: 60, type: ShopItemData.PurchaseType.Subscription),
			Item(11, "gem_low", Low | Offer, gem: 60),
			Item(12, "sub", Shop, type: ShopItemData.PurchaseType.Subscription, price: 100),
			Item(13, "sub", Shop, type: ShopItemData.PurchaseType.Subscription, price: 300),
			Item(14, "vas", Shop, type: ShopItemData.PurchaseType.Vas, price: 5)
		});
		// Per the model, these pick 7 and 8 among the shop offers, 6 over 5 for the main menu, 11
		// over the subscription-type 10 for low gems, and 13 over 12 for the subscription.
		Assert.Equal(new long[] { 7, 8, 6, 9, 11, 13, 14 }, new[] { model.SpecialOfferGemsForShop, model.SpecialOfferKeysForShop, model.SpecialOfferInMainMenu,
			model.SpecialOfferForLowCurrncyKey, model.SpecialOfferForLowCurrncyGem, model.SubscriptionItem, model.VasItem }.Select(x => x.id));
		// Gem and key packs come back in ascending order of amount, although the list has them the
		// other way round.
		Assert.Equal(new long[] { 1, 2 }, model.GetGemItemsForShop().Select(x => x.id));
		Assert.Equal(new long[] { 3, 4 }, model.GetKeyItemsForShop().Select(x => x.id));
		// Bonus amounts count toward the best offer. 5 keys need item 3 (5), and 21 need item 4
		// (20 + 2 = 22). 51 gems skip item 1 (50) for item 2 (200 + 20 = 220). Needs above the
		// largest pack, 23 keys or 221 gems, give null.
		Assert.Equal(3, model.BestOfferForUnlockBookByKey(5).id);
		Assert.Equal(4, model.BestOfferForUnlockBookByKey(21).id);
		Assert.Equal(2, model.BestOfferForUnlockBookByGem(51).id);
		Assert.Null(model.BestOfferForUnlockBookByKey(23));
		Assert.Null(model.BestOfferForUnlockBookByGem(221));
	}

	static string Shown(Harness h)
	{
		// The current popup is turned into one comparable string: the offer's sku, "shop" with the
		// start tab, or the sku of the pack whose title the low-currency popup shows.
		switch (h.game.CurrentPopup)
		{
			case Popup_SpecialOffer _: return h.game.shopModel.shopItems.Find(x => x.id == h.game.shopModel.LastSpecialOfferInLowCurrency).sku;
			case Popup_Shop _: return "shop " + Popup_Shop.startTabIndex;
			case Popup_LowCurrency low:
				var title = low.shopItemHolder.GetComponentInChildren<UiShopItemPresenter>().title.text;
				return h.game.shopModel.shopItems.Find(x => x.title == title).sku;
		}
		return null;
	}

	[Fact]
	public void LowCurrencyOffersByTheLargerShortfallAndFallsBackToTheShop()
	{
		// Each row gives the missing keys and gems, the subscription flag, the stored last offer
		// and the expected result. Without a subscription, the low offers appear, and a stored
		// offer of 35 or 61 missing gems falls back to shop tab 0. With a subscription, packs by
		// amount appear, and 23 missing keys, beyond every key pack, fall back to shop tab 1.
		var cases = new (int keys, int gems, bool subscribed, long lastOffer, string shown)[]
		{
			(0, 20, false, 0, "offer_low_gems"), (2, 0, false, 0, "offer_low_keys"), (2, 2, false, 0, "offer_low_gems"),
			(0, 20, false, 35, "shop 0"), (0, 61, false, 0, "shop 0"), (11, 0, false, 0, "shop 1"),
			(0, 61, true, 0, "gem_200"), (0, 20, true, 35, "gem_50"), (11, 0, true, 0, "key_20"), (23, 0, true, 0, "shop 1")
		};
		using (var h = new Harness().ToClearShelf())
		{
			foreach (var c in cases)
			{
				// Popups are cleared and the flags reset before every row so that the previous
				// row's popup cannot be the one checked.
				h.game.ClosePopup(true);
				h.Run(() => h.game.CurrentPopup == null);
				h.game.profile.subscription = c.subscribed;
				h.game.shopModel.LastSpecialOfferInLowCurrency = c.lastOffer;
				h.game.OpenPopup<Popup_LowCurrency>().Setup(null, c.keys, c.gems, VideoAdModel.AdReason.OpenChapter, _ => { });
				h.Wait(1);
				Assert.Equal(c.shown, Shown(h));
			}
		}
	}

	[Fact]
	public void MainOfferOutsideItsDiscountWindowGivesWayToTheSubscription()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var card = h.Find<VitrinSpecialOffer>();
			var offer = h.game.shopModel.SpecialOfferInMainMenu;
			var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (var window in new[] { (now + 60, now + 3600), (now - 3600, now - 1) })
			{
				h.game.ClosePopup(true);
				(offer.discountStartTime, offer.discountEndTime) = window;
				// Turning the card off and on again re-runs what it does on enable, so it reads
				// the new discount window.
				card.gameObject.SetActive(false);
				card.gameObject.SetActive(true);
				h.Wait(0.2f);
				Assert.False(card.timerLabel.gameObject.activeSelf);
				card.OnClick();
				// Outside its window, both before and after, the card hides its countdown and
				// opens the offer popup showing the subscription item.
				Assert.Equal(h.game.shopModel.SubscriptionItem.title, h.Find<Popup_SpecialOffer>().subscription.title.target.text);
			}
			h.game.profile.subscription = true;
			h.Wait(0.2f);
			// Once subscribed, the card hides itself; back inside its window, it shows the
			// countdown again.
			Assert.False(card.gameObject.activeSelf);

			// Back in its window, the offer shows its countdown again.
			(offer.discountStartTime, offer.discountEndTime) = (now - 60, now + 3600);
			card.gameObject.SetActive(true);
			h.Wait(0.2f);
			Assert.True(card.timerLabel.gameObject.activeSelf);
		}
	}

	[Fact]
	public void PurchaseChoiceAnswersNullOnBackAndEachCallerBacksOut()
	{
		using (var h = new Harness().ToClearShelf())
		{
			var answers = new List<PurchaseProviderData>();
			var choice = h.game.OpenPopup<Popup_Purchase>().Setup(11, answers.Add);
			// Two Back calls on the same popup give one null answer. Choosing the second provider
			// afterwards answers with marketId 6.
			choice.Back();
			choice.Back();
			h.Wait(0.1f);
			h.game.OpenPopup<Popup_Purchase>().Setup(11, answers.Add);
			h.Do("tap UiPurchaseProviderItem#2.purchaseButton");
			Assert.Equal(new int?[] { null, 6 }, answers.Select(x => x?.marketId));

			var closed = new List<bool>();
			h.game.OpenPopup<Popup_SpecialOffer>().Setup(h.game.shopModel.SpecialOfferInMainMenu).SetOnClose(closed.Add);
			h.Do("tap Popup_SpecialOffer.OnPurchase");
			h.Do("back");
			h.Run(() => h.game.CurrentPopup == null);
			// Backing out after tapping purchase on the special offer closes everything and calls
			// the close callback once, with false.
			Assert.Equal(new[] { false }, closed);

			h.Do("tap State_Vitrine.OnGemLabelClick");
			h.Run(() => h.Find<Popup_Shop>() != null);
			h.Do("tap UiShopItemPresenter#4.OnClick");
			h.Do("back");
			h.Wait(1);
			Assert.IsType<Popup_Shop>(h.game.CurrentPopup);
			// Backing out of a pack's provider choice keeps the shop open and never starts a store
			// purchase.
			Assert.DoesNotContain("[Store] buy", h.Log());
		}
	}
}
