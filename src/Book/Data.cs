/*
 * Serializable shapes of server data: wallet changes, bundle addresses, comments, daily rewards,
 * and the video ad settings with the player's ad counters.
 */
using System;

namespace Book
{
	/// <summary>
	/// No fields, so JSON for it fills nothing.
	/// </summary>
	[Serializable]
	public class Genre
	{
	}

	[Serializable]
	public class Audience
	{
	}

	[Serializable]
	public class WalletTransaction
	{
		public int[] wallet = new int[2]; // the new wallet: 0: gems, 1: keys
		public int[] walletChange = new int[2]; // the change: 0: gems, 1: keys
	}

	[Serializable]
	public class BundleAddress
	{
		public int id;
		/// <summary>
		/// The full address is the CDN address joined with this.
		/// </summary>
		public string uri = string.Empty; // relative to config.cdnAddress
		public int version;
	}
}

[Serializable]
public class CommentItemData
{
	public long id;
	public long playerId;
	public string nickName = string.Empty;
	public string comment = string.Empty;
	public long createDate; // unix seconds
}

[Serializable]
public class DailyRewardData
{
	public enum Status { None, Ready, Claimed, NotReady }

	public int id; // the day
	public Status status;
}

[Serializable]
public class VideoAdConfig
{
	/// <summary>
	/// None stands for no ad provider.
	/// </summary>
	public enum Provider { None, Tapsell }

	public Provider id;
	public bool activate;
	public int delayTime; // seconds between two ads
	public int unlockChapterRatio;
	public int unlockCharacterRatio;
	public int unlockDressRatio;
	public int unlockHairRatio;
	public int unlockChoiceRatio;
	public int unlockDoubleRewardRatio;
}

[Serializable]
public class VideoAdData
{
	public long lastTime; // DateTime.ToBinary of the last ad
	public int openChaperCount;
	public int openCharacterCount;
	public int openDressCount;
	public int openHairCount;
	public int openChoiceCount;
	public int doubleRewardCount;
}
