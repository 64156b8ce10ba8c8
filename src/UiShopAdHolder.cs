/*
 * Ad slot in the low-currency popup. Setup hides it and keeps none of its arguments, so the ad
 * callback is never called from here.
 */
using Book;
using UnityEngine.UI;
using System;

public class UiShopAdHolder : Base
{
    public TelreTro.LocalText adDesc;
    public Button adButton;
    public TelreTro.LocalText adTime;

    public UiShopAdHolder Setup(StoryModel viewdata, int reqKeys, int reqGems, VideoAdModel.AdReason reason, Action<VideoAdConfig.Provider, bool, string> callback)
    {
        gameObject.SetActive(false);

        return this;
    }

    public void OnClick()
    {
    }
}
