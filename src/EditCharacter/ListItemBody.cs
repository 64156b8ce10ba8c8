/*
 * List entry for picking a body. The static selected field is shared by all entries of this type,
 * so selecting one turns the last selected entry back to white, greys this one and runs the
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EditCharacter
{
    public class ListItemBody : Base
    {
        public Text nameLabel;
        public Image image;

        public CharacterItem data;

        private Image background;
        public static ListItemBody selected = null;
        Action callbackFunc;

        public ListItemBody Setup(CharacterItem body, Action callback)
        {
            data = body;
            callbackFunc = callback;
            image.sprite = body.preview;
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
