/*
 * Picks the ad config for each in-game reason and counts successful views per reason in saved
 * player data. Setup filters and orders the configs and stores the starter callback. DisplayVideo
 * hands a request to that callback, and OnVideoDisplayed then updates the counters and delivers
 * the result. The counters share one saved record that expires a day after its last save.
 */
using System;
using System.Collections.Generic;
using TelreTro;
using UnityEngine;

public class VideoAdModel
{
	public enum AdReason
	{
		Shop,
		OpenChapter,
		OpenCharacter,
		OpenDress,
		OpenHair,
		OpenChoice,
		DoubleReward
	}
	private Action<AdReason, VideoAdConfig.Provider> onStartAdFunc;
	private Action<bool, string> onResultFunc;

	public List<VideoAdConfig> configs = new List<VideoAdConfig>();

	public int TotalAd
	{
		get
		{
			return PlayerPrefsEx.GetInt("VideoAdModel.TotalAd", 0);
		}
		set
		{
			PlayerPrefsEx.SetInt("VideoAdModel.TotalAd", value);
		}
	}

	public int DelayTime
	{
		get
		{
			if (configs.Count < 1)
			{
				return 0;
			}
			// Seconds left before the next ad: a delayTime of 60 with the last successful ad 20
			// seconds ago gives 40. It goes negative once the delay has passed.
			return configs[0].delayTime - (int)(DateTime.Now - DateTime.FromBinary(playerData.lastTime)).TotalSeconds;
		}
	}

	private VideoAdData playerData
	{
		get
		{
			VideoAdData videoAdData = PlayerPrefsEx.Deserialize<VideoAdData>("VideoAdModel.playerData");
			// A record a day or more old is replaced by a fresh one, resetting every per-reason
			// count. The setter restamps the time on each save.
			if ((DateTime.Now - DateTime.FromBinary(videoAdData.lastTime)).TotalDays >= 1.0)
			{
				return new VideoAdData();
			}
			return videoAdData;
		}
		set
		{
			value.lastTime = DateTime.Now.ToBinary();
			PlayerPrefsEx.Serialize("VideoAdModel.playerData", value);
		}
	}

	public VideoAdModel Setup(List<VideoAdConfig> adConfigs, Action<AdReason, VideoAdConfig.Provider> onStartAd)
	{
		// The list is kept by reference, so removing inactive entries also changes the caller's
		// list. Sorting by ascending id makes configs[0], used by Shop and DelayTime, the
		// lowest-id active config.
		configs = adConfigs;
		configs.RemoveAll((VideoAdConfig x) => !x.activate);
		configs.Sort((VideoAdConfig x, VideoAdConfig y) => (int)x.id - (int)y.id);
		onStartAdFunc = onStartAd;
		return this;
	}

	public VideoAdConfig IsAdAvailable(AdReason reason)
	{
		if (configs.Count < 1)
		{
			return null;
		}
		VideoAdData data = playerData;
		switch (reason)
		{
			case AdReason.Shop:
				{
					return configs[0];
				}
			case AdReason.OpenChapter:
				{
					// Ratios add up in config order, and the first config whose running total
					// exceeds the day's count wins. With ratios 2 and 3, counts 0–1 pick the first
					// config, 2–4 the second, and 5 or more give null.
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockChapterRatio;
						if (data.openChaperCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
			case AdReason.OpenCharacter:
				{
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockCharacterRatio;
						if (data.openCharacterCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
			case AdReason.OpenDress:
				{
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockDressRatio;
						if (data.openDressCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
			case AdReason.OpenHair:
				{
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockHairRatio;
						if (data.openHairCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
			case AdReason.OpenChoice:
				{
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockChoiceRatio;
						if (data.openChoiceCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
			case AdReason.DoubleReward:
				{
					int ratioSum = 0;
					foreach (VideoAdConfig config in configs)
					{
						ratioSum += config.unlockDoubleRewardRatio;
						if (data.doubleRewardCount < ratioSum)
						{
							return config;
						}
					}
					break;
				}
		}
		return null;
	}

	public void DisplayVideo(AdReason reason, VideoAdConfig.Provider provider, Action<bool, string> onResult)
	{
		// Only one result callback is held, so a new request replaces any pending one. Setup must
		// have run first.
		onResultFunc = onResult;
		onStartAdFunc(reason, provider);
	}

	public void OnVideoDisplayed(AdReason reason, bool success, string msg)
	{
		// TotalAd counts every attempt, failures included. Per-reason counts grow only on success,
		// and Shop has none.
		TotalAd++;
		if (!success)
		{
			onResultFunc(success, msg);
			return;
		}
		VideoAdData data = playerData;
		switch (reason)
		{
			case AdReason.OpenChapter:
				{
					data.openChaperCount++;
					break;
				}
			case AdReason.OpenCharacter:
				{
					data.openCharacterCount++;
					break;
				}
			case AdReason.OpenDress:
				{
					data.openDressCount++;
					break;
				}
			case AdReason.OpenHair:
				{
					data.openHairCount++;
					break;
				}
			case AdReason.OpenChoice:
				{
					data.openChoiceCount++;
					break;
				}
			case AdReason.DoubleReward:
				{
					data.doubleRewardCount++;
					break;
				}
		}
		playerData = data;
		onResultFunc(success, msg);
	}
}
