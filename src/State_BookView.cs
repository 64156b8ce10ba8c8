using TelreTro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Book;
using UnityEngine.UI;

/// <summary>
/// Main screen in gameplay that is represent the story
/// </summary>
public class State_BookView : GameState
{
    #region VARIABLES
    public ParameterReward prefabParameterReward;       // Popup shows reward parameter and value
    public ParameterBarItem prefabParameterBarItem;     // Parameter item in the status bar
    public DialogCharacter prefabRightDialog;           // Right character type message in the dialog
    public DialogCharacter prefabLeftDialog;            // Left character type message in the dialog
    public DialogChoice prefabNarratorDialog;           // Center character type message in the dialog 
    public RectTransform parameterBar;                  // Parameter status bar holder
    public RectTransform background;                    // Background holder
    public Button backgroundButton;                     // Button on background to go to the next dialog
    public LocalText playTimeText;                      // Play time value
    /// <summary>
    /// One shared instance serves every one-second wait in this state.
    /// </summary>
    private WaitForSeconds waitForOneSeconds = new WaitForSeconds(1);    // Play time counter
    /// <summary>
    /// Appears after ten idle seconds on dialogs without choices, as a prompt to tap.
    /// </summary>
    public GameObject hand;                             // Clouse hand visual on repeating taping
    private StoryModel story;                           // Story data that is this gameplay state
    private List<ParameterBarItem> parameterItems;      // Parameter items that are in the parameter bar
    private DialogChoice currentDialog;                 // Current dialog prefab that is in the gameplay
    private DialogData dialog;                          // Current dialog data
    private MusicPlayer musicPlayer;                    // Music player component handler
    private BlenderVector2 backgroundPosition = new BlenderVector2(0, 0, 5, BlenderVector2.BlendMode.Acceleration); // Position of the background on dialogs
    private float backgroundBound;                      // Max value to backgroundPosiiton
    private int backgroundId;                           // Current background data
    private int characterId;                            // Current character data
    /// <summary>
    /// Negative means the hand timer is off.
    /// </summary>
    private float handTime = -1;                        // Time to display the hand
    /// <summary>
    /// Cleared for 0.7 seconds after each background tap so quick repeated taps do not skip more
    /// than one dialog.
    /// </summary>
    private bool canSkipDialog = true;
    #endregion


    #region  SETUP
    /// <summary>
    /// Current story data
    /// </summary>
    public StoryModel Data { get { return story; } }
    /// <summary>
    /// Setting story data
    /// </summary>
    /// <param name="storyModel">Current story</param>
    /// <returns>Current instance</returns>
    public State_BookView Setup(StoryModel storyModel)
    {
        story = storyModel;
        return this;
    }
    #endregion

