/*
 * Fills one shop card from a ShopItemData and forwards its click. Setup remembers the item and
 * handler, then updates only the widgets assigned on this prefab, hiding empty texts and zero
 * amounts. OnClick logs the selected pack and passes the same item back to the owner, which starts
 * the purchase flow.
 */
using Book;
using TelreTro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiShopItemPresenter : Base
{
    [Serializable]
    public class Picture
    {
        public Sprite sprite;
        public string name = string.Empty;
    }
    /// <summary>
    /// The icon uses index 0 for gem packs and index 1 for anything else, and the image is looked
    /// up by name.
    /// </summary>
    public List<Picture> pictures = new List<Picture>();
    public Text title;
    public Text desc;
    public Text label;
    public Transform labelParent;

    public LocalText priceLabel;
    public LocalText gemLabel;
    public LocalText bonusGemLabel;
    public LocalText keyLabel;
    public LocalText bonusKeyLabel;
    public Image icon;
    public Image image;

    ShopItemData data;
    Action<ShopItemData> onClickFunc;



    public UiShopItemPresenter Setup(ShopItemData itemData, Action<ShopItemData> onClick)
    {
        // Banner and subscription slots may have no item; the presenter then stays unset and
        // OnClick does nothing.
        if (itemData == null)
        {
            return this; //ShopItems Can be null;
        }

        data = itemData;
        onClickFunc = onClick;

        // Each widget is optional; Unity's implicit bool treats unassigned references as false, so
        // one class can serve pack cards, banners and subscription slots.
        if (title)
        {
            title.gameObject.SetActive(data.title.HasContent());
            title.SetText(data.title);
        }
        if (desc)
        {
            desc.gameObject.SetActive(data.description.HasContent());
            desc.SetTextAndWrap(data.description);
        }

        if (label)
        {
            // When labelParent is set, its whole container is hidden for an empty label; the text
            // is set in both cases.
            if (labelParent)
                labelParent.gameObject.SetActive(data.label.HasContent());
            else
                label.gameObject.SetActive(data.label.HasContent());
            label.SetText(data.label);
        }

        if (priceLabel)
            priceLabel.SetFormatedText(data.finalPrice.ToStringPrice());

        if (gemLabel)
        {
            // A zero or negative amount hides the label; for example, a pack with 100 gems and no
            // bonus shows only gemLabel.
            gemLabel.gameObject.SetActive(data.Gem > 0);
            gemLabel.SetFormatedText(data.Gem);
        }

        if (bonusGemLabel)
        {
            bonusGemLabel.gameObject.SetActive(data.BonusGem > 0);
            bonusGemLabel.SetFormatedText(data.BonusGem);
        }

        if (keyLabel)
        {
            keyLabel.gameObject.SetActive(data.Key > 0);
            keyLabel.SetFormatedText(data.Key);
        }

        if (bonusKeyLabel)
        {
            bonusKeyLabel.gameObject.SetActive(data.BonusKey > 0);
            bonusKeyLabel.SetFormatedText(data.BonusKey);
        }

        // This needs at least two pictures whenever an icon is assigned.
        if (icon)
            icon.sprite = pictures[data.IsGemPackage ? 0 : 1].sprite;

        if (image)
        {
            // The name must match data.picture exactly; with no match the prefab's sprite stays.
            var pic = pictures.Find(x => x.name == data.picture);
            if (pic != null)
                image.sprite = pic.sprite;
        }

        return this;
    }

    public void OnClick()
    {
        // Data stays null when Setup received a null item, so such a slot ignores clicks.
        if (data == null) return;
        AnalyticsManager.Set(AParam.value_pack_name, data.sku);
        AnalyticsManager.Send(AEvent.shop_select_pack);


        onClickFunc?.Invoke(data);
    }

}
