/*
 * Shows the main-menu special offer, or the subscription item when the offer is absent or outside
 * its discount window, with a countdown while enabled. CountTimer polls every 0.1 seconds, hiding
 * the object once a subscription item is owned or the discount ends, and opens the offer popup
 * once per offer id when no popup is open and the player has more than one chapter in progress.
 */
using System;
using System.Collections;
using TelreTro;
using UnityEngine;

public class VitrinSpecialOffer : Base
{
	public LocalText	timerLabel	= null;

	private ShopItemData shopItem;

	private void OnEnable()
	{
	    shopItem = gameManager.shopModel.SpecialOfferInMainMenu;
        if (shopItem == null ||  !BookUtility.IsCurrnetTimeBetween(shopItem.discountStartTime, shopItem.discountEndTime))
            shopItem = gameManager.shopModel.SubscriptionItem;

	    // Stays hidden when there is no item or no purchase provider.
	    if (shopItem == null || gameManager.purchaseSystem.providers.Count < 1)
		{
			gameObject.SetActive(false);
			return;
		}

	    if (shopItem.IsSubscription && gameManager.profile.subscription)
	    {
            gameObject.SetActive(false);
	        return;
	    }

	    StartCoroutine(CountTimer());
	}

	private IEnumerator CountTimer()
	{
		var waitObject = new WaitForSeconds(0.1f);
		while (true)
		{
		    if (shopItem.IsSubscription)
		    {
		        if (gameManager.profile.subscription)
		        {
		            gameObject.SetActive(false);
		            yield break;
		        }

                timerLabel.gameObject.SetActive(false);
		    }
            else
            {
                if (BookUtility.IsCurrnetTimeBetween(shopItem.discountStartTime, shopItem.discountEndTime))
                {
                    var timeStamp = BookUtility.ComputeRemainedTime(shopItem.discountEndTime);
                    timerLabel.gameObject.SetActive(true);
                    timerLabel.SetText(BookUtility.TimeToString(timeStamp));
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }

			yield return waitObject;
            // The id is stored before opening, so the popup opens on its own only once per offer.
            if (gameObject.activeSelf && gameManager.shopModel.LastSpecialOfferInMainMenu != shopItem.id
                && gameManager.CurrentPopup == null && gameManager.profile.chapterProgress.Count > 1)
		    {
                gameManager.shopModel.LastSpecialOfferInMainMenu = shopItem.id;
                OnClick();
		    }
        }
	}

	public void OnClick()
	{
		gameManager.OpenPopup<Popup_SpecialOffer>().Setup(shopItem);
	}
}
