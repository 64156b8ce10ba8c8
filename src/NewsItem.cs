/*
 * Renders one news entry as a list row. Setup fills the title and body and turns the Unix creation
 * time into a Persian local date string, and Start later sizes the row to the body text.
 */
using Book;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class NewsData
{
    public enum Type { Null, Emergency, Normal };
    public int id;
    public Type type;
    public string title = string.Empty;
    public string body = string.Empty;
    public long creationDate;
    public long expiryDate;
}
public class NewsItem : Base
{
    public Text title;
    public Text desc;
    public Text date;

    public NewsItem Setup(NewsData data)
    {
        title.SetText(data.title);
        desc.SetText(data.body);
        var time = BookUtility.UnixTimeToLocalTime(data.creationDate);
        date.SetText(MonoEx.GetPersianDateTime(time));
        return this;
    }
    void Start()
    {
        // Start runs after the Setup call that follows Clone in the same frame, so preferredHeight
        // already reflects the body text; 60 is extra room for the title and date.
        rectTransform.SetAnchordHeight(desc.preferredHeight + 60);
    }
}
