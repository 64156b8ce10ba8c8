// Stand-in for the Unity engine: uGUI components (Text, Image, Button, InputField, ScrollRect) without drawing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>
		/// Without an assigned material this gives null. Unity's Graphic answers its default
		/// material in that case.
		/// </summary>
		public Material material { get { return m_Material; } set { m_Material = value; } }

		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		public Font font { get { return m_Font; } set { m_Font = value; } }

		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		// Text metrics without a font: a character is half the font size wide, a line 1.2 font sizes high.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * 0.5f;
			}
		}

		// Lines wrap at the width of the text's rect.
		public float preferredHeight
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

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class ScrollRect : MonoBehaviour
	{
		[SerializeField] RectTransform m_Content;

		/// <summary>
		/// Unity also lets content be assigned, but here it can only be read.
		/// </summary>
		public RectTransform content { get { return m_Content; } }
	}
}
