// Stand-in for the app stores' billing (Bazaar, Charkhoone, HamrahVas): answers unpaid unless a test sets Paying.
using System;
using System.Collections.Generic;

public static class StoreBilling
{
	public static bool Paying;
	static int lastToken;

	/// <summary>
	/// Reports success at once with no store involved, unlike a real store billing connection,
	/// which needs the store app and can fail.
	/// </summary>
	public static void Connect(PurchaseProvider store, List<string> skus, Action<bool, string> onDone)
	{
		Console.WriteLine("[Store] connect " + store + " (" + skus.Count + " skus)");
		onDone(true, "connected");
	}

	public static void Query(PurchaseProvider store, string sku, Action<bool, string> onResult)
	{
		Console.WriteLine("[Store] query " + store + " " + sku + ": " + (Paying ? "subscribed" : "not subscribed"));
		onResult(Paying, Paying ? store + "." + sku : "");
	}

	public static void Buy(PurchaseProvider store, PurchaseType type, string sku, Action<bool, string> onResult)
	{
		Console.WriteLine("[Store] buy " + store + " " + type + " " + sku + ": " + (Paying ? "paid" : "not paid"));
		onResult(Paying, Paying ? store + "." + sku + "." + ++lastToken : "Payment was not completed.");
	}

	public static void Consume(PurchaseProvider store)
	{
		Console.WriteLine("[Store] consume " + store);
	}

	public static void Unsubscribe(PurchaseProvider store, string sku, string token, Action<bool> onResult)
	{
		Console.WriteLine("[Store] unsubscribe " + store + " " + sku + " " + token + ": " + Paying);
		onResult(Paying);
	}
}
