using System;
using UnityEngine;

namespace TelreTro
{
	public static class Core
	{
		public static string DeviceId { get { return SystemInfo.deviceUniqueIdentifier; } }

		/// <summary>
		/// The salt of the hashed secret codes.
		/// </summary>
		public static string Salt { get { return "TelreTro.Core.Salt"; } }
	}
}

/// <summary>
/// The info line the console shows, written by the game's handler.
/// </summary>
public static class Info
{
	public static event Func<string, string> OnDisplayInfo;

	public static string DisplayDeviceID { get { return TelreTro.Core.DeviceId; } }

	[TelreTro.ConsoleAttribute("info", "show", "Shows the device and game info.")]
	public static string Show()
	{
		return OnDisplayInfo != null ? OnDisplayInfo(string.Empty) : string.Empty;
	}
}
