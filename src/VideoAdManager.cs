/*
 * Wraps the Tapsell ad SDK: a nested static provider keeps the zone for each ad type, requests and
 * shows full-screen ads or native banners, and reports back through callbacks. The public methods
 * reduce those results to a success flag for videos, or to a NativeBanner record with ready
 * sprites. Zones are registered only when Start runs one second in, so earlier requests find no
 * zone and fail at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelreTro;
using TapsellSDK;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdManager : Base
{
	public enum AdType
	{
		RewardedVideo,
		InterstitialVideo,
		InterstitialBanner,
		NativeBanner
	}
	/// <summary>
	/// Lookups use List.Find by AdType. Only RewardedVideo and NativeBanner get zones, so the two
	/// interstitial types always report failure.
	/// </summary>
	private static class TapsellProvider
	{
		public class Ad
		{
			public AdType type;
			public string zone;
		}

		private static List<Ad> ads = new List<Ad>();

        public static void Initialize()
        {
			ads.Add(new Ad
			{
				type = AdType.RewardedVideo,
				zone = "YOUR_TAPSELL_REWARDED_ZONE_ID"
			});
			ads.Add(new Ad
			{
				type = AdType.NativeBanner,
				zone = "YOUR_TAPSELL_NATIVE_BANNER_ZONE_ID"
			});
			Tapsell.initialize("YOUR_TAPSELL_APP_KEY");
			Tapsell.setPermissionHandlerConfig(1);
			Debug.Log("Tapsell Version: " + Tapsell.getVersion());
			Tapsell.setDebugMode(true);
		}

		public static void RequestNativeAd(AdType type, Action<TapsellNativeBannerAd> callback)
		{
			Ad ad = ads.Find((Ad x) => x.type == type);
			// Only the native banner zone goes through this request. Any other type, or no zone
			// yet, yields null at once, and so does every SDK error path.
			if (ad != null && ad.type == AdType.NativeBanner)
			{
				Tapsell.requestNativeBannerAd(gameManager.videoAdManager, ad.zone, delegate(TapsellNativeBannerAd res)
				{
					callback(res);
				}, delegate(string err)
				{
					callback(null);
				}, delegate(TapsellError err)
				{
					callback(null);
				}, delegate(string err)
				{
					callback(null);
				});
			}
			else
			{
				callback(null);
			}
		}

		/// <summary>
		/// The callback gets (available, rewarded). The first is true only after an ad was fetched,
		/// shown and finished. The second also needs it completed and rewarded. Any failure or
		/// expiry gives (false, false).
		/// </summary>
		public static void Show(AdType type, Action<bool, bool> callback)
		{
			Ad ad = ads.Find((Ad x) => x.type == type);
			if (ad == null || ad.type == AdType.NativeBanner)
			{
				callback(false, false);
				return;
			}
			Tapsell.requestAd(ad.zone, false, delegate(TapsellAd result)
			{
				Tapsell.setRewardListener(delegate(TapsellAdFinishedResult reward)
				{
					callback(true, reward.completed && reward.rewarded);
				});
				// Rewarded videos keep the back button and show the SDK dialog; other types
				// disable back.
				TapsellShowOptions options = new TapsellShowOptions
				{
					backDisabled = (type != AdType.RewardedVideo),
					immersiveMode = false,
					rotationMode = TapsellShowOptions.ROTATION_UNLOCKED,
					showDialog = (type == AdType.RewardedVideo)
				};
				Tapsell.showAd(result, options);
			}, delegate(string error)
			{
				callback(false, false);
			}, delegate(TapsellError error)
			{
				callback(false, false);
			}, delegate(string error)
			{
				callback(false, false);
			}, delegate(TapsellAd expired)
			{
				callback(false, false);
			});
		}
	}

	public class NativeBanner
	{
		public bool available;

		public string title;

		public string desc;

		public string callToAction;

		public Sprite icon;

		public Sprite image;

		public Action onShow;

		public Action onClicked;
	}

	public const string noAd = "noAd";

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		TapsellProvider.Initialize();
	}

	public void RequestNativeBanner(Action<NativeBanner> callback)
	{
		TapsellProvider.RequestNativeAd(AdType.NativeBanner, delegate(TapsellNativeBannerAd nativeAd)
		{
			if (nativeAd != null)
			{
				callback(new NativeBanner
				{
					available = true,
					title = nativeAd.title,
					desc = nativeAd.description,
					callToAction = nativeAd.callToActionText,
					icon = CreateSprite(nativeAd.iconImage),
					image = CreateSprite(nativeAd.landscapeBannerImage ?? nativeAd.portraitBannerImage),
					onShow = delegate
					{
						nativeAd.onShown();
					},
					onClicked = delegate
					{
						nativeAd.onClicked();
					}
				});
			}
			else
			{
				callback(null);
			}
		});
	}

	/// <summary>
	/// A provider below 1 skips the ad and reports success at once: provider 0 gives
	/// callback(true). Otherwise the result is forwarded when the provider reports the ad as
	/// available.
	/// </summary>
	public void ShowVideoAd(int provider, AdType type, Action<bool> callback)
	{
		if (provider < 1)
		{
			callback(true);
		}
		else
		{
			TapsellProvider.Show(type, delegate(bool available, bool success)
			{
				if (available)
				{
					callback(success);
				}
			});
		}
	}

	private Sprite CreateSprite(Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
	}

	[Console("Test", "Video", "")]
	public static void TestVideoAd(int provider, int type)
	{
		// The console integer maps onto AdType by order: 0 RewardedVideo, 1 InterstitialVideo, 2
		// InterstitialBanner, 3 NativeBanner.
		gameManager.videoAdManager.ShowVideoAd(provider, (AdType)type, delegate(bool success)
		{
			Debug.Log("Test Video Ad: success = " + success);
		});
	}
}
