/*
 * Lists every entry of BookManager.news as a NewsItem and then fits the panel to the list.
 */
using Book;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Popup_News : TelreTro.GameState
{
    public RectTransform content;
    public ScrollRect scroller;
    public NewsItem prefab;

    IEnumerator Start()
    {
        foreach (var item in BookManager.news)
            prefab.Clone<NewsItem>(scroller.content).Setup(item);

        // Waits one frame so the layout has computed the list's height.
        yield return null;
        // For example, a list 650 tall makes the panel 750, a list 200 tall gets 400, and a list
        // 900 tall is capped at 800.
        var height = Mathf.Clamp(scroller.content.rect.height + 100, 400, 800);
        content.SetAnchordHeight(height);
    }
}
