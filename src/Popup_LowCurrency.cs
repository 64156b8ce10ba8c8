/*
 * Shown when the player lacks keys or gems for a story. Setup first tries a one-time special offer
 * for the larger shortfall. Otherwise SetupMyself shows the cheapest single pack and an ad slot,
 * or sends the player to the full shop. A purchase runs through Popup_Purchase, the payment
 * provider and a server confirmation, and callbackFunc receives true only when the server grants a
 * reward.
 */
using Book;
using System;
using UnityEngine;

public class Popup_LowCurrency : TelreTro.GameState
{
    public TelreTro.LocalText desc;
    public UiShopItemPresenter shopItemPrefab;
    public Transform shopItemHolder;
    public UiShopAdHolder adHolder;
    Action<bool> callbackFunc;


    public Popup_LowCurrency Setup(StoryModel viewdata, int reqKeys, int reqGems, VideoAdModel.AdReason adReason, Action<bool> callback)
    {
        // With no payment provider the popup closes at once, and the callback is neither stored
        // nor called.
        if (gameManager.purchaseSystem.providers.Count < 1)
        {
            Back();
            return this;
        }
        this.callbackFunc = callback;

        ShopItemData specialOffer = null;
        // The currency with the larger shortfall is checked, and ties go to gems. For example,
        // reqKeys 3 and reqGems 0 check the key offer, which is dropped if its TotalKey is below
        // 3.
        if (reqKeys > reqGems)
        {
            specialOffer = gameManager.shopModel.SpecialOfferForLowCurrncyKey;
            if (specialOffer != null)
                if (specialOffer.TotalKey < reqKeys) specialOffer = null;
        }
        else
        {
            specialOffer = gameManager.shopModel.SpecialOfferForLowCurrncyGem;
            if (specialOffer != null)
                if (specialOffer.TotalGem < reqGems) specialOffer = null;
        }

        // Recording the offer id means that on a decline the reopened popup sees the same id,
        // skips the offer and goes straight to SetupMyself.
        if(specialOffer != null && specialOffer.id != gameManager.shopModel.LastSpecialOfferInLowCurrency)
        {
            Back();
            gameManager.shopModel.LastSpecialOfferInLowCurrency = specialOffer.id;
            gameManager.OpenPopup<Popup_SpecialOffer>().Setup(specialOffer).SetOnClose(success =>
            {
                // Declining builds a fresh low-currency popup with the same arguments, and
                // accepting passes true straight to the original caller.
                if (!success)
                    gameManager.OpenPopup<Popup_LowCurrency>().Setup(viewdata, reqKeys, reqGems, adReason, callback);
                else
                    callback.Invoke(true);
            });

            return this;
        }

        return SetupMyself(viewdata, reqKeys, reqGems, adReason, callback);
    }
    Popup_LowCurrency SetupMyself(StoryModel viewdata, int reqKeys, int reqGems, VideoAdModel.AdReason adReason, Action<bool> callback)
    {
        //get the cheapest gem offer for unlock this
        ShopItemData bestOffer = null;
        // A pack is looked up only when no subscription item exists or the player already
        // subscribes. Otherwise bestOffer stays null and the shop opens instead. Keys take
        // priority whenever any are required.
        if (gameManager.shopModel.SubscriptionItem == null || gameManager.profile.subscription)
            bestOffer = reqKeys > 0 ? gameManager.shopModel.BestOfferForUnlockBookByKey(reqKeys) : gameManager.shopModel.BestOfferForUnlockBookByGem(reqGems);

        //there is no offer
        if (bestOffer == null)
        {
            Back();
            // Popup_Shop reads this static in its Start, so it must be set before opening. Tab 1
            // is chosen when keys are needed, tab 0 otherwise. The callback is not called on this
            // path.
            Popup_Shop.startTabIndex = reqKeys > 0 ? 1 : 0;
            gameManager.OpenPopup<Popup_Shop>();
            return this;
        }

        if (reqKeys > 0)
            desc.SetFormatedText(reqKeys, LocalizationService.Get(111043));
        else
            desc.SetFormatedText(reqGems, LocalizationService.Get(111042));

        // Only the single best pack is shown, and its click goes to OnItemClick.
        shopItemPrefab.Clone<UiShopItemPresenter>(shopItemHolder).Setup(bestOffer, OnItemClick);


        // The ad slot receives the same request so it can offer a rewarded video instead.
        adHolder.Setup(viewdata, reqKeys, reqGems, adReason, OnAdClicked);
        return this;
    }


    /// <summary>
    /// If the player backs out of choosing a provider, the popup closes and the caller gets false.
    /// </summary>
    void OnItemClick(ShopItemData item) => gameManager.OpenPopup<Popup_Purchase>().Setup(item.id, (providerData) =>
    {
        if (providerData == null)
        {
            Back();
            callbackFunc.Invoke(false);
            return;
        }

        AnalyticsManager.Set(AParam.item_name, item.sku);
        AnalyticsManager.SetPrice(AParam.price, item.finalPrice);
        AnalyticsManager.SetPrice(AParam.amount, item.finalPrice);
        // Balances are taken before paying so that Popup_Purchased can count up from them to the
        // server-updated values.
        var lastGems = Book.BookManager.profile.Gems;
        var lastkeys = Book.BookManager.profile.Keys;


        gameManager.purchaseSystem.Purchase(providerData.provider, item.IsSubscription ? PurchaseType.Subscription : PurchaseType.Consumable, item.sku, (success, msg) =>
        {
            // The popup closes as soon as the provider answers, success or not; later results go
            // only through callbackFunc.
            Back();
            if (!success)
            {
                AnalyticsManager.Send(AEvent.purchase_failed);
                callbackFunc.Invoke(false);
                return;
            }

            AnalyticsManager.Set(AParam.detail, msg);
            // The price is sent with the IRR currency code, and the provider message is passed in
            // two parameters.
            gameManager.network.ShopPurchased(providerData.marketId, item.id, item.finalPrice, "IRR", msg, msg, playerReward =>
            {
                if (playerReward != null)
                {
                    AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "low_currency");
                    AnalyticsManager.Send(AEvent.purchase_success);
                    AnalyticsManager.Send(AEvent.low_currency_shop_success);
                    // Consume runs only after the server has accepted the purchase.
                    gameManager.purchaseSystem.Consume();
                    gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, BookManager.profile.Gems, lastkeys, BookManager.profile.Keys);
                    callbackFunc.Invoke(success);
                }
                else
                {
                    AnalyticsManager.Send(AEvent.purchase_failed);
                    AnalyticsManager.Send(AEvent.low_currency_shop_failed);
                    callbackFunc.Invoke(false);
                }
            });
        });
    });

    void OnAdClicked(VideoAdConfig.Provider provider, bool success, string msg)
    {
        // A failed or skipped ad leaves the popup open. A finished ad closes it, and the result
        // depends on whether the server grants a reward.
        if (!success) return;
        Back();
        gameManager.network.AdVisited(provider, playerReward =>
        {
            if (playerReward != null)
                callbackFunc.Invoke(success);
            else
                callbackFunc.Invoke(false);
        });
    }
}
