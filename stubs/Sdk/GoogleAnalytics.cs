// Stand-in for the Google Analytics plugin: prints each screen change.
using System;

public static class GoogleAnalytics
{
	public static void changeScreen(string screenName)
	{
		Console.WriteLine("[GoogleAnalytics] screen " + screenName);
	}
}
