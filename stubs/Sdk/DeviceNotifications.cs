// Stand-in for the device's local notifications: prints and keeps each scheduled one.
using System;
using System.Collections.Generic;

public static class DeviceNotifications
{
	// Every notification scheduled so far, oldest first (tests read and clear it).
	public static readonly List<(string title, string text, DateTime when)> Scheduled = new List<(string title, string text, DateTime when)>();

	public static void Schedule(string title, string text, DateTime when)
	{
		Scheduled.Add((title, text, when));
		Console.WriteLine("[Notification] " + when.ToString("yyyy-MM-dd HH:mm") + " " + title + ": " + text);
	}
}
