using System;
using TelreTro;
using UnityEngine;

/// <summary>
/// Lets the player choose the store to pay with; answers the chosen store, or null on Back.
/// </summary>
public class Popup_Purchase : GameState
{
	public UiPurchaseProviderItem itemPrefab;
	public RectTransform content;

	private Action<PurchaseProviderData> callback;

	/// <summary>
	/// Every store sells the item by its SKU, so each store is offered for any item.
	/// </summary>
	public Popup_Purchase Setup(long shopItemId, Action<PurchaseProviderData> onChosen)
	{
		callback = onChosen;
		foreach (var provider in gameManager.purchaseSystem.providers)
			itemPrefab.Clone<UiPurchaseProviderItem>(content).Setup(provider, Answer);
		return this;
	}

	public override void Back()
	{
		Answer(null);
	}

	/// <summary>
	/// Closes first, then answers once.
	/// </summary>
	private void Answer(PurchaseProviderData provider)
	{
		var onChosen = callback;
		callback = null;
		base.Back();
		if (onChosen != null) onChosen(provider);
	}
}
