// Stand-in for the Unity engine: uGUI components (Text, Image, Button, InputField, ScrollRect) without drawing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public Material material { get { return m_Material; } set { m_Material = value; } }

		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		public Font font { get { return m_Font; } set { m_Font = value; } }

		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		// Text metrics without a font: a character is half the font size wide, a line 1.2 font sizes high.
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * 0.5f;
			}
		}

		// Lines wrap at the width of the text's rect.
		public virtual float preferredHeight
		{
			get
			{
				var width = ((RectTransform)transform).rect.width;
				int lines = 0;
				foreach (var line in m_Text.Split('\n'))
					lines += width > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * m_FontSize * 0.5f / width)) : 1;
				return lines * m_FontSize * 1.2f;
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] string m_Text = "";
		readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		readonly SubmitEvent m_OnEndEdit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (value == m_Text) return;
				m_Text = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] float m_VerticalNormalizedPosition = 1;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }

		public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); } }

		public Vector2 velocity { get; set; }
	}
}
