/*
 * Renders one day of the daily reward list and runs its claim flow. Setup styles the row by the
 * reward's status, and it is called again after a successful claim to redraw the same row as
 * claimed. OnClaim hides the button and shows a rewarded video ad, then asks the server for the
 * reward. Wallet values read before that request feed the purchase popup, so it can show the
 * before and after amounts.
 */
using TelreTro;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : Base
{
    public LocalText title;
    public Image background;
    public Image shining;
    public Animation giftBox;
    public Button claimButton;
    public DailyRewardData data;

    public Color claimedColor = Color.yellow;
    public Color disableColor = Color.gray;
    public Color dishineColor = Color.gray;

    /// <summary>
    /// Claimed and NotReady rows are recoloured and their button disabled, and the Ready row is
    /// enlarged and animated. Any other status leaves the prefab's defaults untouched. The method
    /// returns this, so a cloned row can be set up in one expression.
    /// </summary>
    public DailyRewardItem Setup(DailyRewardData rewardData)
    {
        data = rewardData;

        title.SetFormatedText(data.id);

        switch (data.status)
        {
            case DailyRewardData.Status.Claimed:
                background.color = claimedColor;
                shining.color = dishineColor;
                claimButton.SetInteractable(false);
                break;

            case DailyRewardData.Status.Ready:
                // Only the Ready row is set to 150 units high. Its gift box animation starts
                // through DelayCall with a delay of 1, while the button animation plays at once.
                rectTransform.SetAnchordHeight(150f);
                DelayCall(1, () => giftBox.Play());
                claimButton.GetComponent<Animation>().Play();
                break;

            case DailyRewardData.Status.NotReady:
                background.color = disableColor;
                shining.color = dishineColor;
                claimButton.SetInteractable(false);
                break;
        }

        return this;
    }
    public void OnClaim()
    {
        // Analytics
        AnalyticsManager.Set(AParam.value_day_number, data.id);
        AnalyticsManager.Set(AParam.value_reward_name, "day_" + data.id);

        claimButton.gameObject.SetActive(false);

        // Random.Range with int arguments excludes the upper bound, so the first argument is 1 or
        // 2. If the ad fails, the button is shown again so the claim can be retried.
        gameManager.videoAdManager.ShowVideoAd(UnityEngine.Random.Range(1, 3), VideoAdManager.AdType.RewardedVideo, (success) =>
        {
            if (success)
            {
                // Gems and keys are captured before the request so the purchase popup can compare
                // them with the totals after the server updates the profile.
                var lastGems = gameManager.profile.Gems;
                var lastKeys = gameManager.profile.Keys;

                gameManager.network.ClaimDailyReward(data.id, (msg, playerReward) =>
                {
                    if (playerReward != null)
                    {
                        // Analytics
                        AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "daily_reward");
                        AnalyticsManager.Send(AEvent.daily_reward_claim);

                        // Clearing the profile's ready flag, setting the status to Claimed and
                        // calling Setup again redraws this row in place.
                        gameManager.profile.dailyLoginRewardReady = false;
                        gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, gameManager.profile.Gems, lastKeys, gameManager.profile.Keys);
                        data.status = DailyRewardData.Status.Claimed;
                        Setup(data);
                    }
                    else
                    {
                        gameManager.OpenPopup<Popup_ConfirmBox>().Setup(msg, false, yes => { });
                    }
                });
            }
            else
            {
                claimButton.gameObject.SetActive(true);
            }
        });
    }
}
