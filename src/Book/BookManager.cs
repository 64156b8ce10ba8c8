/*
 * Holds the loaded books, the player's profile and the shelf rows as static state, and answers
 * what the shelf and chapter screens show for them. Setup replaces the books, profile and shelves
 * together and must run before anything that reads the profile. Shelves are built once per Setup
 * from the server's shelf list, sorted by priority and filtered by genre. Seen and unseen marks
 * are kept in PlayerPrefs under keys made from book and chapter ids, apart from the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Book
{
	public static class BookManager
	{
		/// <summary>
		/// The order matters: GetChapterStartButtonLabel adds the int value of a status to a
		/// localization id, so reordering these changes the labels.
		/// </summary>
		public enum ChapterStatus { CoomingSoon, NotPurchased, Start, Continue, Completed }

		/// <summary>
		/// Empty until Setup, which builds a new list each time.
		/// </summary>
		private static List<BookShelf> shelves = new List<BookShelf>();

		public static ProfileData profile { get; set; }
		public static Config config { get; set; }
		public static List<Genre> genres { get; set; }
		public static List<Audience> audiences { get; set; }
		public static List<DailyRewardData> dailyRewards { get; set; }
		public static List<NewsData> news { get; set; }
		public static List<BookData> books { get; private set; } = new List<BookData>();

		// Authors, editors and admins open any chapter without buying it.
		public static bool isViewer => profile != null && profile.roles != ProfileData.Roles.Player;
		/// <summary>
		/// Reads the profile, so it needs Setup (or the profile setter) first.
		/// </summary>
		public static int TotalOpenedChapters => profile.chapterProgress.Count;
		/// <summary>
		/// A book counts once if any one of its chapters is purchased.
		/// </summary>
		public static int TotalOpenedBooks => books.FindAll(b => b.chapters.Exists(c => profile.IsChapterPurchased(c.id))).Count;

		// Shelves in ascending priority; a shelf holds the books of its genres (all books if it names none).
		public static void Setup(List<BookData> books, List<Network.ResponseShelfInfo> shelves, ProfileData profile)
		{
			BookManager.books = books;
			BookManager.profile = profile;
			// Sorting a copy leaves the caller's list in its order; List.Sort is not stable, so
			// shelves of equal priority may come out in either order.
			var sorted = new List<Network.ResponseShelfInfo>(shelves);
			sorted.Sort((x, y) => x.priority.CompareTo(y.priority));
			BookManager.shelves = new List<BookShelf>();
			foreach (var s in sorted)
			{
				BookManager.shelves.Add(new BookShelf()
				{
					title = s.title,
					recommendedBookId = s.recommendedBookId,
					books = books.FindAll(b => b.chapters.Count > 0 && (s.genre.Count == 0 || b.genres.Exists(g => s.genre.Contains(g)))),
					data = string.IsNullOrEmpty(s.data) ? new BookShelf.ShelfData() : JsonUtility.FromJson<BookShelf.ShelfData>(s.data)
				});
			}
		}

		public static List<BookShelf> GetBookShelfs()
		{
			// Setup builds a new list, so a list taken earlier keeps the old shelves.
			return shelves;
		}

		public static List<BookData> GetBanneredBooks()
		{
			return books.FindAll(b => b.banner && b.chapters.Count > 0);
		}

		public static void SetBookAsSeen(int bookId)
		{
			PlayerPrefs.SetInt("BookManager.seenBook." + bookId, 1);
		}

		public static void SetChapterUnseen(int chapterId, bool unseen)
		{
			PlayerPrefs.SetInt("BookManager.unseenChapter." + chapterId, unseen ? 1 : 0);
		}

		// A chapter is unseen until its details are opened; a book is unseen until opened, or while the chapter the reader is up to is unseen.
		public static bool IsBookUnseen(BookData book)
		{
			// A missing key reads 0, so a book never opened is unseen.
			if (PlayerPrefs.GetInt("BookManager.seenBook." + book.id, 0) == 0) return true;
			var latest = book.LatestChanpterInfo();
			// A missing key reads 1, so a chapter is unseen until SetChapterUnseen(id, false) is
			// called for it.
			return latest != null && PlayerPrefs.GetInt("BookManager.unseenChapter." + latest.id, 1) == 1;
		}

		public static ChapterStatus ProgressStatus(ChapterInfo info)
		{
			if (info.status != Status.Published) return ChapterStatus.CoomingSoon;
			var progress = profile.GetChapterProgress(info.id);
			if (progress == null)
				return info.KeyPrice > 0 || info.GemPrice > 0 ? ChapterStatus.NotPurchased : ChapterStatus.Start;
			if (progress.status == ChapterProgress.Status.Compeleted) return ChapterStatus.Completed;
			// A dialogId of 0 stands for the start (StoryModel.GetDialog maps 0 to the first
			// dialog), so this is Start rather than Continue.
			return progress.dialogId == 0 ? ChapterStatus.Start : ChapterStatus.Continue;
		}
	}

	public class BookShelf
	{
		[Serializable]
		public class ShelfData
		{
			public string introName = string.Empty; // the name the intro tutorial gives this shelf's story
		}

		public string title;
		public List<BookData> books;
		public long recommendedBookId;
		public ShelfData data;
	}
}
