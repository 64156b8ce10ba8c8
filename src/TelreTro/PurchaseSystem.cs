using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases through the app stores named by the base data.
/// </summary>
public class PurchaseSystem : MonoBehaviour
{
	public List<PurchaseProviderData> providers { get; private set; } = new List<PurchaseProviderData>();

	private PurchaseProvider lastProvider;

	/// <summary>
	/// Connects every store to the SKUs; answers once all stores answered (ok only if all are).
	/// </summary>
	public void Initialize(List<PurchaseProviderData> providers, List<string> skus, Action<bool, string> onDone)
	{
		this.providers = providers;
		var left = providers.Count;
		var ok = true;
		if (left < 1) onDone(true, string.Empty);
		foreach (var data in providers)
			StoreBilling.Connect(data.provider, skus, (success, message) =>
			{
				ok &= success;
				if (--left == 0) onDone(ok, message);
			});
	}

	public void QueryInventory(PurchaseProvider provider, string sku, Action<bool, string> onResult)
	{
		StoreBilling.Query(provider, sku, onResult);
	}

	public void Purchase(PurchaseProvider provider, PurchaseType type, string sku, Action<bool, string> onResult)
	{
		lastProvider = provider;
		StoreBilling.Buy(provider, type, sku, onResult);
	}

	/// <summary>
	/// Consumes the last purchase, so the item can be bought again.
	/// </summary>
	public void Consume()
	{
		StoreBilling.Consume(lastProvider);
	}

	public void Unsubscribe(PurchaseProvider provider, string sku, string token, Action<bool> onResult)
	{
		StoreBilling.Unsubscribe(provider, sku, token, onResult);
	}
}
