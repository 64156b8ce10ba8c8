// Stand-in for the Unity player: typed lines stand for a person's taps, typing, drags and the back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TelreTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	/// <summary>Seconds the frame loop runs before it takes the next line ("wait").</summary>
	public static float waitSeconds;

	/// <summary>Runs one typed line and returns what it prints.</summary>
	public static string Run(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 2);
		var rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		try
		{
			switch (parts[0])
			{
				case "show": return Show();
				case "tap": return Tap(rest);
				case "type": return Type(rest);
				case "drag": return Drag(rest);
				case "back": Engine.PressKey(KeyCode.Escape); return string.Empty;
				case "console": return TelreTro.Console.Commands.Run(rest);
				case "wait": waitSeconds = float.Parse(rest, CultureInfo.InvariantCulture); return string.Empty;
				case "quit": Application.Quit(); return string.Empty;
				case "": return string.Empty;
			}
			return "unknown command: " + parts[0];
		}
		catch (Exception e)
		{
			return "error: " + (e.InnerException ?? e).Message;
		}
	}

	static IEnumerable<Component> Live()
	{
		return Engine.Roots.SelectMany(root => root.GetComponentsInChildren<Component>(false)).Where(c => !Covered(c.transform));
	}

	/// <summary>The current state covers what the Game holds before it, as the player draws the Game's children in order.</summary>
	static bool Covered(Transform t)
	{
		var game = Scene.game;
		if (!game || !game.CurrentState) return false;
		for (; t.parent != null; t = t.parent)
			if (t.parent == game.transform) return t.GetSiblingIndex() < game.CurrentState.transform.GetSiblingIndex();
		return false;
	}

	/// <summary>"Type" or "Type#n" (n from 1, in hierarchy order) among the active components.</summary>
	static Component Find(string spec)
	{
		var name = spec.Split('#')[0];
		var index = spec.Contains('#') ? int.Parse(spec.Split('#')[1]) : 1;
		var found = Live().Where(c => IsOf(c.GetType(), name)).ElementAtOrDefault(index - 1);
		if (found == null) throw new Exception("no active " + spec);
		return found;
	}

	static bool IsOf(System.Type type, string name)
	{
		for (; type != null; type = type.BaseType)
			if (type.Name == name) return true;
		return false;
	}

	static string Tap(string text)
	{
		var words = text.Split(' ');
		var dot = words[0].LastIndexOf('.');
		var target = Find(words[0].Substring(0, dot));
		var method = words[0].Substring(dot + 1);
		var args = words.Skip(1).ToArray();
		var info = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
		if (info == null)
		{
			// A button that the code wires with listeners is tapped by its field's name.
			var field = target.GetType().GetField(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			var button = field?.GetValue(target) is Component part ? part.GetComponentInChildren<Button>() : (field?.GetValue(target) as GameObject)?.GetComponentInChildren<Button>();
			if (button == null) throw new Exception(target.GetType().Name + " has no " + method + " taking " + args.Length);
			// Only the onClick listeners run, and only when the Button is interactable; Unity's
			// Button also needs its component to be active and enabled before a tap reaches those
			// listeners.
			if (button.interactable) button.onClick.Invoke();
			return string.Empty;
		}
		var values = info.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		info.Invoke(target, values);
		return string.Empty;
	}

	static object Convert(string text, System.Type type)
	{
		if (type == typeof(string)) return text;
		if (type.IsEnum) return Enum.Parse(type, text, true);
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static string Type(string text)
	{
		var words = text.Split(new[] { ' ' }, 2);
		var dot = words[0].LastIndexOf('.');
		var target = Find(words[0].Substring(0, dot));
		var field = target.GetType().GetField(words[0].Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (field == null || !(field.GetValue(target) is InputField input)) throw new Exception("no input field " + words[0]);
		// The whole text is set at once, so there are no per-key changes and no onEndEdit event,
		// unlike typing into a Unity InputField, which sends onEndEdit when editing ends.
		input.text = words.Length > 1 ? words[1] : string.Empty;
		return string.Empty;
	}

	static string Drag(string text)
	{
		var words = text.Split(' ');
		var target = Find(words[0]);
		var data = new PointerEventData(null) { delta = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)) };
		for (var t = target.transform; t != null; t = t.parent)
			data.hovered.Add(t.gameObject);
		var handlers = target.GetComponentsInParent<Component>(false);
		// A drag goes out here as begin, one drag carrying the whole delta, end and then pointer
		// up, with no pointer down and no event system; Unity's input module sends pointer down
		// first, spreads the drag over frames and sends pointer up before end drag.
		handlers.OfType<IBeginDragHandler>().FirstOrDefault()?.OnBeginDrag(data);
		handlers.OfType<IDragHandler>().FirstOrDefault()?.OnDrag(data);
		handlers.OfType<IEndDragHandler>().FirstOrDefault()?.OnEndDrag(data);
		handlers.OfType<IPointerUpHandler>().FirstOrDefault()?.OnPointerUp(data);
		return string.Empty;
	}

	/// <summary>Each open state and popup with its active texts, input fields and buttons, and the taps it offers.</summary>
	public static string Show()
	{
		var text = new StringBuilder();
		foreach (var state in Live().OfType<GameState>())
		{
			text.AppendLine("[" + state.GetType().Name + "]");
			var taps = state.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName && m.ReturnType == typeof(void));
			text.AppendLine("  taps: " + string.Join(", ", taps.Select(m => m.Name + "(" + string.Join(",", m.GetParameters().Select(p => p.ParameterType.Name)) + ")")));
			foreach (var c in state.GetComponentsInChildren<Component>(false))
			{
				if (c.GetComponentInParent<GameState>() != state) continue;
				if (c is Text label && !string.IsNullOrEmpty(label.text)) text.AppendLine("  \"" + label.text.Replace("\n", "\\n") + "\"");
				else if (c is InputField input) text.AppendLine("  input " + c.name + ": \"" + input.text + "\"");
				else if (c is Button button) text.AppendLine("  button " + c.name + (button.interactable ? string.Empty : " (disabled)"));
			}
		}
		return text.ToString();
	}
}
