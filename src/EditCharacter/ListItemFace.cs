/*
 * Face picker entry that works like the body entry, but has no name label and passes its
 * CharacterItem to the callback; its static selection is separate from the body and hair lists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EditCharacter
{
	public class ListItemFace : Base 
	{
		public Text nameLabel;
		public Image image;

	    public CharacterItem data;
	
		private Image background;
		public static ListItemFace selected = null;
		Action<CharacterItem> callbackFunc;

		public ListItemFace Setup(CharacterItem face, Action<CharacterItem> callback)
		{
			data = face;
			callbackFunc = callback;
			image.sprite = face.preview;
			background = GetComponent<Image>(); 
			return this;
		}

		public void OnSelect()
		{
			if (selected != null)
				selected.background.color = Color.white;
			selected = this;
			selected.background.color = Color.gray;
			callbackFunc( data ); 
		}
	}

}
