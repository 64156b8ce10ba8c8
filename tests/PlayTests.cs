/*
 * Drives chapter 101 of book 1 through the game harness and checks both what the reader sees and
 * what the shared ChapterProgress object records. It then checks the chapter loader, StoryModel
 * and BookUtility rules directly, without the UI. The play tests share four helpers: ToChapter
 * reaches the first dialog, Next taps until the dialog id changes, Opened waits for a popup of a
 * given type, and Playing looks for a music AssetItem among the engine roots. Each play test
 * builds its own Harness in a using block. The rule tests load the 101.json file from the data
 * folder beside the test assembly and build a StoryModel over a fresh profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Book;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
	/// <summary>Clears the start-up popups, opens book 1 and starts its free chapter 101.</summary>
	static ChapterProgress ToChapter(Harness h)
	{
		// The tests keep the returned progress object and read its dialogId, param and character
		// fields again after later taps, so they depend on it being the same instance the view
		// updates.
		return h.ToClearShelf().Read(1).Data.chapterProgress;
	}

	/// <summary>Taps the background until the next dialog shows (the first tap may only finish the typing).</summary>
	static void Next(Harness h, ChapterProgress progress)
	{
		// The id is captured before the loop so the predicate compares against the dialog that was
		// showing when Next was called. A tap that only completes the typing leaves dialogId
		// unchanged, so the loop taps again.
		var id = progress.dialogId;
		h.Run(() =>
		{
			h.Do("tap State_BookView.OnBackgroundClick");
			return progress.dialogId != id;
		});
	}

	static T Opened<T>(Harness h, TelreTro.GameState after = null) where T : TelreTro.GameState
	{
		// The predicate fails while the current popup is still the instance passed as after. This
		// lets a caller wait for a second popup of the same type, as with the two
		// Popup_EditCharacter steps.
		h.Run(() => h.game.CurrentPopup is T && h.game.CurrentPopup != after);
		return (T)h.game.CurrentPopup;
	}

	static AssetItem Playing(int music)
	{
		// Each root is checked for an AssetItem of music type with the given id. FirstOrDefault
		// returns null when the track is gone, which the first test uses to check that track 1
		// stopped.
		return Engine.Roots.Select(x => x.GetComponent<AssetItem>()).FirstOrDefault(x => x != null && x.type == AssetTypes.Music && x.id == music);
	}

	[Fact]
	public void ChapterPlaysTypedDialogsBackgroundsMusicChoicesTimersAndRewards()
	{
		using (var h = new Harness())
		{
			var progress = ToChapter(h);
			var view = (State_BookView)h.game.CurrentState;
			Assert.Equal(1, view.background.GetComponentInChildren<AssetItem>().id);
			Assert.NotNull(Playing(1));
			// The first tap reaches the character selection. Character 2 is picked, the proposed
			// name is confirmed unchanged, and the two edit-character popups are confirmed before
			// dialog 6 shows with no popup open.
			Next(h, progress);
			Opened<Popup_SelectCharacter>(h).GetComponentsInChildren<SelectCharacterItem>().First(x => x.data.id == 2).OnSelect();
			h.Do("tap Popup_SelectCharacter.OnConfirm");
			h.Do("tap Popup_SetCharacterName.OnConfirm");
			var body = Opened<Popup_EditCharacter>(h);
			h.Do("tap Popup_EditCharacter.OnConfirmed true");
			// The second edit step is a new Popup_EditCharacter instance, so passing body makes
			// the wait skip the one just confirmed.
			Opened<Popup_EditCharacter>(h, body);
			h.Do("tap Popup_EditCharacter.OnConfirmed true");
			h.Run(() => progress.dialogId == 6 && h.game.CurrentPopup == null);

			// A narrator line types itself in, a tap finishes it; the theme, the new background and the reward show.
			var text = "غروب بود که به باغ قدیمی رسیدی.";
			// After 0.8 s only part of the line is shown. The check accepts any non-empty shown
			// text that is shorter than the full line and is a suffix of it.
			h.Wait(0.8f);
			var shown = h.Find<DialogChoice>().dialogText;
			Assert.True(shown.text.Length > 0 && shown.text.Length < text.Length && text.EndsWith(shown.text), shown.text);
			// A single tap here completes the typing without advancing, so dialogId is still 6
			// afterwards.
			h.Do("tap State_BookView.OnBackgroundClick");
			Assert.Equal(text, shown.text);
			Assert.Equal(6, progress.dialogId);
			Assert.Equal(StoryModel.Theme.dialogFontSize, shown.fontSize);
			var background = view.background.GetComponentInChildren<AssetItem>();
			Assert.Equal(2, background.id);
			// Assert.Same checks that the background image uses the very material at index 1 of
			// defaults.backgroundEffects.
			Assert.Same(h.game.defaults.backgroundEffects[1], background.GetComponent<Image>().material);
			Assert.Equal("+۱", h.Find<ParameterReward>().countLabel.text);
			Assert.Equal(new[] { "1", "0", "0" }, view.parameterBar.GetComponentsInChildren<ParameterBarItem>().Select(x => x.paramValue.target.text));
			// With no tap for 10 s, the view's hand hint becomes active.
			h.Wait(10);
			Assert.True(view.hand.activeSelf);

			// Characters speak with their name and portrait; the gardener's line changes the music.
			Next(h, progress);
			h.Wait(2);
			var grandma = h.Find<DialogCharacter>();
			Assert.Equal("مادربزرگ", grandma.characterName.text);
			Assert.Equal("خوش آمدی آرش! سال‌ها منتظرت بودم.", grandma.dialogText.text);
			Assert.Equal(1, grandma.preview.body.id);
			Next(h, progress);
			// The volume is compared to three decimal places right after the tap. The old track is
			// only checked after a further 2 s, when no AssetItem for music 1 remains.
			Assert.Equal(0.6f, Playing(2).GetComponent<AudioSource>().volume, 3);
			h.Wait(2);
			Assert.Null(Playing(1));
			Next(h, progress);
			// These param values are reached after the dialogs seen so far, starting from the 1,
			// 0, 0 shown on the bar at dialog 6.
			Assert.Equal(new[] { 2, 2, 1 }, new[] { progress.param1, progress.param2, progress.param3 });
			h.Do("tap ParameterBarItem#1.OnClick");
			Assert.Contains("شجاعت 2", Opened<Popup_ParameterInfo>(h).paramValue.target.text);
			h.Do("back");
			h.Run(() => h.game.CurrentPopup == null);

			// Choices: an unmet requirement shows the shortfall, a paid one without the gems the low-currency popup, a met one goes on.
			Next(h, progress);
			// The wait ends only once all four ChoiceItem objects exist.
			h.Run(() => h.Find<DialogChoice>().content.GetComponentsInChildren<ChoiceItem>().Length == 4);
			// Shown again before its choices are all in, the dialog lists one set of them.
			var choices = h.Find<DialogChoice>();
			choices.UpdateData(view.Data.GetDialog(progress.dialogId), view);
			choices.UpdateData(view.Data.GetDialog(progress.dialogId), view);
			// The 3 s wait lets any delayed choice creation from the two UpdateData calls finish
			// before the items are counted.
			h.Wait(3);
			Assert.Equal(4, choices.content.GetComponentsInChildren<ChoiceItem>().Length);
			Assert.Equal("۵", h.Find<DialogChoice>().content.GetComponentsInChildren<ChoiceItem>()[1].choiceRequirementValue.text);
			h.Do("tap ChoiceItem#3.OnSelect");
			Assert.Equal("هوش 1", Opened<Popup_InsufficientResource>(h).paramValue.target.text);
			h.Do("back");
			h.Run(() => h.game.CurrentPopup == null);
			// Four gems is one short of the paid choice, whose label shows a price of 5. Tapping
			// it therefore only logs the low-currency screen, and dialogId stays 10.
			BookManager.profile.Gems = 4;
			h.Do("tap ChoiceItem#2.OnSelect");
			Assert.Contains("screen Popup_LowCurrency", h.Log());
			h.game.ClosePopup(true);
			h.Run(() => h.game.CurrentPopup == null);
			Assert.Equal(10, progress.dialogId);
			// The first choice has neither a requirement nor a price, so a single tap moves the
			// story from dialog 10 to dialog 11.
			h.Do("tap ChoiceItem#1.OnSelect");
			Assert.Equal(11, progress.dialogId);

			// A timed choice moves on by itself; the play time counts.
			Next(h, progress);
			Assert.Equal(14, progress.dialogId);
			Assert.True(h.Find<DialogChoice>().timer.activeSelf);
			// The 10.5 s wait is just past the 10 s Time that the loader test reads from
			// dialogs[13], so the timer alone moves dialog 14 to dialog 15.
			h.Wait(10.5f);
			Assert.Equal(15, progress.dialogId);
			// By now the waits and steps add up to more than 20 s of play time. The label pattern
			// expects minutes, a two-digit seconds field with a leading zero, then another two
			// digits.
			Assert.True(progress.playTime > 20);
			Assert.Matches(@"^0:0\d:\d\d$", view.playTimeText.target.text);
		}
	}

	[Fact]
	public void PlayerChoosesACharacterNamesItAndBuysABody()
	{
		using (var h = new Harness())
		{
			var progress = ToChapter(h);
			Next(h, progress);
			var select = Opened<Popup_SelectCharacter>(h);
			var items = select.GetComponentsInChildren<SelectCharacterItem>();
			// Of the three playable characters, only character 3 shows a price label, with 10.
			// Confirm stays disabled until a character is selected.
			Assert.Equal(new[] { 1, 2, 3 }, items.Select(x => x.data.id));
			Assert.Equal(new[] { false, false, true }, items.Select(x => x.priceLabel.parentRectTransform.gameObject.activeSelf));
			Assert.Equal("10", items[2].priceLabel.target.text);
			Assert.False(select.confirmButton.interactable);
			items[2].OnSelect();
			h.Do("tap Popup_SelectCharacter.OnConfirm");

			var name = Opened<Popup_SetCharacterName>(h);
			Assert.Equal("نگار", name.nameInput.text);
			h.Do("type Popup_SetCharacterName.nameInput مه");
			// The change handler is tapped after each typing so the confirm button is
			// re-evaluated. A two-letter name leaves it disabled; the full name lets the confirm
			// go through.
			h.Do("tap Popup_SetCharacterName.OnInputTextChanged");
			Assert.False(name.confirmButton.interactable);
			h.Do("type Popup_SetCharacterName.nameInput مهتاب");
			h.Do("tap Popup_SetCharacterName.OnInputTextChanged");
			h.Do("tap Popup_SetCharacterName.OnConfirm");

			var body = Opened<Popup_EditCharacter>(h);
			// The default body has no price, so its price label is hidden until OnChange 1 picks a
			// part costing 3.
			Assert.False(body.priceLabel.parentRectTransform.gameObject.activeSelf);
			// Shown again with the same parts, the preview keeps one set of them.
			body.UpdatePreview();
			h.Wait(0.5f);
			var parts = body.preview.GetComponentsInChildren<CharacterItem>().Length;
			body.UpdatePreview();
			h.Wait(0.5f);
			Assert.Equal(parts, body.preview.GetComponentsInChildren<CharacterItem>().Length);
			h.Do("tap Popup_EditCharacter.OnChange 1");
			Assert.Equal("3", body.priceLabel.target.text);
			Assert.True(body.priceLabel.parentRectTransform.gameObject.activeSelf);
			h.Do("tap Popup_EditCharacter.OnConfirmed true");
			Opened<Popup_EditCharacter>(h, body);
			// On the second edit step a change is made and then backed out of, and characterHair
			// still ends at 1 in the saved progress.
			h.Do("tap Popup_EditCharacter.OnChange 1");
			h.Do("back");
			h.Run(() => progress.dialogId == 6 && h.game.CurrentPopup == null);

			Assert.Equal(new object[] { 3, "مهتاب", 1, 1 }, new object[] { progress.characterId, progress.characterName, progress.characterBody, progress.characterHair });
			// The gems come from the 20 on the shelf, minus 10 for character 3, minus 3 for the
			// paid body: 20 - 10 - 3 = 7.
			Assert.Equal(7, BookManager.profile.Gems);
			Assert.Equal(new[] { 1002, 1003 }, BookManager.profile.chapterItems);
			Next(h, progress);
			h.Wait(2);
			// The typed name is substituted into the next character line.
			Assert.Contains("مهتاب", h.Find<DialogCharacter>().dialogText.text);
		}
	}
}

public class PlayRuleTests
{
	static ChapterData Sample()
	{
		// The JSON file is read from data/chapters under AppContext.BaseDirectory, so the test run
		// must copy it there.
		return ChapterDataLoader.LoadFromString(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "data", "chapters", "101.json")));
	}

	/// <summary>
	/// The profile owns the given chapter item ids and holds progress for chapter 101 with
	/// character 2 and a set name. The book defines only two parameters, so any third requirement
	/// has no parameter name.
	/// </summary>
	static StoryModel Story(ChapterData chapter, params int[] owned)
	{
		var profile = new ProfileData { chapterItems = new List<int>(owned) };
		profile.chapterProgress.Add(new ChapterProgress(101) { characterId = 2, characterName = "مهتاب", characterBody = 1 });
		var book = new BookData();
		book.parameters.Add(new ParameterInfo { name = "شجاعت" });
		book.parameters.Add(new ParameterInfo { name = "محبت" });
		return new StoryModel(profile, book, new ChapterInfo { id = 101 }, chapter, 0);
	}

	[Fact]
	public void LoaderReadsTheSampleScript()
	{
		var chapter = Sample();
		Assert.Equal(15, chapter.dialogs.Count);
		Assert.Equal(new[] { 3, 2, 2, 2, 4 }, new[] { chapter.players.Count, chapter.characters.Count, chapter.backgrounds.Count, chapter.musics.Count, chapter.items.Count });
		var choice = chapter.dialogs[9];
		// The choice dialog at index 9 has type Normall yet still carries choices; its first
		// choice requires 2, 0, 0.
		Assert.Equal(DialogData.DialogType.Normall, choice.Type);
		Assert.Equal(new[] { 2, 0, 0 }, choice.Choices[0].requires);
		Assert.Equal(DialogData.DialogType.SelectCharacter, chapter.dialogs[1].Type);
		Assert.Equal(new Vector2(-120, 0), chapter.dialogs[5].BackgroundPosition);
		Assert.Equal(10, chapter.dialogs[13].Time);
		Assert.Equal(CharacterData.Side.Right, chapter.characters[1].side);
		Assert.True(chapter.dialogs[14].IsEnd);
		Assert.Empty(ChapterDataLoader.LoadFromString("").dialogs);
	}

	[Fact]
	public void StoryFindsDialogsSpeakersAndItemPrices()
	{
		var chapter = Sample();
		var story = Story(chapter, 1003);
		// GetDialog(0) returns the first dialog, whose id is 1, while GetDialog(12) returns the
		// dialog with id 12.
		Assert.Equal(1, story.GetDialog(0).id);
		Assert.Equal(12, story.GetDialog(12).id);
		var narrator = story.GetCharacterData(chapter.dialogs[5]);
		Assert.Equal(CharacterData.Side.Center, narrator.side);
		// A line spoken by the player resolves to the chosen character 2, with the name and body
		// from progress, face 1 and the left side.
		var player = story.GetCharacterData(chapter.dialogs[8]);
		Assert.Equal(new object[] { 2, "مهتاب", 1, 1, CharacterData.Side.Left }, new object[] { player.id, player.name, player.body, player.face, player.side });
		var gardener = story.GetCharacterData(chapter.dialogs[7]);
		Assert.Equal(new object[] { 11, "باغبان", 2, CharacterData.Side.Right }, new object[] { gardener.id, gardener.name, gardener.face, gardener.side });
		// The sku joins the lowercase type with the three numbers, separated by dots. Here 0,
		// dialog 10 and choice 2 give "choice.0.10.2".
		Assert.Equal("choice.0.10.2", story.GetItemSku(AssetTypes.Choice, 0, 10, 2));
		Assert.Equal(5, story.GetItemPrice("choice.0.10.2"));
		// An sku with no priced item, and the free first choice of dialog 10, both report a price
		// of 0.
		Assert.Equal(0, story.GetItemPrice("body.4.4.1"));
		Assert.Equal(0, story.GetItemPrice("choice.0.10.1"));
	}

	[Fact]
	public void DialogsAddParametersAndNameThePlayer()
	{
		var chapter = Sample();
		var progress = new ChapterProgress(101) { param1 = 1 };
		BookUtility.UpdateParametersFromDialog(progress, chapter.dialogs[8]);
		BookUtility.UpdateParametersFromDialog(progress, chapter.dialogs[6]);
		BookUtility.UpdateParametersFromDialog(progress, new DialogData { p = new[] { 4 } });
		// param1 starts at 1 and the final p = {4} adds 4, so dialogs 8 and 6 together add 1 to
		// it: 1 + 1 + 4 = 6. They also set param2 to 2 and param3 to 1.
		Assert.Equal(new[] { 6, 2, 1 }, new[] { progress.param1, progress.param2, progress.param3 });
		Assert.Equal("خوش آمدی مهتاب!", BookUtility.PrepareDialogText(chapter, new ChapterProgress(101) { characterName = "مهتاب" }, "خوش آمدی {name}!"));
		// With no characterName in progress, {name} is filled from the chosen character 2's data
		// in the chapter instead.
		Assert.Equal("من آرش هستم", BookUtility.PrepareDialogText(chapter, new ChapterProgress(101) { characterId = 2 }, "من {name} هستم"));
	}

	[Theory]
	[InlineData(new int[0], "", 0, false)]
	[InlineData(new[] { 2, 0, 0 }, "شجاعت", 2, true)]
	[InlineData(new[] { 0, 3, 0 }, "محبت", 3, true)]
	[InlineData(new[] { 0, 0, 5 }, "", 5, true)]
	public void ChoicesNameTheirFirstRequirement(int[] requires, string name, int value, bool needed)
	{
		var story = Story(Sample());
		var choice = new ChoicesData { requires = requires };
		Assert.Equal(name, BookUtility.GetChoiceRequirementName(story.book, choice));
		Assert.Equal(value, BookUtility.GetChoiceRequirementValue(choice));
		Assert.Equal(needed, choice.NeedRequirement);
		choice.NeedRequirement = false;
		Assert.False(choice.NeedRequirement);
	}
}
