/*
 * Fills a content container with VitrineItem clones, either as a titled genre row or as a paged
 * banner. In banner mode a coroutine moves the target x of position to the next page every few
 * seconds, and Update copies position's current value to content whenever position.Update reports
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelreTro;

public class VitrineShelf : Base {

		#region Fields

		public LocalText genreLabel;
		public VitrineItem prefab;
		public RectTransform content;
		float bannerTime;
		public BlenderVector2 position = new BlenderVector2(0, 0, 10, BlenderVector2.BlendMode.Acceleration);
		int bannerIndex = -1;

		#endregion
		
		#region Functions

		public VitrineShelf Setup(string title, List<Book.BookData> books, Action<VitrineItem> onItemClicked) {
				genreLabel.SetText(title);
				genreLabel.rectTransform.parent.SetAnchordWidth(genreLabel.target.preferredWidth + 30);//10 for devider + 10 for space between title and devider + 10 for space between devider and last book
				foreach (Book.BookData book in books) {
						var clon = prefab.Clone<VitrineItem>(content, false);
						clon.Setup(book, onItemClicked);
				}
				return this;
		}

		public VitrineShelf Setup(int genre, List<Book.BookData> books, Action<VitrineItem> onItemClicked) {
				return Setup(BookUtility.GetGenreStringName(genre), books, onItemClicked);
		}

		public VitrineShelf SetupForBanner(List<Book.BookData> books, Action<VitrineItem> onItemClicked) {
				// Forces a layout pass so the rect width read next is current.
				Canvas.ForceUpdateCanvases();
				var width = rectTransform.rect.width;
				var height = width * 0.446f;
				rectTransform.SetAnchordHeight(height);
				foreach (Book.BookData book in books) {
						var clon = prefab.Clone<VitrineItem>(content, false);
						clon.SetupForBanner(book, width, onItemClicked);
				}
				// Moving each child to first in index order reverses the children: A,B,C becomes
				// C,B,A.
				for (int i = 0; i < content.childCount; i++) {
						content.GetChild(i).SetAsFirstSibling();
				}
				StartCoroutine(ChangeBanner());
				return this;
		}

		IEnumerator ChangeBanner() {
				bannerIndex = 0;
				var waitFor = new WaitForSeconds(0.5f);
				while (true) {
						yield return waitFor;
						bannerTime += 0.5f;
						// Ticks come every 0.5 s, so a page change comes after 11 quiet ticks;
						// Update resets bannerTime while the position changes.
						if (bannerTime > 5) {
								bannerTime = 0;
								bannerIndex += 1;
								if (bannerIndex >= content.childCount)
										bannerIndex = 0;
								position.value.x = bannerIndex * rectTransform.rect.width;
						}
				}
		}

		public void UpdateBanner() {
				// Stays -1 until ChangeBanner runs, so genre shelves skip this.
				if (bannerIndex < 0)
						return;

				// Rounds to the nearest page with integer division: with a width of 400 and x at
				// 650, (650+200)/400 gives 2, so x becomes 800.
				bannerIndex = ((int)position.value.x + (int)rectTransform.rect.width / 2) / (int)rectTransform.rect.width;
				position.value.x = bannerIndex * rectTransform.rect.width;
		}

		void Update() {
				if (position.Update(Time.deltaTime)) {
						bannerTime = 0;
						content.anchoredPosition = position.current;
				}
		}

		#endregion
}
