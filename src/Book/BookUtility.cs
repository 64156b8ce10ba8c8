/*
 * Static helpers between the book data and the screens: asset lookups in the loaded bundles,
 * dialog text and parameter rewards, what a choice requires, book queries as extensions on
 * BookData, localized names, and time on unix seconds. Several read BookManager.profile, so they
 * need it set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Book;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Type strings matched against AssetItem.type, as GetAssetItem does.
/// </summary>
public static class AssetTypes
{
	public const string Body = "body";
	public const string Hair = "hair";
	public const string Music = "music";
	public const string Icon = "icon";
	public const string Choice = "choice";
	public const string Character = "character";
	public const string Background = "background";
}

public static class BookUtility
{
	// Localized names: genre g is 111210 + g, chapter n (1..10) is 111220 + n (111220 formats others), a start label is 111240 + status.
	private const int GenreNames = 111210, ChapterNames = 111220, StartLabels = 111240;

	public static void UpdateParametersFromDialog(ChapterProgress progress, DialogData dialog)
	{
		if (!dialog.HasParameter) return;
		// The rewards add up in order: p = {2, -1} adds 2 to param1 and -1 to param2 and leaves
		// param3.
		progress.param1 += dialog.p[0];
		if (dialog.p.Length > 1) progress.param2 += dialog.p[1];
		if (dialog.p.Length > 2) progress.param3 += dialog.p[2];
	}

	public static AssetItem GetAssetItem(int assetId, string assetType)
	{
		// Bundles are searched in load order and the first match wins; the type is matched too, so
		// the same id can serve different types. Null when no bundle has it.
		foreach (var data in AssetData.all)
		{
			var item = data.prefabs.Find(x => x.id == assetId && x.type == assetType);
			if (item != null) return item;
		}
		return null;
	}

	public static AssetData GetCharacterAssetData(ChapterData chapter, int characterId)
	{
		// Players are searched before other characters, so a player wins over a character of the
		// same id; null if neither has it or no loaded bundle has its assetId.
		var character = chapter.players.Find(x => x.id == characterId) ?? chapter.characters.Find(x => x.id == characterId);
		return character == null ? null : AssetData.all.Find(x => x.id == character.assetId);
	}

	// The players the dialog's choices name.
	public static List<CharacterData> GetCharacterList(DialogData dialog, List<CharacterData> players)
	{
		// Keeps the players' order, each at most once.
		return players.FindAll(p => dialog.Choices.Exists(c => c.character == p.id));
	}

	public static string PrepareDialogText(ChapterData chapter, ChapterProgress progress, string text)
	{
		// A name the reader set wins; else the chapter's player name; else empty, and every {name}
		// is replaced with it.
		var name = progress.characterName;
		if (string.IsNullOrEmpty(name))
		{
			var player = chapter.players.Find(x => x.id == progress.characterId);
			name = player != null ? player.name : string.Empty;
		}
		return text.Replace("{name}", name);
	}

	public static string GetChoiceRequirementName(BookData book, ChoicesData choice)
	{
		int index = RequiredParameter(choice);
		// Empty when the choice requires no parameter or the book has fewer parameters than the
		// index.
		return index >= 0 && index < book.parameters.Count ? book.parameters[index].name : string.Empty;
	}

	public static Sprite GetChoiceRequirementIcon(BookData book, ChoicesData choice)
	{
		// A gem price comes before parameters, here and in GetChoiceRequirementValue.
		if (choice.RequiredGem > 0) return Base.gameManager.defaults.gemSprite;
		int index = RequiredParameter(choice);
		if (index < 0 || index >= book.parameters.Count) return null;
		var icon = GetAssetItem(book.parameters[index].icon, AssetTypes.Icon);
		return icon != null ? icon.preview : null;
	}

	public static int GetChoiceRequirementValue(ChoicesData choice)
	{
		if (choice.RequiredGem > 0) return choice.RequiredGem;
		int index = RequiredParameter(choice);
		// requires {0, 3} gives index 1 and so 3.
		return index < 0 ? 0 : choice.requires[index];
	}

	// The first parameter the choice requires, -1 for none.
	private static int RequiredParameter(ChoicesData choice)
	{
		// Checked in order, so the first positive one wins: requires {0, 4, 2} gives 1.
		if (choice.RequiredParam0 > 0) return 0;
		if (choice.RequiredParam1 > 0) return 1;
		if (choice.RequiredParam2 > 0) return 2;
		return -1;
	}

	public static string GetCurrentChapterParameterReport(BookData book, ChapterProgress progress)
	{
		var values = new[] { progress.param1, progress.param2, progress.param3 };
		// One "name: value" line for each of at most three parameters; a book with two parameters
		// gives two lines, with none an empty string.
		return string.Join("\n", book.parameters.Take(values.Length).Select((x, i) => x.name + ": " + values[i]));
	}

	public static void SetAssetBackgroundEffect(Image image, BackgroundData data, Material[] effects)
	{
		if (effects == null || effects.Length == 0) return;
		// An effect index out of range falls back to material 0.
		image.material = effects[data.effect >= 0 && data.effect < effects.Length ? data.effect : 0];
	}

	public static bool CanBeDisplayed(BookData book)
	{
		return book.chapters.Count > 0 && !book.IsBookCommingSoon();
	}

	// The first chapter, in order, the reader hasn't completed; the last one when all are.
	public static ChapterInfo LatestChanpterInfo(this BookData book)
	{
		// A sorted copy, so book.chapters keeps its order.
		var ordered = new List<ChapterInfo>(book.chapters);
		ordered.Sort((x, y) => x.number.CompareTo(y.number));
		foreach (var c in ordered)
		{
			var progress = BookManager.profile.GetChapterProgress(c.id);
			if (progress == null || progress.status != ChapterProgress.Status.Compeleted) return c;
		}
		// Null only for a book with no chapters.
		return ordered.Count > 0 ? ordered[ordered.Count - 1] : null;
	}

	public static bool IsBookPremium(this BookData book)
	{
		// Only gem prices make a book premium; key prices don't.
		return book.chapters.Exists(c => c.GemPrice > 0);
	}

	public static bool IsBookCommingSoon(this BookData book)
	{
		// A book with no chapters counts as coming soon.
		return !book.chapters.Exists(c => c.status == Status.Published);
	}

	public static DateTime UnixTimeToLocalTime(this long unixTime)
	{
		return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
	}

	public static string GetGenreStringName(this int genre)
	{
		return LocalizationService.Get(GenreNames + genre);
	}

	public static string GetChapterNumberStringName(this int number)
	{
		return number > 0 && number <= 10 ? LocalizationService.Get(ChapterNames + number) : string.Format(LocalizationService.Get(ChapterNames), number);
	}

	public static string GetChapterStartButtonLabel(this BookManager.ChapterStatus status)
	{
		return LocalizationService.Get(StartLabels + (int)status);
	}

	public static bool IsCurrnetTimeBetween(long start, long end)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// Start is inclusive, end exclusive, both in UTC seconds.
		return start <= now && now < end;
	}

	public static TimeSpan ComputeRemainedTime(long end)
	{
		// A past end gives zero, never a negative span.
		return TimeSpan.FromSeconds(Math.Max(0, end - DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
	}

	public static string TimeToString(TimeSpan time)
	{
		// Hours don't wrap at a day: 26 h 5 min 3 s gives "26:05:03".
		return (int)time.TotalHours + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
	}
}
