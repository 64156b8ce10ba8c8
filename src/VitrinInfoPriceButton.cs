/*
 * Shows exactly one of four price button variants, chosen by whether the key and gem prices are
 * zero or positive, and gives all four the same caption, interactable state and price texts.
 */
using System;
using TelreTro;
using UnityEngine;
using UnityEngine.UI;

public class VitrinInfoPriceButton : MonoBehaviour
{
	[Serializable]
	public class PriceButtons
	{
		public GameObject	gameObject	= null;
		public Button		button  	= null;
		public LocalText	caption 	= null;
		public LocalText	keyPriceLabel = null;
		public LocalText	gemPriceLabel = null;
	}

    public PriceButtons[] priceButtons;

	public VitrinInfoPriceButton Setup(int keyPrice, int gemPrice, string caption, bool interactable)
	{
	    // Index 0 is free, 1 keys only, 2 gems only, 3 both; e.g. keyPrice 5 and gemPrice 0 shows
	    // only index 1. Negative prices match none.
	    priceButtons[0].gameObject.SetActive(keyPrice == 0 && gemPrice == 0);
        priceButtons[1].gameObject.SetActive(keyPrice > 0 && gemPrice == 0);
	    priceButtons[2].gameObject.SetActive(keyPrice == 0 && gemPrice > 0);
	    priceButtons[3].gameObject.SetActive(keyPrice > 0 && gemPrice > 0);

	    foreach (var item in priceButtons)
	    {
	        item.button.interactable = interactable;
            item.caption.SetText(caption);
	        if (item.keyPriceLabel != null)
	        {
                item.keyPriceLabel.SetText(keyPrice.ToString());
	        }
	        if (item.gemPriceLabel != null)
	        {
	            item.gemPriceLabel.SetText(gemPrice.ToString());
	        }
	    }

		return this;
	}
}
