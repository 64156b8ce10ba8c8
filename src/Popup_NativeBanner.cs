/*
 * Popup that shows a native ad banner's texts and images. Setup reports the show through the
 * data's onShow callback. A click runs onClicked and then closes the popup.
 */
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_NativeBanner : GameState
{
    public Text title;
    public Text desc;
    public Text callToAction;
    public Image icon;
    public Image image;
    public Button button;

    public Popup_NativeBanner Setup(VideoAdManager.NativeBanner data)
    {
        title.SetTextAndWrap(data.title);
        desc.SetTextAndWrap(data.desc);
        callToAction.SetTextAndWrap(data.callToAction);
        icon.sprite = data.icon;
        image.sprite = data.image;
        button.onClick.AddListener(() =>
        {
            data.onClicked();
            Back();
        });
        data.onShow();

        return this;
    }
}
