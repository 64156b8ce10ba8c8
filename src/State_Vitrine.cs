/*
 * Main shelf screen: builds a banner shelf and one shelf for each non-empty book group, then
 * scrolls them by drag. At drag start the handlers choose an axis: horizontal drags move the
 * hovered shelf, vertical ones move the whole content, and both write target positions into
 * blenders that Update and the shelves ease toward. A once-a-second loop in Start refreshes the
 * currency labels and every active VitrineItem, and Back asks before quitting the app.
 */
using System;
using System.Collections;
using Book;
using TelreTro;
using TelreTro.Console;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class State_Vitrine : GameState, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public LocalText playerGems;
    public LocalText playerKeys;
    public RectTransform content;
    public VitrineShelf prefab;
    public VitrineShelf prefabBanner;
    public GameObject specialOffer;
    public GameObject nativeBanner;

    /// <summary>
    /// Target and eased position of the content; the drag handlers change its speed, and Update
    /// copies the eased value to the content.
    /// </summary>
    BlenderVector2 contentPositon = new BlenderVector2(0, 0, 10, BlenderVector2.BlendMode.Acceleration);
    /// <summary>
    /// Chosen in OnBeginDrag and kept through OnDrag and OnEndDrag, so one drag never switches
    /// axis.
    /// </summary>
    bool isHorizontalMove;
    VitrineShelf selected;
    Canvas canvas;
    /// <summary>
    /// Recomputed at each drag start, so content that grew since the last drag is covered.
    /// </summary>
    float maxContentTop;

    IEnumerator Start()
    {
        canvas = GetComponentInParent<Canvas>();

        var bannerdBooks = BookManager.GetBanneredBooks();
        prefabBanner.Clone<VitrineShelf>(content, false).SetupForBanner(bannerdBooks,(vitrinItem) =>
        {
            Base.gameManager.OpenPopup<Popup_VitrineInfo>().Setup(vitrinItem.data, vitrinItem.data.LatestChanpterInfo());
        });

        var shelfs = BookManager.GetBookShelfs();
        // The first shelf's title is replaced, so this needs at least one shelf.
        shelfs[0].title = 111000.Localized();
        foreach (var shelf in shelfs)
        {
            // Empty groups get no shelf.
            if (shelf.books.Count < 1) continue;
            prefab.Clone<VitrineShelf>(content, false).Setup(shelf.title, shelf.books, (vitrinItem) =>
            {
                Base.gameManager.OpenPopup<Popup_VitrineInfo>().Setup(vitrinItem.data, vitrinItem.data.LatestChanpterInfo());
            });
        }

        nativeBanner.SetActive(false);
        StartCoroutine(RequestNativeAd());
        // One wait object is reused on each pass instead of a new one every second.
        var waitForOneSecond = new WaitForSeconds(1);
        // This loop lasts as long as the coroutine runs; Unity stops it when the object is
        // disabled or destroyed.
        while (true)
        {
            specialOffer.gameObject.SetActive(true);
            playerGems.SetText(BookManager.profile.Gems.ToString());
            playerKeys.SetText(BookManager.profile.Keys.ToString());

            foreach (var item in VitrineItem.all)
                item.UpdateView();
            yield return waitForOneSecond;
        }
    }

    IEnumerator RequestNativeAd()
    {
        // The ad request starts one second after the shelves are built.
        yield return new WaitForSeconds(1);

        Base.gameManager.videoAdManager.RequestNativeBanner((nativeAd) =>
        {
            // Without an ad the banner stays hidden.
            if (nativeAd == null)
                return;
            nativeBanner.SetActive(true);
            nativeBanner.GetComponentInChildren<Button>().onClick.AddListener(() => 
            {
                // A clicked banner hides itself and shows the ad in its own popup.
                nativeBanner.SetActive(false);
                Base.gameManager.OpenPopup<Popup_NativeBanner>().Setup(nativeAd);
            });
        });
    }
    void Update()
    {
        if (contentPositon.Update(Time.deltaTime))
            content.anchoredPosition = contentPositon.current;
    }

    #region UI Event Handler

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Vertical scroll range is content height minus view height, and none when content is
        // shorter than the view.
        maxContentTop = Mathf.Max(0, content.rect.height - rectTransform.rect.height);

        // The first movement decides the axis; a delta of (5, 2) is horizontal. If no shelf row is
        // hovered, selected keeps the shelf from an earlier drag.
        if (isHorizontalMove = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
        {
            var go = eventData.hovered.Find(x => x.transform.parent == content);
            if (go)
                selected = go.GetComponent<VitrineShelf>();
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Dividing by the canvas scale turns screen pixels into canvas units; at scale 2 a
        // 40-pixel move becomes 20.
        var delta = eventData.delta / canvas.scaleFactor;
        if (isHorizontalMove && selected)
        {
            selected.position.speed = 30;
            // The shelf moves freely during the drag and is clamped only when it ends.
            selected.position.value.x += delta.x;

        }
        else
        {
            contentPositon.speed = 30;
            // With 1800 units of content in a 1000-unit view, the target stays between 0 and 800.
            contentPositon.value.y = Mathf.Clamp(contentPositon.value.y + delta.y, 0, maxContentTop);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isHorizontalMove && selected)
        {
            selected.position.speed = 10;
            // The last frame's movement times ten gives a fling, then the target is clamped to the
            // shelf's overflow width, for example 0 to 200 for a 1200-wide row in a 1000-wide
            // view.
            selected.position.value.x += eventData.delta.x * 10;
            var maxcontentWidth = selected.content.rect.width - selected.rectTransform.rect.width;
            selected.position.value.x = Mathf.Clamp(selected.position.value.x, 0, maxcontentWidth > 0 ? maxcontentWidth : 0);
            selected.UpdateBanner();
        }
        else
        {
            contentPositon.speed = 5;
            // The fling uses the last movement times twenty at a slower speed of 5, then clamps to
            // the same range as OnDrag.
            contentPositon.value.y += eventData.delta.y * 20;
            contentPositon.value.y = Mathf.Clamp(contentPositon.value.y, 0, maxContentTop);
        }
    }

    public void OnVitrineSettings()
    {
        Base.gameManager.OpenPopup<Popup_VitrineSettings>();
    }

    public void OnKeyLabelClick()
    {
        // The shop reads this static tab index when it opens: 1 for keys here, 0 for gems below.
        Popup_Shop.startTabIndex = 1;
        Base.gameManager.OpenPopup<Popup_Shop>();
    }

    public void OnGemLabelClick()
    {
        Popup_Shop.startTabIndex = 0;
        Base.gameManager.OpenPopup<Popup_Shop>();
    }

    public void OnLogoClick()
    {
        Base.gameManager.OpenPopup<Popup_Profile>();
    }
    #endregion

    public override void Back()
    {
        // Leaving the main screen asks before quitting; a no answer does nothing.
        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111047.Localized(), true, (yes) =>
        {
            if (yes)
            {
                AnalyticsManager.Send(AEvent.app_close);
                Application.Quit();
            }
        });
    }

    // ------------------------- Testing -------------------------

    [Console("books", "show", "Display specified or all books:\n\tbookId: The Id of specified book or use * to display all.")]
    public static void ShowAllBooks(string strbookid)
    {
        // Does nothing unless the shelf screen is the current state.
        if (Base.gameManager.CurrentState is State_Vitrine)
        {
            var vitrine = (Base.gameManager.CurrentState as State_Vitrine);
            var books = new System.Collections.Generic.List<BookData>();
            // "*" takes every book; other input finds books by id, and an id not above zero finds
            // none.
            if (strbookid == "*") books = BookManager.books;
            else if (strbookid.ToInt(0) > 0)
                books.AddRange(BookManager.books.FindAll(x => x.id == strbookid.ToInt(0)));
            if (books.Count < 1)
            { Debug.Log("Can't find book!"); return; }

            // Marks every chapter of the chosen books Published so they show and can be opened in
            // the test shelf.
            foreach (var book in books)
                foreach (var chapter in book.chapters)
                    chapter.status = Book.Status.Published;

            vitrine.prefab.Clone<VitrineShelf>(vitrine.content, false).Setup("Tests", books, (vitrinItem) =>
            {
                Base.gameManager.OpenPopup<Popup_VitrineInfo>().Setup(vitrinItem.data, vitrinItem.data.LatestChanpterInfo());
            });
        }
    }
}
