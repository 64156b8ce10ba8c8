using UnityEngine.UI;
using TelreTro;
using Book;

/// <summary>
/// Story settings popup to display at gameplay view
/// </summary>
public class Popup_StorySettings : GameState
{
    #region VARIABLES
    public Button musicToggleOn;        // Toggle music on button
    public Button musicToggleOff;       // Toggle music off button
    private BookData book;              // Current book data
    #endregion


    #region SETUP
    /// <summary>
    /// Setup the story
    /// </summary>
    /// <param name="bookData">Current book data</param>
    /// <param name="chapterInfo">Current chapter INfo</param>
    /// <param name="dlg">Current dialog</param>
    /// <returns>Current instance</returns>
    public Popup_StorySettings Setup(BookData bookData, ChapterInfo chapterInfo, DialogData dlg)
    {
        // Only the book is kept, for sharing; the chapter and dialog arguments are not stored.
        book = bookData;
        // Setting music status
        musicToggleOn.gameObject.SetActive(LocalSettings.MusicStatus);
        musicToggleOff.gameObject.SetActive(!LocalSettings.MusicStatus);
        return this;
    }
    #endregion

    #region HANDLERS
    /// <summary>
    /// Toggle to the music on and off
    /// </summary>
    public void OnMusicToggle()
    {
        // Flips the saved setting and swaps which button is visible.
        LocalSettings.MusicStatus = !LocalSettings.MusicStatus;
        musicToggleOn.gameObject.SetActive(LocalSettings.MusicStatus);
        musicToggleOff.gameObject.SetActive(!LocalSettings.MusicStatus);
    }
    /// <summary>
    /// Handle share from story setting popup
    /// </summary>
    public void OnShare()
    {
        // Closes this popup first, so the share flow is not opened underneath it.
        Back();
        gameManager.ShareInGame(book);
    }
    /// <summary>
    /// Hnadle back to main but is a scene now
    /// </summary>
    public void BackToMain()
    {
        // Closes the popups and then runs Back on the current state, which saves progress for the
        // book view.
        gameManager.ClosePopup(true);
        gameManager.CurrentState.Back();
    }
    #endregion
}