    #region VIEW
    /// <summary>
    /// Starting the state, initializing the value, data, parameters and view
    /// </summary>
    IEnumerator Start()
    {
        // Blocks setup until the ad callback fires; ShowInterstitialAdd calls it right away, so
        // the loop never waits.
        bool waitForAd = true;
        ShowInterstitialAdd(VideoAdManager.AdType.InterstitialBanner, () =>
        {
            waitForAd = false;
        });
        while (waitForAd) yield return waitForOneSeconds;
        // Getting component
        musicPlayer = GetComponent<MusicPlayer>();
        // Hide all and initializeing
        HideAll();
        // The bar is built before story.Initialize and shows the progress values as they are at
        // this point.
        InitializeParameterBar();
        // initializing the story
        story.Initialize();
        // Waiting for full initializing
        yield return waitForOneSeconds;
        // Update view
        gameManager.ClosePopup(true);
        // UpdateView must run after the background holder exists, because it clones the background
        // into it.
        UpdateView();
        // Setting background data
        backgroundBound = (background.rect.width - background.parent.AsRectTransform().rect.width) / 2;

        // Sendin google analytic data
        AnalyticsManager.Send(AEvent.story_open);
        // Runs for the life of the state and counts play time in whole seconds into the saved
        // progress.
        for (;;)
        {
            // Setting playTime
            var time = TimeSpan.FromSeconds(story.chapterProgress.playTime++);
            // Hours have no padding and minutes and seconds are padded, e.g. 3725 seconds shows
            // "1:02:05".
            playTimeText.SetText(time.Hours + ":" + time.Minutes.ToString("0#") + ":" + time.Seconds.ToString("0#"));
            yield return waitForOneSeconds;
        }
    }
    /// <summary>
    /// Update the animation move the background on center and side dialogs
    /// </summary>
    void Update()
    {
        // Moves the background only while the blend is still changing, and keeps x inside the
        // bounds so the image edges never show.
        if (backgroundPosition.Update(Time.deltaTime))
        {
            Vector2 position = backgroundPosition.current;
            position.x = Mathf.Clamp(position.x, -backgroundBound, backgroundBound);
            background.anchoredPosition = position;
        }
        // Counts down only while a dialog is loaded and the timer is set.
        if (dialog != null && handTime > 0)
        {
            handTime -= Time.deltaTime;
            if (handTime <= 0) hand.SetActive(true);
        }
    }
    /// <summary>
    /// Update view by checking the dialog id
    /// </summary>
    void UpdateView()
    {
        // Reset values
        handTime = -1;
        // Each dialog resets the hand; EmptyDialog and NormalDialog may turn the timer back on.
        hand.SetActive(false);
        // Get data
        dialog = story.GetDialog(story.chapterProgress.dialogId);
        // Update data
        UpdateBackgroundAndMusic();
        // Google analytics value
        AnalyticsManager.Set(AParam.value_dialog_number, dialog.id);
        // Update params, before the end saves the progress
        BookUtility.UpdateParametersFromDialog(story.chapterProgress, dialog);
        // If is story end, the state leaves without showing the rewards
        if (dialog.IsEnd) { TheEnd(); return; }
        else switch (dialog.Type)
            {
                // Center dialog with character narator
                case DialogData.DialogType.Empty: EmptyDialog(); break;
                // Center dialog
                case DialogData.DialogType.Normall: NormalDialog(); break;
                // Character selecting
                case DialogData.DialogType.SelectCharacter: SelectCharacter(); break;
                // Character body editing
                case DialogData.DialogType.SelectBody: SelectBody(); break;
                // Character hair editing
                case DialogData.DialogType.SelectHair: SelectHair(); break;
                // Name editing 
                case DialogData.DialogType.SetName: SetName(); break;
            }
        // Rewards are applied to progress first, so the bar and reward popups show the new totals.
        UpdateParameterBar();
        // Displaying params
        StartCoroutine(DisplayRewardParams(dialog));
    }
    /// <summary>
    /// Display rewploard param value if even rewardad
    /// </summary>
    /// <param name="dlg">Current dialog</param>
    IEnumerator DisplayRewardParams(DialogData dlg)
    {
        // Only the first three parameters are tracked; rewards beyond the book's parameter count
        // are skipped.
        for (int index = 0; dlg.HasParameter && index < dlg.p.Length; index++)
        {
            if (story.book.parameters.Count > index && dlg.p[index] != 0)
            {
                // Shown one at a time, one second apart.
                ParameterReward rewardParam = prefabParameterReward.Clone<ParameterReward>().Setup(story.book.parameters[index].icon, dlg.p[index]);
                // Uses the current dialog field rather than dlg, so if the dialog changes during
                // the waits the offset follows the new speaker. Player rewards go left, narrator
                // rewards near the center and others to the right.
                if (dialog.CharacterIsPlayer) rewardParam.rectTransform.SetAnchordPositionX(rewardParam.rectTransform.anchoredPosition.x + UnityEngine.Random.Range(-200, -150));
                else if (dialog.CharacterIsNarative) rewardParam.rectTransform.SetAnchordPositionX(rewardParam.rectTransform.anchoredPosition.x + UnityEngine.Random.Range(-50, 50));
                else rewardParam.rectTransform.SetAnchordPositionX(rewardParam.rectTransform.anchoredPosition.x + UnityEngine.Random.Range(150, 200));
                rewardParam.gameObject.SetActive(true);
                yield return new WaitForSeconds(1);
            }
        }
    }
    /// <summary>
    /// Update background and music data
    /// </summary>
    void UpdateBackgroundAndMusic()
    {
        // Getting music data then play it
        musicPlayer.Play(story.chapter.musics.Find(x => x.id == dialog.MusicId));
        // Checking background data
        if (dialog.BackgroundId != 0 && dialog.BackgroundId != backgroundId)
        {
            // An id with no background entry, or an asset that cannot be found, keeps the old
            // background and leaves backgroundId unchanged.
            BackgroundData backgroundData = story.chapter.backgrounds.Find(x => x.id == dialog.BackgroundId);
            if (backgroundData != null)
            {
                AssetItem backgroundAsset = BookUtility.GetAssetItem(backgroundData.assetId, AssetTypes.Background);
                if (backgroundAsset != null)
                {
                    backgroundId = dialog.BackgroundId;
                    // Clears the old background before adding the new one, so only one is ever
                    // shown.
                    background.RemoveChildren();
                    GameObject backgroundGameObject = backgroundAsset.Clone<AssetItem>(background, false).gameObject.RefreshMaterials();
                    Image imageComponent = backgroundGameObject.transform.GetComponent<Image>(true, true);
                    if (imageComponent != null)
                    {
                        BookUtility.SetAssetBackgroundEffect(imageComponent, backgroundData, gameManager.defaults.backgroundEffects);
                    }
                }
            }
        }
        // Update background position, the default position or 0 position
        backgroundPosition.blendMode = BlenderVector2.BlendMode.StaticSpeed;
        // Moves at a steady speed by default; NormalDialog switches this to acceleration and
        // offsets it by speaker side.
        backgroundPosition.value = dialog.BackgroundPosition;
    }
    /// <summary>
    /// Hide all items
    /// </summary>
    void HideAll()
    {
        // Setting this to -1 makes the next NormalDialog always create a fresh dialog prefab.
        characterId = -1;
        if (currentDialog) currentDialog.Hide();
    }
    /// <summary>
    /// Empty dialog is a center dialog without tellar
    /// </summary>
    void EmptyDialog()
    {
        // Hide current dialog first
        if (currentDialog) currentDialog.Hide();
        // Setting hand time
        characterId = 0;
        // Shows the hand after ten seconds without a tap.
        handTime = 10;
    }
    /// <summary>
    /// Normal dialog contains ceter dialog without tellar, right dialog and left dialog
    /// </summary>
    void NormalDialog()
    {
        // check last character data
        var refresh = characterId != dialog.CharacterId;
        // Setting character data id
        characterId = dialog.CharacterId;
        // characterData.side is used below with no null check, so each dialog must resolve to a
        // character.
        CharacterData characterData = story.GetCharacterData(dialog);
        // Create new current dialog if its null or refresh is true
        if (refresh)
        {
            // A new prefab is made only when the speaker changes; the same speaker reuses the
            // current one.
            if (currentDialog) currentDialog.Hide();
            switch (characterData.side)
            {
                // Center dialog
                case CharacterData.Side.Center:
                    currentDialog = prefabNarratorDialog.Clone<DialogChoice>(transform);
                    break;
                // Left dialog
                case CharacterData.Side.Left:
                    currentDialog = prefabLeftDialog.Clone<DialogCharacter>(transform);
                    break;
                //Right dialog
                case CharacterData.Side.Right:
                    currentDialog = prefabRightDialog.Clone<DialogCharacter>(transform);
                    break;
            }
        }
        // Update current dialog data
        if (currentDialog) currentDialog.UpdateData(dialog, this);
        // Update background position
        switch (characterData.side)
        {
            // Shifts the background 20 units away from the side of the speaker.
            case CharacterData.Side.Center:
                backgroundPosition.value = dialog.BackgroundPosition;
                break;
            case CharacterData.Side.Left:
                backgroundPosition.value = dialog.BackgroundPosition + Vector2.right * 20;
                break;
            case CharacterData.Side.Right:
                backgroundPosition.value = dialog.BackgroundPosition + Vector2.left * 20;
                break;
        }
        // Animating background position
        backgroundPosition.blendMode = BlenderVector2.BlendMode.Acceleration;
        // Clouse hand time
        if (!dialog.HasChoices) handTime = 10;
    }
    /// <summary>
    /// Select player character 
    /// </summary>
    void SelectCharacter()
    {
        HideAll();
        // Get all characters
        List<CharacterData> characters = dialog.HasChoices ? BookUtility.GetCharacterList(dialog, story.chapter.players) : story.chapter.players;
        // If dialog is friend chapter and character list is lessthan two then go to next dialog
        if (characters.Count < 2)
        {
            // With fewer than two characters the choice is skipped and the first choice's target
            // is used, so Choices must not be empty.
            GoToNextDialog(dialog.Choices[0].Next);
            return;
        }
        // Open popup to select player character
        Base.gameManager.OpenPopup<Popup_SelectCharacter>()
            .Setup(story, dialog.id, characters, (response) =>
            {
                // If response is null user want to cancel and should back to prev state
                if (response != null)
                {
                    // Setting chapter progress
                    story.chapterProgress.characterId = response.id;
                    // The character's name, body and hair become the starting values, replacing
                    // any earlier edits.
                    story.chapterProgress.characterName = response.name;
                    story.chapterProgress.characterBody = response.body;
                    story.chapterProgress.characterHair = response.hair;
                    // Google analytic events
                    AnalyticsManager.Send(AEvent.story_choice);
                    // Go to next dialog
                    ChoicesData choice = dialog.GetSelectedChoice(response);
                    // If no choice matches, 0 is passed; on a dialog with choices that leaves the
                    // view where it is.
                    GoToNextDialog(choice != null ? choice.Next : 0);
                }
                else GoToNextDialog(0);
            });
    }
    /// <summary>
    /// Select body for player character
    /// </summary>
    void SelectBody()
    {
        HideAll();
        // Getting player character data
        AssetData characterData = BookUtility.GetCharacterAssetData(story.chapter, story.chapterProgress.characterId);
        // Open popup 
        Base.gameManager.OpenPopup<Popup_EditCharacter>()
            .Setup(story, dialog.id, story.chapterProgress.characterBody,
                characterData, Popup_EditCharacter.EditType.Body, (response) =>
                {
                    // A null response keeps the current body but still moves on.
                    if (response != null)
                    {
                        // Set player body
                        story.chapterProgress.characterBody = response.body;
                        // Google analytics events
                        AnalyticsManager.Send(AEvent.story_body);
                    }
                    // Go to next dialog
                    GoToNextDialog();
                });
    }
    /// <summary>
    /// Select hair for player character
    /// </summary>
    void SelectHair()
    {
        HideAll();
        // Getting player character data
        AssetData characterData = BookUtility.GetCharacterAssetData(story.chapter, story.chapterProgress.characterId);
        // Open popup
        Base.gameManager.OpenPopup<Popup_EditCharacter>().Setup(story, dialog.id, story.chapterProgress.characterBody,
            characterData, Popup_EditCharacter.EditType.Hair, (response) =>
            {
                // Sends the same analytics event as the body edit.
                if (response != null)
                {
                    // Set player hair
                    story.chapterProgress.characterHair = response.hair;
                    // Google analytics events
                    AnalyticsManager.Send(AEvent.story_body);
                }
                // Go to next dialog
                GoToNextDialog();
            });
    }
    /// <summary>
    /// Set name for player character
    /// </summary>
    void SetName()
    {
        // The callback always gets a name; this popup cannot be closed without confirming.
        HideAll();
        // Open popup
        Base.gameManager.OpenPopup<Popup_SetCharacterName>().Setup(story.theme, dialog.Text, story.chapterProgress.characterName, (response) =>
        {
            // Set player name
            story.chapterProgress.characterName = response;
            // Go to next dialog
            GoToNextDialog();
        });
    }
    /// <summary>
    /// Trigger at the end of the story
    /// </summary>
    void TheEnd()
    {
        // Setting story data
        story.chapterProgress.status = ChapterProgress.Status.Compeleted;
        // Back to book preview
        Back();
    }
    #endregion

