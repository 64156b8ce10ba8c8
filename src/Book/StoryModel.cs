/*
 * Holds one chapter while it is played: its book, info and script, a working copy of the reader's
 * progress, and the theme. The constructor copies the progress and finds the theme; Initialize
 * must follow before dialogs are shown, so the reader has a player character. Dialogs, speakers
 * and item prices are then read from the script and the profile.
 */
using TelreTro;

namespace Book
{
	// The chapter being played.
	public class StoryModel
	{
		/// <summary>
		/// Kept across chapters; a chapter whose theme isn't found leaves the last one.
		/// </summary>
		public static ThemeInfo Theme { get; private set; }
		public static BookData LastBook { get; private set; }

		private ProfileData profile;
		public BookData book;
		public ChapterInfo chapterInfo;
		public ChapterData chapter;
		public ChapterProgress chapterProgress; // a copy of the profile's progress, saved back on leaving
		public ThemeInfo theme;

		public StoryModel(ProfileData profile, BookData book, ChapterInfo info, ChapterData chapter, int theme)
		{
			this.profile = profile;
			this.book = book;
			this.chapter = chapter;
			chapterInfo = info;
			// A fresh progress so play doesn't change the profile's copy; a saved one is copied
			// in.
			chapterProgress = new ChapterProgress(info.id);
			var progress = profile.GetChapterProgress(info.id);
			if (progress != null) chapterProgress.CopyFrom(progress);
			// The theme is a bundle id; null if that bundle isn't loaded or holds no ThemeInfo.
			var data = AssetData.all.Find(x => x.id == theme);
			this.theme = data != null ? data.prefabs.Find(x => x is ThemeInfo) as ThemeInfo : null;
			if (this.theme != null) Theme = this.theme;
		}

		// A reader without a character of this chapter plays its first player.
		public void Initialize()
		{
			LastBook = book;
			// A character already chosen from this chapter is kept; a chapter without players is
			// left alone.
			if (chapter.players.Count == 0 || chapter.players.Exists(x => x.id == chapterProgress.characterId)) return;
			var player = chapter.players[0];
			chapterProgress.characterId = player.id;
			chapterProgress.characterBody = player.body;
			chapterProgress.characterHair = player.hair;
			// A name the reader has already entered is kept.
			if (string.IsNullOrEmpty(chapterProgress.characterName)) chapterProgress.characterName = player.name;
		}

		public DialogData GetDialog(int id)
		{
			// Id 0 is the first dialog (an empty dialog list throws here); any other unknown id
			// gives null.
			return id == 0 ? chapter.dialogs[0] : chapter.dialogs.Find(x => x.id == id);
		}

		public CharacterData GetCharacterData(DialogData dlg)
		{
			if (dlg.CharacterIsNarative)
				return new CharacterData(0, 0, string.Empty, 0, dlg.CharacterFace, 0, CharacterData.Side.Center, 0);
			if (dlg.CharacterIsPlayer)
			{
				var player = chapter.players.Find(x => x.id == chapterProgress.characterId);
				if (player == null) return null;
				// The reader's name, body and hair replace the script's, always on the left.
				return new CharacterData(player.id, player.assetId, chapterProgress.characterName, chapterProgress.characterBody, dlg.CharacterFace, chapterProgress.characterHair, CharacterData.Side.Left, player.mtrl);
			}
			// Characters are searched before players here; the copy takes the dialog's face.
			var c = chapter.characters.Find(x => x.id == dlg.CharacterId) ?? chapter.players.Find(x => x.id == dlg.CharacterId);
			return c == null ? null : new CharacterData(c.id, c.assetId, c.name, c.body, dlg.CharacterFace, c.hair, c.side, c.mtrl);
		}

		public string GetItemSku(string assetType, int assetId, int dialogId, int id)
		{
			// GetItemSku("hair", 4, 12, 2) gives "hair.4.12.2".
			return assetType + "." + assetId + "." + dialogId + "." + id;
		}

		// Free when the chapter doesn't sell it or the player owns it.
		public int GetItemPrice(string sku)
		{
			var item = GetItemData(sku);
			// Ownership is checked by the item's id in the profile's chapterItems.
			return item == null || profile.chapterItems.Contains(item.id) ? 0 : item.price;
		}

		public BookItem GetItemData(string sku)
		{
			return chapter != null ? chapter.items.Find(x => x.sku == sku) : null;
		}
	}
}
