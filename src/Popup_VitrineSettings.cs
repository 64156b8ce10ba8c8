/*
 * Settings popup for the shelf screen: edits the nickname, toggles music, and opens help, terms,
 * survey and more-games links. Start loads the current nickname and music state. Back sends a
 * changed nickname to the server and closes only once that call answers.
 */
using UnityEngine;
using UnityEngine.UI;
using TelreTro;
using Book;
using TelreTro.Console;

public class Popup_VitrineSettings : GameState
{
    public InputField nickName;
    public Button musicToggleOn;
    public Button musicToggleOff;

    /// <summary>
    /// Mirrors LocalSettings.MusicStatus; of the two buttons, only the one matching this value is
    /// shown.
    /// </summary>
    bool musicStatus;

    void Start()
    {
        nickName.text = BookManager.profile.nickName;

        musicStatus = LocalSettings.MusicStatus;
        musicToggleOn.gameObject.SetActive(musicStatus);
        musicToggleOff.gameObject.SetActive(!musicStatus);
    }

    public void OnMusicToggle()
    {
        musicStatus = !musicStatus;
        musicToggleOn.gameObject.SetActive(musicStatus);
        musicToggleOff.gameObject.SetActive(!musicStatus);
        LocalSettings.MusicStatus = musicStatus;
    }

    public void OnTerms()
    {
        // The terms text is a localized format string that takes the application's product name.
        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(string.Format(111191.Localized(), Application.productName),false,(yes)=>{ });
    }

    public void OnHelp()
    {
        Base.gameManager.OpenPopup<Popup_ConfirmBox>().Setup(111190,false, (yes) => { });
    }

    public void OnSurvay()
    {
        Application.OpenURL("https://survey.example/form");
    }

    public void OnMoreGames()
    {
        Application.OpenURL(Base.gameManager.config.norbevexMoreGamesLink);
    }

    /// <summary>
    /// When the salted MD5 of the typed nickname equals the stored hash, enables the console logger
    /// and closes through base.Back, skipping the override so the nickname is not saved.
    /// </summary>
    public void OnEditText(string text)
    {
        if (nickName.text.ComputeMD5(Core.Salt) == "DB5B6669B347BAC764CEDBDB65BBCBFE")
        {
            TelreTro.Console.Logger.Enabled = true;
            base.Back();
        }
    }

    public override void Back()
    {
        // The raw text decides whether anything changed, but the cleaned text is what the server
        // gets.
        if (nickName.text != BookManager.profile.nickName)
            Base.gameManager.network.SetNickname(nickName.text.CleanFromCode().CleanForPersian(),() => OnAfterUpdate());
        else
            base.Back();
    }

    /// <summary>
    /// Closes through base.Back, skipping the nickname check in the override.
    /// </summary>
    void OnAfterUpdate()
    {
        base.Back();
    }
}
