/*
 * Fills one special-offer card with the title, the price before and after discount, the main and
 * bonus goods, and the discount badge; unassigned single fields are skipped.
 */
using Book;
using TelreTro;
using UnityEngine;

public class UiSpecialOfferItem : MonoBehaviour
{
    public LocalText title;
    public LocalText label;
    public LocalText desc;
    public LocalText mainPrice;
    public LocalText discountedPrice;
    public LocalText mainGood;
    public LocalText[] bonusGood;
    public LocalText discountPercent;

    public UiSpecialOfferItem Setup(ShopItemData data)
    {
        if (title)
            title.SetText(data.title);

        if (label)
            label.SetText(data.label);

        if (desc)
            desc.SetText(data.description);

        if (mainPrice)
            mainPrice.SetFormatedText(data.mainPrice.ToStringPrice());

        if (discountedPrice)
            discountedPrice.SetFormatedText(data.finalPrice.ToStringPrice());

        // A gem pack shows TotalGem as the main good and TotalKey on every bonus label, and any
        // other pack swaps them. For example, 500 gems and 5 keys show 500 and 5.
        if (mainGood)
            mainGood.SetFormatedText(data.IsGemPackage ? data.TotalGem : data.TotalKey);

        // Unlike the other fields, the bonus labels are not null-checked, so the array must not be
        // null.
        foreach (var item in bonusGood)
            item.SetFormatedText(data.IsGemPackage ? data.TotalKey : data.TotalGem);

        if (discountPercent)
        {
            // The badge's parent is shown only when discount exceeds 1, and its text comes from
            // the Discount property.
            discountPercent.parentRectTransform.gameObject.SetActive(data.discount > 1);
            discountPercent.SetText(data.Discount);
        }
        return this;
    }
}