    #region PARAMS
    /// <summary>
    /// Initialize the peremeter status bar
    /// </summary>
    void InitializeParameterBar()
    {
        // Checking to stay without parameter status bar
        if (story.book.parameters.Count == 0) return;
        // Initializing
        parameterItems = new List<ParameterBarItem>();
        // One bar item per book parameter, up to three, each tied to param1..param3 in order.
        if (story.book.parameters.Count > 0) parameterItems.Add(prefabParameterBarItem.Clone<ParameterBarItem>(parameterBar).Setup(story.book.parameters[0], story.chapterProgress, OnParameterClick).UpdateData(1));
        if (story.book.parameters.Count > 1) parameterItems.Add(prefabParameterBarItem.Clone<ParameterBarItem>(parameterBar).Setup(story.book.parameters[1], story.chapterProgress, OnParameterClick).UpdateData(2));
        if (story.book.parameters.Count > 2) parameterItems.Add(prefabParameterBarItem.Clone<ParameterBarItem>(parameterBar).Setup(story.book.parameters[2], story.chapterProgress, OnParameterClick).UpdateData(3));
        foreach (var item in parameterItems) item.gameObject.SetActive(true);
    }
    /// <summary>
    /// UPdate the peremeter status bar
    /// </summary>
    void UpdateParameterBar()
    {
        // Relies on the bar having been built for the same parameter count.
        if (story.book.parameters.Count > 0) parameterItems[0].UpdateData(1);
        if (story.book.parameters.Count > 1) parameterItems[1].UpdateData(2);
        if (story.book.parameters.Count > 2) parameterItems[2].UpdateData(3);
    }
    /// <summary>
    /// Trigger on the peremeter popup click
    /// </summary>
    /// <param name="paramItem">Current clicked peremeter data</param>
    void OnParameterClick(ParameterBarItem paramItem)
    {
        // The popup shows the value cached in the bar item, which UpdateParameterBar refreshes.
        Base.gameManager.OpenPopup<Popup_ParameterInfo>().Setup(paramItem.data.name, paramItem.paramIcon.sprite, paramItem.value, () =>
        {
        });
    }
    /// <summary>
    /// Trigger on the story setting popup click
    /// </summary>
    public void OnStorySettings()
    {
        Base.gameManager.OpenPopup<Popup_StorySettings>().Setup(story.book, story.chapterInfo, dialog);
    }
    #endregion

