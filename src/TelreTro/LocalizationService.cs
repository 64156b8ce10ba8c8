using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings by id, read from Resources/Localization.json.
/// </summary>
public static class LocalizationService
{
	[Serializable] private class Entry
	{
		public int id;
		public string text = string.Empty;
	}

	[Serializable] private class Table
	{
		public List<Entry> strings = new List<Entry>();
	}

	private static Dictionary<int, string> texts;

	/// <summary>
	/// An id with no string answers the id itself.
	/// </summary>
	public static string Get(int id)
	{
		if (texts == null)
		{
			texts = new Dictionary<int, string>();
			foreach (var entry in JsonUtility.FromJson<Table>(Resources.Load<TextAsset>("Localization").text).strings)
				texts[entry.id] = entry.text;
		}
		string text;
		return texts.TryGetValue(id, out text) ? text : id.ToString();
	}
}
