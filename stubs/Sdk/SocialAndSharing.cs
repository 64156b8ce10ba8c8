// Stand-in for the device's share sheet and store rating page: prints what it is given.
using System;

public static class SocialAndSharing
{
	public static void ShareText(string text, string title)
	{
		Console.WriteLine("[Share] " + title + ": " + text);
	}

	public static void RateUs(string packageName, string link)
	{
		Console.WriteLine("[RateUs] " + packageName + " " + link);
	}
}
