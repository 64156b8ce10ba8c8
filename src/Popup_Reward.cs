/*
 * Shows gem and key rewards that stay hidden until the player watches a rewarded video ad. Setup
 * stores the amounts and the close callback and hooks the claim button; a successful ad starts
 * DisplayRewards, and a failed one brings the button back. Back closes the popup and then runs the
 * close callback.
 */
using UnityEngine;
using TelreTro;
using System.Collections;
using UnityEngine.UI;
using System;

public class Popup_Reward : GameState
{
    public GameObject gemImage;
    public LocalText gemLabel;

    public GameObject keyImage;
    public LocalText keyLabel;

    public Button claimButton;

    private int rewardGem;
    private int rewardKey;

    private Action onCloseFunc = null;

    public Popup_Reward Setup(Book.StoryModel storyModel, int gemReward, int keyReward,Action onClose)
    {
        rewardGem = gemReward;
        rewardKey = keyReward;
        onCloseFunc = onClose;

        gemImage.SetActive(false);
        keyImage.SetActive(false);

        // AddListener adds on each Setup call, so calling Setup twice on one instance registers
        // two handlers.
        claimButton.onClick.AddListener(()=>
        {
            // Hiding the button stops a second ad request while one is showing.
            claimButton.gameObject.SetActive(false);

            // The integer Random.Range excludes its upper bound, so this passes 1 or 2.
            Base.gameManager.videoAdManager.ShowVideoAd(UnityEngine.Random.Range(1, 3), VideoAdManager.AdType.RewardedVideo, (success) =>
            {
               if (success)
                    StartCoroutine(DisplayRewards());
               else
                    claimButton.gameObject.SetActive(true);
            });
        });

        return this;
    }

    private IEnumerator DisplayRewards()
    {
        // Amounts of zero or less stay hidden; the 0.3-second pause only follows the gem reward.
        if(rewardGem > 0)
        {
            gemImage.SetActive(true);
            gemLabel.SetText(rewardGem.ToString());
            yield return new WaitForSeconds(0.3f);
        }
        if(rewardKey > 0)
        {
            keyImage.SetActive(true);
            keyLabel.SetText(rewardKey.ToString());
        }
    }

    public override void Back()
    {
        base.Back();

        // A null callback is skipped.
        if (onCloseFunc != null)
            onCloseFunc();
    }
}
