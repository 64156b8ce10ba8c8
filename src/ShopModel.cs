/*
 * Holds the shop's item list and picks out the items used in special places. Setup must run before
 * the other methods, because it stores the list they filter. It caches each special offer as the
 * first match in list order, or null when none matches. It also caches a subscription item and an
 * IsVas item, each chosen with FindMax over finalPrice. The getter methods filter the stored list
 * again on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ShopModel
{
    public List<ShopItemData> shopItems;
    public long LastSpecialOfferInMainMenu;
    public long LastSpecialOfferInLowCurrency;

    public ShopItemData SpecialOfferInMainMenu { get; private set; }
    public ShopItemData SpecialOfferGemsForShop { get; private set; }
    public ShopItemData SpecialOfferKeysForShop { get; private set; }
    public ShopItemData SpecialOfferForLowCurrncyKey { get; private set; }
    public ShopItemData SpecialOfferForLowCurrncyGem { get; private set; }
    public ShopItemData SubscriptionItem { get; private set; }
    public ShopItemData VasItem { get; private set; }

    public ShopModel Setup(List<ShopItemData> items)
    {
        shopItems = items;

        // Find returns the first match, so when several items qualify, list order decides which
        // one becomes the offer.
        SpecialOfferGemsForShop = shopItems.Find(x => x.TotalGem > 0 && x.CanDisplayInShop && x.IsSpecialOffer);
        SpecialOfferKeysForShop = shopItems.Find(x => x.TotalKey > 0 && x.CanDisplayInShop && x.IsSpecialOffer);
        // The main menu offer must carry both gems and keys.
        SpecialOfferInMainMenu = shopItems.Find(x => x.TotalGem > 0 && x.TotalKey > 0 && x.CanDisplayInMain && x.IsSpecialOffer);
        SpecialOfferForLowCurrncyKey = shopItems.Find(x => x.IsKeyPackage && x.CanDisplayInLowCurrency && x.IsSpecialOffer);
        SpecialOfferForLowCurrncyGem = shopItems.Find(x => x.IsGemPackage && x.CanDisplayInLowCurrency && x.IsSpecialOffer);


        var subscriptionItems = shopItems.FindAll(x => x.IsSubscription);
        SubscriptionItem = MonoEx.FindMax(subscriptionItems, (x) => x.finalPrice);

        var vasItems = shopItems.FindAll(x => x.IsVas);
        VasItem = MonoEx.FindMax(vasItems, (x) => x.finalPrice);

        return this;
    }
    public List<ShopItemData> GetGemItemsForShop()
    {
        var gemItems = shopItems.FindAll(x => x.IsGemPackage && x.CanDisplayInShop);
        // The list is sorted ascending by total gems; for example, totals 500, 100 and 1000 become
        // 100, 500 and 1000.
        gemItems.Sort((x, y) => x.TotalGem.CompareTo(y.TotalGem));

        return gemItems;
    }
    public List<ShopItemData> GetKeyItemsForShop()
    {
        var keyItems = shopItems.FindAll(x => x.IsKeyPackage && x.CanDisplayInShop);
        keyItems.Sort((x, y) => x.TotalKey.CompareTo(y.TotalKey));

        return keyItems;
    }
    public List<ShopItemData> GetSubscriptionItems()
    {
        return shopItems.FindAll(x => x.IsSubscription);
    }

    public ShopItemData BestOfferForUnlockBookByKey(int reqKey)
    {
        // Special offers are excluded, and only items with at least reqKey keys are kept. FindMin
        // then picks by TotalKey; for example, with reqKey 30 and packs of 10, 50 and 40 keys, the
        // candidates are 50 and 40.
        var easyOffers = shopItems.FindAll(x => x.CanDisplayInLowCurrency && x.IsSpecialOffer == false && x.TotalKey >= reqKey);
        return MonoEx.FindMin(easyOffers, x => x.TotalKey);
    }
    public ShopItemData BestOfferForUnlockBookByGem(int reqGem)
    {
        var easyOffers = shopItems.FindAll(x => x.CanDisplayInLowCurrency && x.IsSpecialOffer == false && x.TotalGem >= reqGem);
        return MonoEx.FindMin(easyOffers, x => x.TotalGem);
    }

    public delegate bool OnPurchased(bool success, string msg);
}
