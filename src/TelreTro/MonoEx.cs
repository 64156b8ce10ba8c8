using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension helpers of the game's scripts.
/// </summary>
public static class MonoEx
{
	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	public static bool HasContent(this string s, int minLength = 1)
	{
		return s != null && s.Trim().Length >= minLength;
	}

	/// <summary>
	/// Removes rich-text tags and the characters of code and markup.
	/// </summary>
	public static string CleanFromCode(this string s)
	{
		return Regex.Replace(s, @"<[^>]*>|[<>{}\[\]\\""'`;]", string.Empty);
	}

	/// <summary>
	/// Writes the Arabic forms of Yeh and Kaf as the Persian letters.
	/// </summary>
	public static string CleanForPersian(this string s)
	{
		return s.Replace('\u064A', '\u06CC').Replace('\u0649', '\u06CC').Replace('\u0643', '\u06A9').Trim();
	}

	/// <summary>
	/// MD5 of the text followed by the salt, as upper-case hex.
	/// </summary>
	public static string ComputeMD5(this string text, string salt)
	{
		return Convert.ToHexString(MD5.HashData(GetBytes(text + salt)));
	}

	public static byte[] GetBytes(string s)
	{
		return Encoding.UTF8.GetBytes(s);
	}

	public static int ToInt(this string s, int defaultValue)
	{
		int value;
		return int.TryParse(s, out value) ? value : defaultValue;
	}

	public static long ToLong(this string s)
	{
		long value;
		return long.TryParse(s, out value) ? value : 0;
	}

	public static string Get(this int textId)
	{
		return LocalizationService.Get(textId);
	}

	public static string Localized(this int textId)
	{
		return LocalizationService.Get(textId);
	}

	/// <summary>
	/// 35000 gives "35,000".
	/// </summary>
	public static string ToStringPrice(this int price)
	{
		return price.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Solar Hijri date and time, e.g. "1403/01/15 14:05".
	/// </summary>
	public static string GetPersianDateTime(this DateTime date)
	{
		var calendar = new PersianCalendar();
		return string.Format("{0}/{1:00}/{2:00} {3:HH:mm}", calendar.GetYear(date), calendar.GetMonth(date), calendar.GetDayOfMonth(date), date);
	}

	public static int ToInt(this float f)
	{
		return (int)Math.Round(f);
	}

	public static bool IsFlagOn(this Enum value, Enum flag)
	{
		return value.HasFlag(flag);
	}

	public static bool HasItem<T>(this T[] array)
	{
		return array != null && array.Length > 0;
	}

	/// <summary>
	/// The item with the highest key (the first of equals); default for an empty list.
	/// </summary>
	public static T FindMax<T>(this List<T> list, Func<T, long> key)
	{
		return list.Count < 1 ? default(T) : list.Aggregate((best, x) => key(x) > key(best) ? x : best);
	}

	public static T FindMin<T>(this List<T> list, Func<T, long> key)
	{
		return list.Count < 1 ? default(T) : list.Aggregate((best, x) => key(x) < key(best) ? x : best);
	}

	public static T As<T>(this GameState state) where T : class
	{
		return state as T;
	}

	/// <summary>
	/// Instantiates the prefab under the parent and activates the copy.
	/// </summary>
	public static T Clone<T>(this T prefab, Transform parent = null, bool worldPositionStays = false) where T : Component
	{
		var copy = UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays);
		copy.gameObject.SetActive(true);
		return copy;
	}

	public static T Clone<T>(this Component prefab, Transform parent = null, bool worldPositionStays = false) where T : Component
	{
		return prefab.Clone(parent, worldPositionStays).GetComponent<T>();
	}

	public static T GetComponent<T>(this Transform t, bool inChildren, bool includeInactive) where T : Component
	{
		return inChildren ? t.GetComponentsInChildren<T>(includeInactive).FirstOrDefault() : t.GetComponent<T>();
	}

	public static void RemoveChildren(this Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; i--)
			UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
	}

	/// <summary>
	/// Bundled objects keep their materials as they are here: the art is blank.
	/// </summary>
	public static GameObject RefreshMaterials(this GameObject go)
	{
		return go;
	}

	public static RectTransform AsRectTransform(this Transform t)
	{
		return t as RectTransform;
	}

	public static void SetAnchordHeight(this RectTransform rt, float height)
	{
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
	}

	public static void SetAnchordWidth(this Transform t, float width)
	{
		var rt = (RectTransform)t;
		rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
	}

	public static void SetAnchordSize(this RectTransform rt, float width, float height)
	{
		rt.sizeDelta = new Vector2(width, height);
	}

	public static void SetAnchordPositionX(this RectTransform rt, float x)
	{
		rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
	}

	public static void SetAnchordPositionY(this Transform t, float y)
	{
		var rt = (RectTransform)t;
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
	}

	/// <summary>
	/// Sets the text; diacritics (tashkeel) are dropped unless kept, and digits can be written as Persian digits.
	/// </summary>
	public static void SetText(this Text label, string text, bool tashkeel = false, bool persianDigits = false)
	{
		var result = new StringBuilder();
		foreach (var c in text ?? string.Empty)
			if (tashkeel || c < '\u064B' || c > '\u0652')
				result.Append(persianDigits && c >= '0' && c <= '9' ? (char)(c - '0' + '\u06F0') : c);
		label.text = result.ToString();
	}

	/// <summary>
	/// The Text wraps the lines itself here, so this sets the text as SetText does.
	/// </summary>
	public static void SetTextAndWrap(this Text label, string text, bool tashkeel = false, bool persianDigits = false)
	{
		label.SetText(text, tashkeel, persianDigits);
	}
}

public static class ButtonEx
{
	public static void SetInteractable(this Button button, bool value)
	{
		button.interactable = value;
	}
}

/// <summary>
/// Writes an object's public members, to a depth, for the log.
/// </summary>
public static class DebugEx
{
	[Flags] public enum MemberType { Field = 1, Property = 2 }

	public static string GetStringDebug(object obj, MemberType members, int depth)
	{
		if (obj == null || depth < 1 || obj is string || obj.GetType().IsPrimitive || obj is Enum)
			return obj == null ? "null" : obj.ToString();

		if (obj is IDictionary dictionary)
			return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(x => x + "=" + GetStringDebug(dictionary[x], members, depth - 1))) + "}";

		var type = obj.GetType();
		var flags = BindingFlags.Public | BindingFlags.Instance;
		var values = new List<string>();
		if ((members & MemberType.Field) != 0)
			values.AddRange(type.GetFields(flags).Select(x => x.Name + ": " + GetStringDebug(x.GetValue(obj), members, depth - 1)));
		if ((members & MemberType.Property) != 0)
			values.AddRange(type.GetProperties(flags).Where(x => x.CanRead && x.GetIndexParameters().Length == 0)
				.Select(x => x.Name + ": " + GetStringDebug(x.GetValue(obj), members, depth - 1)));
		return "{" + string.Join(", ", values) + "}";
	}
}
