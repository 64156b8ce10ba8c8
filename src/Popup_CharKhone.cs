/*
 * Subscription popup. OnSubscribe checks the purchase with the server, buys through the purchase
 * system, and registers the subscription with the returned token. It then logs in again to refresh
 * the profile and closes after 1.5 seconds. If any step fails, the chain simply stops.
 */
using TelreTro;
using Book;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup_CharKhone : GameState
{
    public Button purchaseButton;

    ShopItemData data;

    void Start()
    {
        // With no subscription item, the popup closes itself through base.Back and skips the quit
        // prompt.
        data = Base.gameManager.shopModel.SubscriptionItem;
        if (data == null)
        {
            base.Back();
            return;
        }

    }

    public void OnSubscribe()
    {
        Base.gameManager.network.ShopPurchaseCheck(6, data.id, (checksuccess, checkmsg) =>
        {
            if (!checksuccess)
                return;
            Base.gameManager.purchaseSystem.Purchase(PurchaseProvider.Charkhoone, PurchaseType.Subscription, data.sku,
            (success, token) =>
            {
                if (!success)
                    return;
                Base.gameManager.network.Subscribe(6, data.id, data.finalPrice, "IRR", token, (done) =>
                {
                    if (!done)
                        return;
                    Base.gameManager.network.Login(Core.DeviceId, (resProfile) => { BookManager.profile = resProfile; });
                    purchaseButton.SetInteractable(false);
                    DelayCall(1.5f, () => base.Back());
                });
            });
        });
    }

    public void OnClose()
    {
        base.Back();
    }

    public override void Back()
    {
        // Back here asks to quit the app instead of closing; only OnClose and the success path
        // close through base.Back.
        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(LocalizationService.Get(111047), true, yes =>
        {
            if (yes)
            {
                AnalyticsManager.Send(AEvent.app_close);
                Application.Quit();
            }
        });
    }
}
