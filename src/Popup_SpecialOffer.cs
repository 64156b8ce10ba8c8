/*
 * Shows one discounted pack or subscription. Setup activates the matching card and the description
 * dialog, and OnPurchase routes to DoPurchase or DoSubscribe. SetOnClose stores a callback that
 * gets true after a pack is confirmed by the server and false on Back or a cancelled provider
 * choice. PreClose hides the back button, plays the closing animations and returns the length of
 * the animator's clip.
 */
using Book;
using System;
using UnityEngine;
using TelreTro;

public class Popup_SpecialOffer : GameState
{
    ShopItemData data;
    Action<bool> callbackFunc;

    public UiSpecialOfferItem subscription;
    public UiSpecialOfferItem gemItem;
    public UiSpecialOfferItem keyItem;
    public DialogText tutorialDialog;
    public SimpleAnimation animator;
    public GameObject backButton;

    public Popup_SpecialOffer Setup(ShopItemData shopItem)
    {
        data = shopItem;
        // Each card's visibility follows its own flag. The Setup call picks the subscription card,
        // then the gem card, and otherwise the key card.
        subscription.gameObject.SetActive(data.IsSubscription);
        gemItem.gameObject.SetActive(data.IsGemPackage);
        keyItem.gameObject.SetActive(data.IsKeyPackage);

        if (data.IsSubscription)
            subscription.Setup(data);
        else if (data.IsGemPackage)
            gemItem.Setup(data);
        else
            keyItem.Setup(data);

        tutorialDialog.SetText(data.description);
        return this;
    }

    /// <summary>
    /// The callback must be set after Setup and stays null until then, hence the ?. calls;
    /// Popup_LowCurrency chains both calls.
    /// </summary>
    public void SetOnClose(Action<bool> callback)
    {
        callbackFunc = callback;
    }

    public void OnPurchase()
    {
        if (data.IsSubscription)
            DoSubscribe();
        else
            DoPurchase();
    }

    void DoPurchase() => gameManager.OpenPopup<Popup_Purchase>().Setup(data.id, (providerData) =>
    {
        // base.Back is used rather than the override so the callback is not called twice with
        // false.
        if (providerData == null)
        {
            base.Back();
            callbackFunc?.Invoke(false);
            return;
        }

        AnalyticsManager.Set(AParam.item_name, data.sku);
        AnalyticsManager.SetPrice(AParam.price, data.finalPrice);
        AnalyticsManager.SetPrice(AParam.amount, data.finalPrice);

        gameManager.purchaseSystem.Purchase(providerData.provider, data.IsSubscription ? PurchaseType.Subscription : PurchaseType.Consumable, data.sku, (success, msg) =>
        {

            // If payment fails the popup stays open and the callback is not called.
            if (!success)
            {
                AnalyticsManager.Send(AEvent.purchase_failed);
                return;
            }

            AnalyticsManager.Set(AParam.detail, msg);
            var lastGems = Book.BookManager.profile.Gems;
            var lastkeys = Book.BookManager.profile.Keys;
            gameManager.network.ShopPurchased(providerData.marketId, data.id, data.finalPrice, "IRR", msg, msg, playerReward =>
            {
                if (playerReward != null)
                {
                    AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "special_offer");
                    AnalyticsManager.Send(AEvent.purchase_success);
                    gameManager.purchaseSystem.Consume();
                    // base.Back again bypasses the override's false report, so the callback gets
                    // only true.
                    base.Back();
                    gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, BookManager.profile.Gems, lastkeys, BookManager.profile.Keys);
                    callbackFunc?.Invoke(true);
                }
                else
                {
                    AnalyticsManager.Send(AEvent.purchase_failed);
                }
            });
        });
    });
    /// <summary>
    /// The subscription path ends with base.Back and never calls the callback.
    /// </summary>
    void DoSubscribe() => gameManager.OpenPopup<Popup_Purchase>().Setup(data.id, (providerData) =>
    {
        if (providerData == null) return;

        gameManager.purchaseSystem.Purchase(providerData.provider, PurchaseType.Subscription, data.sku, (success, token) =>
        {
            if (!success) return;

            gameManager.network.Subscribe(providerData.marketId, data.id, data.finalPrice, "IRR", token, done =>
            {
                if (!done) return;
                // Login completes on its own callback, and the popup closes right away without
                // waiting for the profile to be replaced.
                gameManager.network.Login(Core.DeviceId, resProfile =>
                {
                    BookManager.profile = resProfile;
                });

                base.Back();
            });
        });
    });

    public override float PreClose()
    {
        backButton.SetActive(false);
        tutorialDialog.GetComponent<SimpleAnimation>().PlayById(1);
        // Both animations play their entry with id 1.
        return animator.PlayById(1).clip.length;
    }
    /// <summary>
    /// Any dismissal reports false; Popup_LowCurrency reopens itself in response.
    /// </summary>
    public override void Back()
    {
        base.Back();
        callbackFunc?.Invoke(false);
    }

    /// <summary>
    /// Console command that opens the main-menu offer or, when none exists, a sample pack built
    /// from the given gem and key counts.
    /// </summary>
    [Console("Test", "SpecialOffer")]
    public static void TestSpecialOffer(int gems, int keys)
    {
        var data = gameManager.shopModel.SpecialOfferInMainMenu;
        if (data == null)
            data = new ShopItemData() { title = "Hello", description = "Here is an special offer just for you to be ready to unlock books and chapters!", label = "Special Offer", gem = gems, gold = keys, mainPrice = 55000, finalPrice = 35000, picture = "gem" };

        gameManager.OpenPopup<Popup_SpecialOffer>().Setup(data);
    }
}