    #region HANDLERS
    /// <summary>
    /// Trigger on the choice selected at gameplay dialog
    /// </summary>
    /// <param name="choice">Selected choice data</param>
    public void OnSelectChoice(ChoicesData choice)
    {
        // Google analytic events
        AnalyticsManager.Send(AEvent.story_choice);
        // Check required params of choice to go next or not
        if (choice.RequiredParam0 > 0)
        {
            // Only the first requirement above zero is checked; RequiredParam0 is compared with
            // param1, and so on. When the stat is too low the popup shows the reader's current
            // amount.
            if (choice.RequiredParam0 <= story.chapterProgress.param1)
                GoToNextDialog(choice.Next);
            else
                gameManager.OpenPopup<Popup_InsufficientResource>().Setup(BookUtility.GetChoiceRequirementName(story.book, choice), BookUtility.GetChoiceRequirementIcon(story.book, choice), story.chapterProgress.param1);
        }
        else if (choice.RequiredParam1 > 0)
        {
            if (choice.RequiredParam1 <= story.chapterProgress.param2)
                GoToNextDialog(choice.Next);
            else
                gameManager.OpenPopup<Popup_InsufficientResource>().Setup(BookUtility.GetChoiceRequirementName(story.book, choice), BookUtility.GetChoiceRequirementIcon(story.book, choice), story.chapterProgress.param2);
        }
        else if (choice.RequiredParam2 > 0)
        {
            if (choice.RequiredParam2 <= story.chapterProgress.param3)
                GoToNextDialog(choice.Next);
            else
                gameManager.OpenPopup<Popup_InsufficientResource>().Setup(BookUtility.GetChoiceRequirementName(story.book, choice), BookUtility.GetChoiceRequirementIcon(story.book, choice), story.chapterProgress.param3);
        }
        else GoToNextDialog(choice.Next);
    }
    /// <summary>
    /// Go to next dialog
    /// </summary>
    public void GoToNextDialog(int dialogId = 0)
    {
        // If is a simple dialog then go to next id
        if (!dialog.HasChoices)
        {
            // Dialogs without choices ignore the argument and follow their own Next.
            story.chapterProgress.dialogId = dialog.Next;
            UpdateView();
        }
        // If dialog has choice and next id is not zero then go to choice next id
        else if (dialog.HasChoices && dialogId != 0)
        {
            // On a dialog with choices, an id of 0 does nothing, so a background tap cannot skip a
            // choice.
            story.chapterProgress.dialogId = dialogId;
            UpdateView();
        }
    }
    /// <summary>
    /// Trigger on the background click
    /// </summary>
    public void OnBackgroundClick()
    {
        // Check dialog fill speed to  skip or not
        if (currentDialog != null && currentDialog.Skip() == false)
            return;

        // Check delay time to prevent multyple tap
        if (canSkipDialog == false)
            return;
        // Lock skip for a moment to prevent multy tap issue
        canSkipDialog = false;
        // DelayCall re-enables tapping after 0.7 seconds.
        DelayCall(.7f, () =>
        {
            canSkipDialog = true;
        });
        // Go to next dialog
        GoToNextDialog();
    }
    /// <summary>
    /// Handle Exit the game
    /// </summary>
    public override void Back()
    {
        // Progress is saved locally before the network call, so it survives if the app closes
        // before the server answers.
        base.Back();
        // Setting chapter progress, if user close the application before server response data will save locally
        Book.BookManager.profile.UpdateChapterProgress(story.chapterProgress);
        // Send chapter progress then check response data to open popups
        var loader = gameManager.OpenPopup<Popup_Loader>();
        // The loader is shown while the ad runs and closed before the save request is sent.
        ShowInterstitialAdd(VideoAdManager.AdType.InterstitialVideo, ()=> {
            loader.Close();
            // This callback can run after the state is gone; it reads only fields that stay in
            // memory.
            gameManager.network.SetChapterProgress(story.chapterProgress, (walletTransaction) =>
            {
                // Checking if the story end then open end story view publisher feedback
                if (dialog.IsEnd)
                {
                    // A null transaction means no reward was returned; the end popups still open.
                    if (walletTransaction != null)
                    {
                        // sinking & sending story end event message
                        AnalyticsManager.SinkSource(walletTransaction.walletChange[0], walletTransaction.walletChange[1], "end_chapter_reward");
                        // The story end event is sent only when a transaction came back.
                        AnalyticsManager.Send(AEvent.story_end);
                    }
                    // Open meta story
                    Base.gameManager.OpenPopup<Popup_VitrineInfo>().Setup(story.book, BookUtility.LatestChanpterInfo(story.book));
                    // Open rate popup
                    gameManager.OpenPopup<Popup_RateChapter>().Setup(story, (userRate, filled) =>
                    {
                        // If user rate the story and get reward and was logined then display reward popup
                        if (walletTransaction != null)
                            if ((walletTransaction.walletChange[0] > 0 || walletTransaction.walletChange[1] > 0))
                                gameManager.OpenPopup<Popup_Reward>().Setup(story, walletTransaction.walletChange[0], walletTransaction.walletChange[1], () => { });
                    });
                }
                else
                {
                    // Buttom back pressd event
                    AnalyticsManager.Send(AEvent.story_back);
                    // Back to meta story
                    Base.gameManager.OpenPopup<Popup_VitrineInfo>().Setup(story.book, BookUtility.LatestChanpterInfo(story.book));
                    // Display tutorial on story cancelling
                    TutorialModel.DisplayOnce(gameManager.tutorials.cancelStory);
                }
            });
        });
    }
    /// <summary>
    /// Handle Exit the game
    /// </summary>
    void OnApplicationQuit()
    {
        // Setting chapter progress, if user close the application before server response data will save locally
        gameManager.network.SetChapterProgress(story.chapterProgress, (playerReward) =>
        {
        });
    }

    /// <summary>
    /// Calls the callback right away, so every caller goes on at once.
    /// </summary>
    void ShowInterstitialAdd(VideoAdManager.AdType adType, System.Action callback)
    {
        callback();
    }
    #endregion
}
