/*
 * Describes one shop offer: identity, texts, picture name, pricing with a discount window, and gem
 * and gold amounts. Read-only properties present gold as keys, sum base and bonus amounts, and
 * classify the item by purchase type, picture name and display position flags. Only items of type
 * Purchase pass the package, special offer and display checks.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ShopItemData
{
	#region public_member

	public long									id								= 0;
	public long									parentShopItemId				= 0;
	public string								sku								= string.Empty;
	public string								title							= string.Empty;
	public string								description						= string.Empty;
	public string								label							= string.Empty;
	public string								picture							= string.Empty;
	public DisplayPosition						position						= DisplayPosition.Shop;
	public PurchaseType							purchaseType;

	public int									mainPrice;
	public int									finalPrice;
	public float								discount;
	public long									discountStartTime;
	public long									discountEndTime;
	public int									gem;
	public int									bonusGem;
	public int									gold;
	public int									bonusGold;

	#endregion public_member

	#region readonly

	public int									Gem								=> gem;
	public int									BonusGem						=> bonusGem;
	/// <summary>
	/// Key values come from the gold fields; e.g. gem 100, bonusGem 20, gold 5, bonusGold 0 give
	/// TotalGem 120, TotalKey 5, TotalAmount 125.
	/// </summary>
	public int									Key								=> gold;
	public int									BonusKey						=> bonusGold;
	public int									TotalGem						=> gem + bonusGem;
	public int									TotalKey						=> Key + BonusKey;
	public int									TotalAmount						=> TotalGem + TotalKey;
	public string								Discount						=> discount.ToInt().ToString();
	/// <summary>
	/// Package kind is read from the picture name, case-sensitively; a picture containing both
	/// words counts as both kinds.
	/// </summary>
	public bool									IsGemPackage					=> purchaseType == PurchaseType.Purchase && picture.Contains( "gem" );
	public bool									IsKeyPackage					=> purchaseType == PurchaseType.Purchase && picture.Contains( "key" );
	public bool									IsSpecialOffer					=> purchaseType == PurchaseType.Purchase && position.IsFlagOn( DisplayPosition.SpecialOffer );
	public bool									CanDisplayInShop				=> purchaseType == PurchaseType.Purchase && position.IsFlagOn( DisplayPosition.Shop );
	public bool									CanDisplayInMain				=> purchaseType == PurchaseType.Purchase && position.IsFlagOn( DisplayPosition.Main );
	public bool									CanDisplayInLowCurrency			=> purchaseType == PurchaseType.Purchase && position.IsFlagOn( DisplayPosition.LowCurrency );
	public bool									IsSubscription					=> purchaseType == PurchaseType.Subscription;
	public bool									IsVas							=> purchaseType == PurchaseType.Vas;

	#endregion readonly

	#region override_method

	/// <summary>
	/// Example: id 7, position Shop|Main, finalPrice 99, label Hot, title Pack give
	/// 7:3:99:Hot:Pack.
	/// </summary>
	public override string						ToString()						=> "" + id + ":" + (int)position + ":" + finalPrice + ":" + label + ":" + title;

	#endregion override_method

	#region enum

	public enum PurchaseType					{ Purchase = 1, Subscription = 2, Vas = 3 }

	/// <summary>
	/// Values are powers of two, so one item can appear in several places.
	/// </summary>
	[Flags]
	public enum DisplayPosition					{ Shop = 1, Main = 2, SpecialOffer = 4, LowCurrency = 8 }

	#endregion enum
}
