// Stand-in for the Tapsell ad SDK: an ad is always there, and every shown ad is completed and rewarded.
using System;
using UnityEngine;

namespace TapsellSDK
{
	public static class Tapsell
	{
		static Action<TapsellAdFinishedResult> rewardListener;
		static int lastAdId;

		public static void initialize(string key)
		{
			Console.WriteLine("[Tapsell] initialize " + key);
		}

		public static void setPermissionHandlerConfig(int config)
		{
		}

		public static string getVersion()
		{
			return "stand-in";
		}

		public static void setDebugMode(bool debug)
		{
		}

		/// <summary>
		/// The request is filled before this call returns, whereas the SDK answers later, after a
		/// network request.
		/// </summary>
		public static void requestAd(string zoneId, bool cached, Action<TapsellAd> onAdAvailable, Action<string> onNoAdAvailable, Action<TapsellError> onError, Action<string> onNoNetwork, Action<TapsellAd> onExpiring)
		{
			onAdAvailable(new TapsellAd { adId = "ad" + ++lastAdId, zoneId = zoneId });
		}

		public static void setRewardListener(Action<TapsellAdFinishedResult> listener)
		{
			rewardListener = listener;
		}

		/// <summary>
		/// The reward listener runs inside this call, where the SDK calls it only after the ad is
		/// closed.
		/// </summary>
		public static void showAd(TapsellAd result, TapsellShowOptions options)
		{
			Console.WriteLine("[Tapsell] show ad " + result.adId + " (zone " + result.zoneId + ")");
			rewardListener?.Invoke(new TapsellAdFinishedResult { adId = result.adId, zoneId = result.zoneId, completed = true, rewarded = true });
		}

		public static void requestNativeBannerAd(MonoBehaviour mono, string zoneId, Action<TapsellNativeBannerAd> onRequestFilled, Action<string> onNoAdAvailable, Action<TapsellError> onError, Action<string> onNoNetwork)
		{
			onRequestFilled(new TapsellNativeBannerAd
			{
				title = "Sample ad",
				description = "A native banner from the ad stand-in.",
				callToActionText = "Open",
				iconImage = new Texture2D(64, 64),
				landscapeBannerImage = new Texture2D(640, 360),
				portraitBannerImage = new Texture2D(360, 640)
			});
		}
	}

	public class TapsellNativeBannerAd
	{
		public string title, description, callToActionText;
		public Texture2D iconImage, landscapeBannerImage, portraitBannerImage;

		public void onShown()
		{
			Console.WriteLine("[Tapsell] native banner shown: " + title);
		}

		public void onClicked()
		{
			Console.WriteLine("[Tapsell] native banner clicked: " + title);
		}
	}
}
