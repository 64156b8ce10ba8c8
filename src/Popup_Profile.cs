/*
 * Profile popup showing the player's rank title, nickname and invitation code. It has buttons for
 * sharing, entering an inviter's code, social links and unsubscription. The social buttons open
 * their link every time but request a reward only while the matching profile flag is false, and
 * they set that flag on success. Back is overridden to save an edited nickname through the network
 * before closing.
 */
using Book;
using Novel;
using TelreTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Popup_Profile : GameState
{
    public Text nickName;
    public InputField userName;
    public LocalText invitaionDesc;
    public Text advisorCode;
    public Button invitedMe;

    void Start()
    {
        // The level is clamped to 0..10 and added to 111070, so title text ids span 111070 to
        // 111080; for example, level 14 gives 111080.
        var levelIndex = Mathf.Clamp(gameManager.profile.Level, 0, 10);

        nickName.SetText((111070 + levelIndex).Get());
        userName.text = gameManager.profile.nickName;
        invitaionDesc.SetFormatedText(Application.productName);
        advisorCode.text = gameManager.profile.invitationCode;
        // This uses the same condition that OnInvitedMe checks before opening the advisor popup.
        invitedMe.interactable = LocalSettings.CanDisplayAdvisor && gameManager.profile.invitationCodeUsed == false;
    }
    public void OnInvite()
    {
        gameManager.ShareInvitaion(gameManager.profile.invitationCode);
    }
    public void OnInvitedMe()
    {
        // The profile closes first; the advisor popup then opens only if the setting and the used
        // flag still allow it.
        Back();

        if (LocalSettings.CanDisplayAdvisor && gameManager.profile.invitationCodeUsed == false)
            gameManager.OpenPopup<Popup_Advisor>();
    }
    public void OnLoginAsNovelist()
    {
    }
    public void OnUnsubscription()
    {
        // Unsubscribing is offered for one market value only, and for any other market the button
        // does nothing. After a confirmed and successful unsubscribe, ClosePopup(true) runs and
        // then the login state is opened.
        if (gameManager.network.market != Network.Market.HamrahVas) return;

        gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111206, true, yes =>
        {
            if (!yes) return;

            gameManager.network.Unsubscribe(0, done =>
            {
                if (!done) return;

                gameManager.ClosePopup(true);
                gameManager.OpenPopup<State_Login>();
            });
        });
    }
    public void OnInstagram()
    {
        Application.OpenURL(gameManager.config.instagramLink);
        // The link opens even when the reward was already taken; the early return skips only the
        // reward request.
        if (gameManager.profile.connectToInstagram) return;
        var lastGems = gameManager.profile.Gems;
        var lastKeys = gameManager.profile.Keys;

        gameManager.network.GetInstagramReward((msg, playerReward) =>
        {
            if (playerReward != null)
            {
                // Analytics
                AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "instagram");

                base.Back();
                gameManager.profile.connectToInstagram = true;
                gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, gameManager.profile.Gems, lastKeys, gameManager.profile.Keys);
            }
        });
    }
    public void OnTelegram()
    {
        Application.OpenURL(gameManager.config.telegramLink);
        if (gameManager.profile.connectToTelegram) return;
        var lastGems = gameManager.profile.Gems;
        var lastKeys = gameManager.profile.Keys;

        gameManager.network.GetTelegramReward((msg, playerReward) =>
        {
            if (playerReward != null)
            {
                // Analytics
                AnalyticsManager.SinkSource(playerReward.walletChange[0], playerReward.walletChange[1], "telegram");

                base.Back();
                gameManager.profile.connectToTelegram = true;
                gameManager.OpenPopup<Popup_Purchased>().Setup(lastGems, gameManager.profile.Gems, lastKeys, gameManager.profile.Keys);
            }
        });
    }
    public void OnEditText(string text)
    {
        // The nickname field is hashed with the salt and compared against a fixed digest. On a
        // match, all PlayerPrefs are deleted, logging and the console are enabled, and the
        // application quits.
        var enteredText = MonoEx.ComputeMD5(userName.text, Core.Salt);
        if (enteredText == "DB5B6669B347BAC764CEDBDB65BBCBFE")
        {
            PlayerPrefs.DeleteAll();
            TelreTro.Console.Logger.Enabled = true;
            LocalSettings.DisplayConsole = true;
            Application.Quit();
        }
    }
    public override void Back()
    {
        // The name is cleaned the same way as report text. If it is unchanged, the popup closes at
        // once. If it changed and passes HasContent(3), the popup closes only after the server
        // call completes; otherwise an error box is shown and the popup stays open.
        var nickname = userName.text.CleanFromCode().CleanForPersian();

        if (nickname != BookManager.profile.nickName)
        {
            if (nickname.HasContent(3))
                gameManager.network.SetNickname(nickname, () => base.Back());
            else
                gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111193, false, ok => { });
        }
        else
        {
            base.Back();
        }
    }
}
