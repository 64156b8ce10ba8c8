/*
 * The full shop. Start fills a gem tab and a key tab with packs, sets up the subscription and
 * banner slots, opens the tab named by startTabIndex, then refreshes the balance labels once a
 * second while the coroutine runs. Clicks on packs and banners share PurchaseItem, which chains
 * Popup_Purchase, the payment provider and the server's ShopPurchased call before showing
 * Popup_Purchased. OnSubscribe toggles the subscription through the provider and the server, then
 * logs in again to replace the profile.
 */
using Book;
using TelreTro;
using System.Collections;
using UnityEngine;

public class Popup_Shop : GameState
{
    /// <summary>
    /// The static keeps its value between openings. Popup_LowCurrency sets it, and nothing here
    /// resets it, so a later opening reuses the last tab chosen.
    /// </summary>
    public static int startTabIndex = 0;
    public LocalText playerGems;
    public LocalText playerKeys;
    public UiShopItemPresenter shopItemPrefab;
    public UiShopItemPresenter subscription;
    public UiShopItemPresenter unsubscription;
    public UiShopItemPresenter gemBaner;
    public UiShopItemPresenter keyBaner;
    public UnityEngine.UI.ScrollRect gemScroller;
    public UnityEngine.UI.ScrollRect keyScroller;
    public GameObject[] tabs;



    IEnumerator Start()
    {
        var gemList = gameManager.shopModel.GetGemItemsForShop();
        var keyList = gameManager.shopModel.GetKeyItemsForShop();

        // The shop closes immediately if either list is empty or no payment provider exists.
        if (gemList.Count < 1 || keyList.Count < 1 || gameManager.purchaseSystem.providers.Count < 1)
        {
            Back();
            yield break;
        }

        // Packs are added in the reverse of the model's order.
        gemList.Reverse();
        foreach (var item in gemList)
            shopItemPrefab.Clone<UiShopItemPresenter>(gemScroller.content).Setup(item, OnItemClick);

        keyList.Reverse();
        foreach (var item in keyList)
            shopItemPrefab.Clone<UiShopItemPresenter>(keyScroller.content).Setup(item, OnItemClick);

        // Both slots get the same item and handler, and their visibility decides which one is
        // used: subscribe when not subscribed, unsubscribe when subscribed, neither when no item
        // exists. A null item leaves a slot unset.
        subscription.Setup(gameManager.shopModel.SubscriptionItem, OnSubscribe);
        unsubscription.Setup(gameManager.shopModel.SubscriptionItem, OnSubscribe);
        subscription.gameObject.SetActive(gameManager.shopModel.SubscriptionItem != null && !gameManager.profile.subscription);
        unsubscription.gameObject.SetActive(gameManager.shopModel.SubscriptionItem != null && gameManager.profile.subscription);

        gemBaner.Setup(gameManager.shopModel.SpecialOfferGemsForShop, OnBannerClick);
        keyBaner.Setup(gameManager.shopModel.SpecialOfferKeysForShop, OnBannerClick);

        // Exactly one tab is active, matching startTabIndex; an out-of-range index leaves every
        // tab hidden.
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].SetActive(i == startTabIndex);

        AnalyticsManager.Send(AEvent.shop_open);

        WaitForSeconds waitForOneSecond = new WaitForSeconds(1);
        // Polling keeps the counts current after purchases made from this or stacked popups.
        while (true)
        {
            playerGems.SetText(Book.BookManager.profile.Gems.ToString());
            playerKeys.SetText(Book.BookManager.profile.Keys.ToString());
            yield return waitForOneSecond;
        }
    }


    /// <summary>
    /// Banners and packs follow the same purchase flow; the flag is not read in PurchaseItem.
    /// </summary>
    void OnBannerClick(ShopItemData item) => PurchaseItem(item, true);


    void OnItemClick(ShopItemData item) => PurchaseItem(item, false);
    void PurchaseItem(ShopItemData item, bool banner)
    {
        gameManager.OpenPopup<Popup_Purchase>().Setup(item.id, (providerData) =>
        {
            // Backing out of provider selection does nothing, and the shop stays open.
            if (providerData == null) return;

            AnalyticsManager.Set(AParam.item_name, item.sku);
            AnalyticsManager.SetPrice(AParam.price, item.finalPrice);
            AnalyticsManager.SetPrice(AParam.amount, item.finalPrice);

            gameManager.purchaseSystem.Purchase(providerData.provider, item.IsSubscription ? PurchaseType.Subscription : PurchaseType.Consumable, item.sku, (success, msg) =>
            {

                if (!success)
                {
                    AnalyticsManager.Send(AEvent.purchase_failed);
                    return;
                }

                AnalyticsManager.Set(AParam.detail, msg);
                // Balances are taken after payment but before the server grants the pack, so
                // Popup_Purchased animates exactly the granted amounts.
                var lastGems = Book.BookManager.profile.Gems;
                var lastkeys = Book.BookManager.profile.Keys;
                gameManager.network.ShopPurchased(providerData.marketId, item.id, item.finalPrice, "IRR", msg, msg, playerReward =>
                {
                    if (playerReward != null)
                    {
                        AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "shop");
                        AnalyticsManager.Send(AEvent.purchase_success);
                        // Consume runs only after the server confirms; on any failure only an
                        // analytics event is sent.
                        gameManager.purchaseSystem.Consume();
                        gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, BookManager.profile.Gems, lastkeys, BookManager.profile.Keys);
                    }
                    else
                    {
                        AnalyticsManager.Send(AEvent.purchase_failed);
                    }
                });
            });
        });
    }
    public void OnTabClicked(int index)
    {
        // Shows only the tab at index and hides the rest.
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].SetActive(i == index);
    }
    public void OnBannerClick(int index)
    {

    }

    public void OnSubscribe(ShopItemData item)
    {
        // The action depends on the stored profile flag, not on which slot was clicked.
        var isSubscribed = gameManager.profile.subscription;

        if (isSubscribed)
        {
            // UnSubscribe
            gameManager.purchaseSystem.Unsubscribe(gameManager.profile.subscriptionProvider, gameManager.profile.subscriptionSku, gameManager.profile.subscriptionToken, success =>
            {
                if (!success) return;

                gameManager.network.Unsubscribe(0, done =>
                {
                    if (!done) return;
                    // The slots are swapped before the new login, and the profile is replaced
                    // before ClosePopup runs.
                    subscription.gameObject.SetActive(true);
                    unsubscription.gameObject.SetActive(false);
                    gameManager.network.Login(Core.DeviceId, resProfile =>
                    {
                        BookManager.profile = resProfile;
                        gameManager.ClosePopup();
                    });

                });
            });
        }
        else
        {
            //Subscribe
            gameManager.OpenPopup<Popup_Purchase>().Setup(item.id, providerData =>
            {
                if (providerData == null) return;

                // On success the provider's second value is a token, which is sent to the server's
                // Subscribe call.
                gameManager.purchaseSystem.Purchase(providerData.provider, PurchaseType.Subscription, item.sku, (success, token) =>
                  {
                      if (!success) return;

                      gameManager.network.Subscribe(providerData.marketId, item.id, item.finalPrice, "IRR", token, done =>
                        {
                            if (!done) return;
                            subscription.gameObject.SetActive(false);
                            unsubscription.gameObject.SetActive(true);
                            gameManager.network.Login(Core.DeviceId, resProfile =>
                            {
                                BookManager.profile = resProfile;
                                gameManager.ClosePopup();
                            });
                        });
                  });
            });
        }
    }
}
