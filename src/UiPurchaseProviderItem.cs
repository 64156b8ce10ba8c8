/*
 * Button row for one purchase provider. Setup shows the provider's name and, on each click, passes
 * that provider's data to the caller's callback.
 */
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiPurchaseProviderItem : Base
{
    public PurchaseProvider provider;
    public LocalText nameLabel;
    public Button purchaseButton;

    public UiPurchaseProviderItem Setup(PurchaseProviderData providerData, Action<PurchaseProviderData> callback)
    {
        nameLabel.SetText(providerData.name);
        purchaseButton.onClick.AddListener(() => callback(providerData));
        return this;
    }
}
