/*
 * Popup that sends one abuse report for a chapter. The static list of reported chapter ids is
 * shared by every instance for the life of the process. Because of that, Setup closes the popup
 * and shows a notice when the chapter was already reported.
 */
using TelreTro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_AbuseReport : GameState
{
    public InputField reportMessage;
    public GameObject reportHider;

    static public List<int> reportedChapters = new List<int>();
    int chapterId;

    public Popup_AbuseReport Setup(int id)
    {
        chapterId = id;
        // The hider object is shown only when the chapter is not purchased.
        reportHider.SetActive(!gameManager.profile.IsChapterPurchased(id));

        if (reportedChapters.Contains(chapterId))
        {
            Back();
            gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111103, false, ok => { });
        }

        return this;
    }
    public void OnSend()
    {
        var text = reportMessage.text.Trim().CleanFromCode().CleanForPersian();

        if (text.HasContent(3))
        {
            // The id is recorded before the request is sent, so a second report is blocked even
            // while the first is pending. Text failing HasContent(3) is ignored with no message.
            reportedChapters.Add(chapterId);
            gameManager.network.ReportAbuse(chapterId, text, (res) =>
            {
                gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111102, false, ok =>
                {
                    Back();
                });
            });
        }
    }
}
