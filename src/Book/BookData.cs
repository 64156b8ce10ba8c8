using System;
using System.Collections.Generic;

namespace Book
{
	[Serializable]
	public class BookData
	{
		public int id;
		public string name = string.Empty;
		public int theme; // bundle id of the book's ThemeInfo
		public int imageVersion; // cache version of the book's images
		public bool banner; // shown in the shelf screen's banner
		public List<int> genres = new List<int>();
		public List<ChapterInfo> chapters = new List<ChapterInfo>();
		public List<ParameterInfo> parameters = new List<ParameterInfo>(); // up to three, for param1..param3

		public string ImageThumbnailUri { get; set; }
		public string ImagePreviewUri { get; set; }
		public string ImageLoadingUri { get; set; }
		public string ImageBannerUri { get; set; }

		public ChapterInfo NextChapterInfo(int chapterId)
		{
			return Nearest(chapterId, 1);
		}

		public ChapterInfo PreviousChapterInfo(int chapterId)
		{
			return Nearest(chapterId, -1);
		}

		// The chapter nearest in number after (direction 1) or before (-1) the given one.
		private ChapterInfo Nearest(int chapterId, int direction)
		{
			var current = chapters.Find(x => x.id == chapterId);
			ChapterInfo found = null;
			if (current != null)
				foreach (var c in chapters)
					if ((c.number - current.number) * direction > 0 && (found == null || (found.number - c.number) * direction > 0)) found = c;
			return found;
		}
	}

	[Serializable]
	public class ChapterInfo
	{
		[Serializable]
		public class Author
		{
			public string name = string.Empty;
		}

		public int id;
		public int number; // 1-based order of the chapter in its book
		public string name = string.Empty;
		public string summary = string.Empty;
		public float rate; // 0..5
		public int rateCount;
		public long releaseDate; // unix seconds
		public Author author = new Author();
		public Status status; // Published (7) can be read, others are coming soon
		public int[] price = new int[2]; // 0: gems, 1: keys (as ProfileData.wallet)

		public int GemPrice => price != null && price.Length > 0 ? price[0] : 0;
		public int KeyPrice => price != null && price.Length > 1 ? price[1] : 0;
		public bool IsDeleted => status == Status.Deleted;

		// A subscriber reads without paying.
		public bool CanBePurchased(out int deltaKeys, out int deltaGems)
		{
			var profile = BookManager.profile;
			bool free = profile.subscription;
			deltaKeys = free ? 0 : Math.Max(0, KeyPrice - profile.Keys);
			deltaGems = free ? 0 : Math.Max(0, GemPrice - profile.Gems);
			return deltaKeys == 0 && deltaGems == 0;
		}
	}

	[Serializable]
	public class ParameterInfo
	{
		public int icon; // asset id of the icon (AssetTypes.Icon)
		public string name = string.Empty;
	}
}
