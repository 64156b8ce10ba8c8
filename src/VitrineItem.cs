/*
 * One book tile on a shelf, as a thumbnail or as a banner of a given width. Setup and
 * SetupForBanner store the book and click callback, draw the badges and start the cover download.
 * Enabled tiles register themselves in the static all list, which the shelf screen walks every
 * second to call UpdateView. OnClick shows the coming-soon tutorial or passes the tile to the
 * callback.
 */
using Book;
using TelreTro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class VitrineItem : Base
{
    /// <summary>
    /// Holds exactly the enabled tiles: OnEnable adds a tile and OnDisable removes it.
    /// </summary>
    public static List<VitrineItem> all = new List<VitrineItem>();

    public Text label;
    public Image cover;
    public GameObject notif;
    public UiLoaderProgress loader;
    public GameObject premiumImage;
    public GameObject lockImage;

    [HideInInspector]
    public BookData data;
    Action<VitrineItem> callbackFun;



    void OnEnable()
    {
        all.Add(this);
    }
    void OnDisable()
    {
        all.Remove(this);
    }

    public  VitrineItem Setup(BookData book, Action<VitrineItem> callback)
    {
        data = book; callbackFun = callback;
        UpdateView();

        if (data.ImageThumbnailUri.HasContent(5))
        {
            Base.gameManager.network.GetBookImage(data.ImageThumbnailUri, book.imageVersion, (response) =>
            {
                cover.sprite = response;
                loader.gameObject.SetActive(false);
            }, (progressValue) =>
            {
                loader.Progress = progressValue;
            });
        }
        return this;
    }

    public  VitrineItem SetupForBanner(BookData book, float width, Action<VitrineItem> callback)
    {
        data = book; callbackFun = callback;

        // A banner tile takes its width from the caller before drawing.
        this.rectTransform.SetAnchordWidth(width);
        UpdateView();

        if (data.ImageBannerUri.HasContent(5))
        {
            Base.gameManager.network.GetBookImage(data.ImageBannerUri, book.imageVersion, (response) =>
            {
                cover.sprite = response;
                loader.gameObject.SetActive(false);
            }, (progressValue) =>
            {
                loader.Progress = progressValue;
            });
        }
        return this;
    }

    /// <summary>
    /// Each part is checked before use, so tiles whose prefab lacks a label or badge still update;
    /// it reads data, so it expects Setup to have run first.
    /// </summary>
    public void UpdateView()
    {
        if (label)
            label.SetText(data.name, false, true);
        if (premiumImage)
        {
            premiumImage.SetActive(data.IsBookPremium());
        }
        if (lockImage)
        {
            lockImage.SetActive(data.IsBookCommingSoon());
        }
        if (notif)
        {
            // The new-book badge only appears from the second login on.
            if (LocalSettings.Logins > 1)
                notif.SetActive(BookManager.IsBookUnseen(data));
            else
                notif.SetActive(false);
        }
    }

    public void OnClick()
    {
        // Unreleased books show the coming-soon tutorial instead of calling back.
        if (data.IsBookCommingSoon())
            TutorialModel.Display(Base.gameManager.tutorials.comingSoon);
        else
            callbackFun(this);
    }
}
