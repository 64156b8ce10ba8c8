using System;
using System.Collections.Generic;
using UnityEngine;

namespace Book
{
	// The chapter script: the JSON string of chapter/data's "data".
	[Serializable]
	public class ChapterData
	{
		public int id;
		public List<int> bundles = new List<int>(); // asset bundles the chapter needs
		public List<CharacterData> players = new List<CharacterData>(); // characters the reader can play
		public List<CharacterData> characters = new List<CharacterData>(); // the other speakers
		public List<BackgroundData> backgrounds = new List<BackgroundData>();
		public List<MusicData> musics = new List<MusicData>();
		public List<BookItem> items = new List<BookItem>(); // paid items, by sku
		public List<DialogData> dialogs = new List<DialogData>(); // the first one starts the chapter
	}

	public static class ChapterDataLoader
	{
		public static ChapterData LoadFromString(string data)
		{
			return string.IsNullOrEmpty(data) ? new ChapterData() : JsonUtility.FromJson<ChapterData>(data);
		}
	}

	[Serializable]
	public class DialogData
	{
		public enum DialogType { Empty, Normall, SelectCharacter, SelectBody, SelectHair, SetName }

		public int id;
		public DialogType type;
		public int character; // 0: the narrator, -1: the player, else a chapter character's id
		public int face; // face of the speaker
		public string text = string.Empty; // {name} is the player's name
		public int next; // 0 without choices: the chapter ends here (this text is not shown)
		public float time; // seconds to choose, 0: no timer
		public int music; // MusicData id, 0: keep playing
		public int background; // BackgroundData id, 0: keep
		public Vector2 position; // background position
		public int[] p = new int[0]; // parameter rewards for param1..param3
		public List<ChoicesData> choices = new List<ChoicesData>();

		public DialogType Type => type;
		public bool HasChoices => choices != null && choices.Count > 0;
		public bool IsEnd => next == 0 && !HasChoices;
		public bool HasParameter => p != null && p.Length > 0;
		public bool CharacterIsPlayer => character == -1;
		public bool CharacterIsNarative => character == 0;
		// State_BookView takes 0 for no speaker and -1 for none yet: the narrator and the player get ids of their own.
		public int CharacterId => CharacterIsNarative ? -2 : CharacterIsPlayer ? -3 : character;
		public int CharacterFace => face;
		public int MusicId => music;
		public int BackgroundId => background;
		public Vector2 BackgroundPosition => position;
		public string Text => text;
		public int Next => next;
		public float Time => time;
		public List<ChoicesData> Choices => choices;

		public ChoicesData GetSelectedChoice(CharacterData player)
		{
			return choices.Find(x => x.character == player.id);
		}
	}

	[Serializable]
	public class ChoicesData
	{
		public int id;
		public string text = string.Empty;
		public int next;
		public int character; // on SelectCharacter dialogs: the player character it picks
		public int[] requires = new int[0]; // least param1..param3 needed

		[NonSerialized] private bool requirementCleared;

		public string Text => text;
		public int Next => next;
		public string Sku { get; set; }
		public int RequiredGem { get; set; }
		public int RequiredParam0 => Required(0);
		public int RequiredParam1 => Required(1);
		public int RequiredParam2 => Required(2);
		public bool NeedRequirement
		{
			get { return !requirementCleared && (RequiredParam0 > 0 || RequiredParam1 > 0 || RequiredParam2 > 0); }
			set { requirementCleared = !value; }
		}

		private int Required(int index)
		{
			return requires != null && requires.Length > index ? requires[index] : 0;
		}
	}

	[Serializable]
	public class CharacterData
	{
		public enum Side { Left, Right, Center }

		public int id;
		public int assetId; // bundle id of the character's body, face and hair
		public string name = string.Empty;
		public int body;
		public int face;
		public int hair;
		public Side side;
		public int mtrl; // character effect index

		public string Sku { get; set; }

		public CharacterData()
		{
		}

		public CharacterData(int id, int assetId, string name, int body, int face, int hair, Side side, int mtrl)
		{
			this.id = id;
			this.assetId = assetId;
			this.name = name;
			this.body = body;
			this.face = face;
			this.hair = hair;
			this.side = side;
			this.mtrl = mtrl;
		}
	}

	[Serializable]
	public class BackgroundData
	{
		public int id;
		public int assetId; // AssetTypes.Background item id
		public int effect; // Game.Defaults.backgroundEffects index, 0: none
	}

	[Serializable]
	public class BookItem
	{
		public int id; // chapter item id (ProfileData.chapterItems)
		public string sku = string.Empty; // see StoryModel.GetItemSku
		public int price; // gems
	}
}

[Serializable]
public class MusicData
{
	public int id;
	public int assetId; // AssetTypes.Music item id
	public int volume = 5; // 0..5
}
