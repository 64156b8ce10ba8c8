/*
 * Popup listing the daily rewards held in BookManager. Start clears the profile's ready flag and
 * closes at once when there is no reward data. It then clones one row for each reward whose status
 * is not None. Finally it sends analytics for the first Ready reward, if one exists.
 */
using Book;
using TelreTro;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Popup_DailyReward : GameState
{
    public DailyRewardItem baseItem;
    public ScrollRect scroller;
    public DialogText dialogText;
    DailyRewardData reward;

    void Start()
    {
        gameManager.profile.dailyLoginRewardReady = false;

        if (BookManager.dailyRewards == null || BookManager.dailyRewards.Count < 1)
        {
            base.Back();
            return;
        }

        dialogText.SetText(111062.Get());

        foreach (var it in BookManager.dailyRewards)
        {
            if (it.status == DailyRewardData.Status.None)
                continue;

            // Rows are cloned from the template into the scroll content in list order.
            baseItem.Clone(scroller.content).Setup(it);
        }

        reward = BookManager.dailyRewards.Find(x => x.status == DailyRewardData.Status.Ready);
        if (reward == null) return;

        // Analytics
        AnalyticsManager.Set(AParam.value_day_number, reward.id);
        AnalyticsManager.Set(AParam.value_reward_name, "day_" + reward.id);
        AnalyticsManager.Send(AEvent.daily_reward_popup);
    }
    /// <summary>
    /// Left empty so the generic back action cannot close this popup; only OnCloseButton calls
    /// base.Back.
    /// </summary>
    public override void Back()
    {
    }
    public void OnCloseButton()
    {
        base.Back();
    }

    [Console("Test", "DailyReward")]
    static public void TestDailyRewards()
    {
        gameManager.OpenPopup<Popup_DailyReward>();
    }
}
