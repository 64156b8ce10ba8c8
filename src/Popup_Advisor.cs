/*
 * Popup where the player enters an invitation code. Start turns off the advisor setting that the
 * profile popup checks before offering this one. A successful reward closes the popup and shows
 * the gem and key changes. Back is overridden to ask for confirmation first.
 */
using Book;
using TelreTro;
using SeganWeb;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Popup_Advisor : GameState
{
    public InputField advisorInput;
    public DialogText dialogText;

    void Start()
    {
        LocalSettings.CanDisplayAdvisor = false;
        dialogText.SetText(111063.Get());
    }
    public void OnSend()
    {
        var input = advisorInput.text;
        // Input that fails HasContent(3) is dropped before any network call is made.
        if (input.HasContent(3) == false) return;

        var lastGems = gameManager.profile.Gems;
        var lastKeys = gameManager.profile.Keys;

        gameManager.network.SendInvitaionCode(input, (msg, playerReward) =>
        {
            if (playerReward != null)
            {
                // Analytics
                AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "send_invitaion");

                // base.Back is called here so that the confirmation box from the overridden Back
                // is skipped after a success.
                base.Back();
                gameManager.profile.invitationCodeUsed = true;
                gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, gameManager.profile.Gems, lastKeys, gameManager.profile.Keys);
            }
            else
            {
                gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111065, false, yes => { });
            }
        });
    }
    public override void Back()
    {
        gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111061, true, yes =>
        {
            if (yes) base.Back();
        });
    }

    /// <summary>
    /// Console command hook that opens this popup directly for testing.
    /// </summary>
    [Console("Test", "Invited")]
    static public void TestAdvisor()
    {
        gameManager.OpenPopup<Popup_Advisor>();
    }
}
