using UnityEngine;
using UnityEngine.UI;

namespace TelreTro
{
	/// <summary>
	/// A Text with a localized format: the string of its id, else the Text's own text.
	/// </summary>
	public class LocalText : Base
	{
		public int id;

		private string format;

		public Text target { get { return GetComponent<Text>() ?? gameObject.AddComponent<Text>(); } }
		public RectTransform parentRectTransform { get { return transform.parent as RectTransform; } }

		public void SetText(string text)
		{
			ReadFormat();
			target.text = text;
		}

		/// <summary>
		/// Fills the format with the arguments; with no format, shows the arguments separated by spaces.
		/// </summary>
		public void SetFormatedText(params object[] args)
		{
			ReadFormat();
			target.text = format.Length > 0 ? string.Format(format, args) : string.Join(" ", args);
		}

		// Read once, before the first change of the text.
		private void ReadFormat()
		{
			if (format == null) format = (id != 0 ? LocalizationService.Get(id) : target.text) ?? string.Empty;
		}
	}
}
