/*
 * Hair picker entry with a name label and a callback that takes no argument; its static selected
 * field keeps one highlighted entry among hair entries only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EditCharacter
{
	public class ListItemHair : Base 
	{
		public Text nameLabel;
		public Image image;

	    public CharacterItem data;
	
		private Image background;
		public static ListItemHair selected = null;
		Action callbackFunc;

		public ListItemHair Setup(CharacterItem hair, Action callback)
		{
			data = hair;
			callbackFunc = callback;
			image.sprite = hair.preview;
			nameLabel.SetTextAndWrap(data.name);
			background = GetComponent<Image>();
			return this;
		}

		public void OnSelect()
		{
			if (selected != null)
				selected.background.color = Color.white;
			selected = this;
			selected.background.color = Color.gray;
			callbackFunc();
		}
	}

}
