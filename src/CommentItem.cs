/*
 * Fills one comment row with the nickname and text, and converts the Unix createDate to local time
 * before showing it through GetPersianDateTime.
 */
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommentItem : Base
{
    public LocalText nameLabel;
    public LocalText message;
    public LocalText dateTime;

    public CommentItem Setup(CommentItemData data)
    {
        nameLabel.SetText(data.nickName);
        message.SetText(data.comment);
        DateTime date = BookUtility.UnixTimeToLocalTime(data.createDate);
        dateTime.SetText(date.GetPersianDateTime());
        return this;
    }
}
