/*
 * A Unity component that wraps every call the game makes to its server. Each public method
 * serializes one of the nested Post classes with JsonUtility, appends an endpoint path to address
 * and passes it to DownloadData. DownloadData sends the request through a shared Popup_Loader with
 * the shared header dictionary, parses the reply into ResponseBase<T>, reports non-ok replies to
 * analytics and hands the result back. A successful login stores the access token in header, so
 * later requests carry it. GetBaseItem fills the bundle list that GetAssetBundles searches by id,
 * so it has to run before chapters are loaded, and many replies overwrite
 * BookManager.profile.wallet before the caller's callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Book;
using TelreTro;
using UnityEngine;
using UnityEngine.Networking;


public class Network : Base
{
	/// <summary>
	/// Sent twice: as the client-version header set in Awake and as the clientVersion query
	/// parameter in GetBaseItem.
	/// </summary>
	public int version = 3;
	/// <summary>
	/// Its integer value fills the market header and the marketId of both login bodies. Shop
	/// methods overwrite that header with their own marketId and then put this value back.
	/// </summary>
	public Market market;
	public int addressIndex;
	/// <summary>
	/// Only element 0 is ever read or written, through address, so the array must hold at least one
	/// entry.
	/// </summary>
	public string[] addressList;

	/// <summary>
	/// One popup is shared by every request in flight. It is opened lazily and set back to null
	/// when closed, so the next request opens a fresh one.
	/// </summary>
	private Popup_Loader loader;

	/// <summary>
	/// Filled only by the username Login. While either field is empty, DownloadData does not log in
	/// again on access_denied.
	/// </summary>
	private string username = string.Empty;
	private string password = string.Empty;

	/// <summary>
	/// Replaced by each GetBaseItem call, with every uri already prefixed by the CDN address.
	/// GetAssetBundles looks entries up here by id.
	/// </summary>
	private List<BundleAddress> bundles = new List<BundleAddress>();
	/// <summary>
	/// Goes with every request: client-version and market from Awake, plus access-token after the
	/// first successful login.
	/// </summary>
	private Dictionary<string, string> header = new Dictionary<string, string>();

	/// <summary>
	/// Every endpoint path is appended directly to this, so it must end with '/'. SetAddress adds
	/// one to typed addresses that lack it.
	/// </summary>
	public string address
	{
		get { return addressList[0]; }
		set { addressList[0] = value; }
	}


	#region Private methods
	/// <summary>
	/// Shared request path for all endpoints. When caller is non-null and the server answers
	/// access_denied while username and password are stored, it logs in again with those and, once
	/// that login succeeds, runs caller instead of callback. Callers pass a lambda that repeats the
	/// same request, so the retried request goes out with the refreshed token. With a null caller,
	/// no stored credentials or a failed login, the denied response goes to callback.
	/// </summary>
	private void DownloadData<T>(string url, byte[] postData, Action<ResponseBase<T>> caller, Action<ResponseBase<T>> callback)
	{
		// Reusing an open loader lets concurrent requests share one popup; only the request that
		// finds it idle on completion closes it.
		if (loader == null) loader = gameManager.OpenPopup<Popup_Loader>();
		loader.DownloadText(url, postData, header, (resjson) =>
		{
			// Every endpoint is expected to wrap its payload as msg plus data, and data is parsed
			// into T.
			var res = JsonUtility.FromJson<ResponseBase<T>>(resjson);

			// Any non-ok message is reported along with the URL, the posted body and the raw
			// reply; the username login's body is left out, since it carries the password.
			if (res.msg != Message.ok)
			{
				AnalyticsManager.Set(AParam.value_error, url + "\n" + (postData != null && !url.EndsWith("account/login-username") ? Encoding.UTF8.GetString(postData) : string.Empty) + resjson);
				AnalyticsManager.Send(AEvent.server_error);
			}

			if (caller != null && res.msg == Message.access_denied && MonoEx.HasContent(username) && MonoEx.HasContent(password))
			{
				// The replayed caller gets the old denied response, not the new login result; a failed
				// login hands the denied response to callback instead.
				Login(username, password, (response, profile) => { if (response == Message.ok) caller.Invoke(res); else callback.Invoke(res); });
			}
			else
			{
				callback.Invoke(res);
			}

			// Runs after callback, which may itself have started new downloads on this loader
			// (GetBaseItem does). In that case the popup stays open, and whoever finishes last
			// closes it.
			if (!loader.isDownloading)
			{
				loader.Close();
				loader = null;
			}
		});
	}
	/// <summary>
	/// Called once by Unity when the component wakes. header.Add would throw if these keys already
	/// existed.
	/// </summary>
	private void Awake()
	{
		header.Add("client-version", version.ToString());
		header.Add("market", ((int)market).ToString());

		var addr = PlayerPrefsEx.GetString("Network.address", string.Empty);
		// The saved value is written by SetAddress, which quits the app so that this line picks it
		// up on the next launch.
		if (addr.HasContent(5)) address = addr;
	}
	#endregion

	#region Database access
	/// <summary>
	/// No caller is passed, so an access_denied reply here is handed straight to the callback
	/// without logging in again.
	/// </summary>
	public void GetBaseItem(Action<ResponseBaseItem> callback)
	{
		DownloadData<ResponseBaseItem>($"{address}game/base?clientVersion={version}&marketId={(int)market}", null, null, (res) =>
		{
			bundles = res.data.assets;
			foreach (var b in bundles)
			{
				// Turns relative bundle paths into full ones: with cdnAddress "X/" and uri
				// "a.bundle", uri becomes "X/a.bundle". The list is replaced on every call, so a
				// prefix is never applied twice.
				b.uri = res.data.config.cdnAddress + b.uri;
			}

			// At startup only bundles whose URI contains "icon.telretro" are fetched. The others
			// load on demand with chapters.
			var iconList = new List<int>();
			foreach (var a in bundles)
			{
				if (a.uri.Contains("icon.telretro"))
				{
					iconList.Add(a.id);
				}
			}

			// The caller hears back only after the icon bundles have finished. When DownloadData
			// checked earlier, these downloads kept the loader busy, so it is closed here once
			// idle.
			StartCoroutine(GetAssetBundles(iconList, () =>
			{
				callback.Invoke(res.data);

				if (!loader.isDownloading)
				{
					loader.Close();
					loader = null;
				}
			}));
		});
	}
	/// <summary>
	/// Device-based login. It stores no credentials, so automatic re-login after access_denied only
	/// ever uses the username login.
	/// </summary>
	public void Login(string deviceId, Action<ProfileData> callback)
	{
		string postJson = JsonUtility.ToJson(new PostLoginWithDeviceData() { marketId = (int)market, identity = deviceId });
		DownloadData<ProfileData>(address + "account/login", MonoEx.GetBytes(postJson), null, (res) =>
		{
			// The token is stored only on ok, but callback always receives res.data, which on
			// failure may be empty or default.
			if (res.msg == Message.ok) header["access-token"] = res.data.token;
			callback.Invoke(res.data);
		});
	}
	public void Login(string username, string password, Action<string, ProfileData> callback)
	{
		// Credentials are stored before the reply arrives, so they stay set even if this login
		// fails, and later denied requests will retry with them.
		this.username = username;
		this.password = password;

		string postJson = JsonUtility.ToJson(new PostLoginUserPass() { marketId = (int)market, userName = username, password = password });
		// A null caller means a denied login is not itself retried, so DownloadData cannot loop
		// back into this method.
		DownloadData<ProfileData>(address + "account/login-username", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res.msg == Message.ok) header["access-token"] = res.data.token;
			callback.Invoke(res.msg, res.data);
		});
	}
	public void GetBooks(Action<List<BookData>> callback)
	{
		DownloadData<List<BookData>>(address + "book/editor/get", null,
			(res) => { GetBooks(callback); }, (res) => { callback.Invoke(res.data); });
	}
	public void BuyChapter(int chapterId, Action<bool, string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostChapterId() { chapterId = chapterId });
		DownloadData<PlayerChapterReward>(address + "player-chapter/purchase", MonoEx.GetBytes(postJson),
			(res) => { BuyChapter(chapterId, callback); }, (res) =>
			{
				if (res.msg == Message.ok)
				{
					// Reads walletChange[0] and [1], so the server must return at least two
					// entries for a successful purchase.
					AnalyticsManager.SinkSource(res.data.walletTransaction.walletChange[0], res.data.walletTransaction.walletChange[1], "buy_chapter");
					BookManager.profile.wallet = res.data.walletTransaction.wallet;
					callback.Invoke(true, res.msg);
				}
				else
				{
					// A chapter the player already owns counts as success. Callers can tell it
					// apart from a fresh purchase only by the message.
					callback.Invoke(res.msg == Message.item_already_exist_exception || res.msg == Message.item_exist, res.msg);
				}
			});
	}
	/// <summary>
	/// The version parameter hides the field of the same name; here it is the cache version passed
	/// to LoadFromCacheOrDownload.
	/// </summary>
	public void GetBookImage(string url, int version, Action<Sprite> callback, Action<float> onProgressCallback = null)
	{
		LoadFromCacheOrDownload(url, version, (www) =>
		{
			Sprite sprite = null;
			if (www != null && www.texture)
			{
				// Trims one pixel from every edge: a 256x128 texture gives a 254x126 rect starting
				// at (1,1), with the pivot in the centre.
				sprite = Sprite.Create(www.texture, new Rect(new Vector2(1, 1), new Vector2(www.texture.width - 2, www.texture.height - 2)), new Vector2(0.5f, 0.5f));
			}
			callback.Invoke(sprite);
		}, onProgressCallback);
	}
	public void GetChapterData(string loadingImageUri, int imageVersion, int themeId, int chapterId, Action<ChapterData> callback)
	{
		// Opening the loader here, before any request, lets the background be set on the same
		// popup that DownloadData then reuses.
		if (loader == null) loader = gameManager.OpenPopup<Popup_Loader>();

		if (loadingImageUri.HasContent(5))
		{
			loader.DownloadAndCache(loadingImageUri, imageVersion, (ws) =>
			{
				if (ws != null && ws.texture)
				{
					// Uses the full texture, unlike the one-pixel trim in GetBookImage.
					loader.SetBackground(Sprite.Create(ws.texture, new Rect(new Vector2(0, 0), new Vector2(ws.texture.width, ws.texture.height)), new Vector2(0.5f, 0.5f)));
				}
				// Chapter data is requested once the background attempt finishes, whether or not
				// an image arrived.
				DownloadChapterData(themeId, chapterId, callback);
			});
		}
		else
		{
			DownloadChapterData(themeId, chapterId, callback);
		}
	}
	private void DownloadChapterData(int themeId, int chapterId, Action<ChapterData> callback)
	{
		DownloadData<ResponseChapterData>(address + "chapter/data/" + chapterId, null,
			(res) => { DownloadChapterData(themeId, chapterId, callback); }, (res) =>
			{
				// The chapter content arrives as a string inside res.data.data and is parsed by
				// ChapterDataLoader.
				var chapterData = ChapterDataLoader.LoadFromString(res.data.data);
				// A parsed id of 0 is replaced by the requested chapterId, so callers always get a
				// non-zero id when they asked for one.
				if (chapterData.id == 0) chapterData.id = chapterId;

				var bundleIds = new List<int>(chapterData.bundles);
				// The theme's bundle is loaded together with the bundles the chapter lists.
				bundleIds.Add(themeId);

				StartCoroutine(GetAssetBundles(bundleIds, () => { callback.Invoke(chapterData); }));
			});
	}
	/// <summary>
	/// Ids missing from the list filled by GetBaseItem, and bundles whose download fails, are
	/// skipped without any message. This means GetBaseItem must run first or nothing is loaded.
	/// The callback fires only after the shared loader has no download in progress, including
	/// downloads started by other requests.
	/// </summary>
	public IEnumerator GetAssetBundles(IList<int> bundleList, Action callback)
	{
		// loader must be open when this runs. The callers shown start it from inside a
		// DownloadData callback, before the popup is closed.
		foreach (var bundleId in bundleList)
		{
			// bundleAddress is declared inside the loop, so each completion lambda keeps its own
			// entry.
			var bundleAddress = bundles.Find(x => x.id == bundleId);
			if (bundleAddress != null)
			{
				// Downloads are only started here, not awaited one by one, so they run side by
				// side.
				loader.DownloadAndCache(bundleAddress.uri, bundleAddress.version, (ws) =>
				{
					// The downloaded bytes are stored under the bundle id through
					// TelreTro.AssetData.LoadEncrypted.
					if (ws != null) TelreTro.AssetData.LoadEncrypted(bundleAddress.id, ws.bytes);
				});
			}
		}

		while (loader.isDownloading) yield return new WaitForEndOfFrame();
		callback.Invoke();
	}
	/// <summary>
	/// No re-login retry. A missing response or missing data gives the callback null, and otherwise
	/// the profile wallet is replaced first.
	/// </summary>
	public void SetChapterProgress(ChapterProgress chapterProgress, Action<WalletTransaction> callback)
	{
		string postJson = JsonUtility.ToJson(chapterProgress);
		DownloadData<PlayerChapterReward>(address + "player-chapter/set-progress", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res != null && res.data != null)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(null);
			}
		});
	}
	public void ResetChapterProgress(long chapterId, Action<bool, string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostChapterId() { chapterId = chapterId });
		DownloadData<bool>(address + "player-chapter/reset", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res != null)
			{
				// Success requires both an ok message and a data value of true.
				callback.Invoke(res.msg == Message.ok && res.data, res.msg);
			}
			else
			{
				callback.Invoke(false, string.Empty);
			}
		});
	}
	public void ShopPurchaseCheck(int marketId, long itemId, Action<bool, string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostPurchaseCheck() { marketId = marketId, shopItemId = itemId });

		// The market header carries the purchase's marketId for this request and is restored in
		// the callback below.
		header["market"] = marketId.ToString();
		DownloadData<bool>(address + "shop/check", MonoEx.GetBytes(postJson), null, (res) =>
		{
			header["market"] = ((int)market).ToString();
			if (res != null)
			{
				callback.Invoke(res.msg == Message.ok && res.data, res.msg);
			}
			else
			{
				callback.Invoke(false, string.Empty);
			}
		});
	}
	public void ShopPurchased(int marketId, long itemId, int amount, string currency, string orderId, string token, Action<WalletTransaction> callback)
	{
		string postJson = JsonUtility.ToJson(new PostPurchaseItem() { amount = amount, currency = currency, marketId = marketId, orderId = orderId, shopItemId = itemId, token = token });
		header["market"] = marketId.ToString();
		DownloadData<ResponseShopPurchased>(address + "shop/purchase", MonoEx.GetBytes(postJson), null, (res) =>
		{
			header["market"] = ((int)market).ToString();

			// Unlike SetChapterProgress, this also requires an ok message before the wallet is
			// updated.
			if (res != null && res.data != null && res.msg == Message.ok)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(null);
			}
		});
	}
	public void AdCheck(VideoAdConfig.Provider provider, Action<bool, string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostVideoAdVisited() { adProviderId = (int)provider });
		DownloadData<bool>(address + "ad/check", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res != null)
			{
				// Same rule as ResetChapterProgress: the ad counts as allowed only on ok with data
				// true.
				callback.Invoke(res.msg == Message.ok && res.data, res.msg);
			}
			else
			{
				callback.Invoke(false, string.Empty);
			}
		});
	}
	public void AdVisited(VideoAdConfig.Provider provider, Action<WalletTransaction> callback)
	{
		string postJson = JsonUtility.ToJson(new PostVideoAdVisited() { adProviderId = (int)provider });
		// The payload here is the WalletTransaction itself, not a wrapper around it.
		DownloadData<WalletTransaction>(address + "ad/visit", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res != null && res.data != null)
			{
				BookManager.profile.wallet = res.data.wallet;
				callback.Invoke(res.data);
			}
			else
			{
				callback.Invoke(null);
			}
		});
	}
	public void RateChapter(long chapterId, int rate, Action callback)
	{
		string postJson = JsonUtility.ToJson(new PostRateChapter() { chapterId = chapterId, rate = rate });
		// The callback runs whatever the server answered and receives no result.
		DownloadData<string>(address + "player-chapter/rate", MonoEx.GetBytes(postJson), null, (res) => callback.Invoke());
	}
	public void BuyChapterItem(int itemId, Action<bool, string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostBuyChapterItem() { chapterItemId = itemId });
		DownloadData<ResponseChapterItemPurchased>(address + "player-chapter/purchase-item", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res.msg == Message.ok)
			{
				AnalyticsManager.SinkSource(res.data.walletTransaction.walletChange[0], res.data.walletTransaction.walletChange[1], "story_item");

				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				// Only a positive id is recorded, and only once, so profile.chapterItems holds no
				// duplicates.
				if (res.data.playerChapterItemId > 0 && !BookManager.profile.chapterItems.Contains(res.data.playerChapterItemId))
				{
					BookManager.profile.chapterItems.Add(res.data.playerChapterItemId);
				}
				callback.Invoke(true, res.msg);
			}
			else
			{
				callback.Invoke(res.msg == Message.item_already_exist_exception || res.msg == Message.item_exist, res.msg);
			}
		});
	}
	public void SetNickname(string nickName, Action callback)
	{
		string postJson = JsonUtility.ToJson(new PostNickname() { nickName = nickName });
		DownloadData<bool>(address + "account/update-nickname", MonoEx.GetBytes(postJson), null, (res) =>
		{
			// The local nickname is set whatever the server replied.
			BookManager.profile.nickName = nickName;
			callback.Invoke();
		});
	}
	public void GetComments(long chapterId, long start, int count, Action<CommentItemData, List<CommentItemData>> callback)
	{
		// Comments are paged by start and count. On failure the callback gets a null own comment
		// and an empty list, never a null list.
		DownloadData<ResponseGetComments>(address + $"chapter/comment/get-all?chapterId={chapterId}&start={start}&count={count}", null, null, (res) =>
		{
			if (res.msg == Message.ok && res.data != null)
			{
				callback.Invoke(res.data.ownCommentInfo, res.data.commentsInfo);
			}
			else
			{
				callback.Invoke(null, new List<CommentItemData>());
			}
		});
	}
	public void AddComment(long chapterId, string comment, Action<string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostComment() { chapterId = chapterId, comment = comment });
		DownloadData<string>(address + "chapter/comment/add", MonoEx.GetBytes(postJson), null, (res) => callback.Invoke(res.msg));
	}
	public void UpdateComment(long chapterId, string comment, Action<string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostComment() { chapterId = chapterId, comment = comment });
		DownloadData<string>(address + "chapter/comment/update", MonoEx.GetBytes(postJson), null, (res) => callback.Invoke(res.msg));
	}
	public void ClaimDailyReward(int day, Action<string, WalletTransaction> callback)
	{
		// The day number is sent under the field name id.
		string postJson = JsonUtility.ToJson(new PostClaimDailyReward() { id = day });
		DownloadData<ResponseDailyRewardClaim>(address + "daily-login/claim", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res.msg == Message.ok && res.data != null)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.msg, res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(res.msg, null);
			}
		});
	}
	public void SendInvitaionCode(string code, Action<string, WalletTransaction> callback)
	{
		string postJson = JsonUtility.ToJson(new PostInvitationCode() { code = code });
		DownloadData<ResponseInvitaionReward>(address + "account/invitation-code", MonoEx.GetBytes(postJson), null, (res) =>
		{
			if (res.msg == Message.ok && res.data != null)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.msg, res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(res.msg, null);
			}
		});
	}
	public void GetNews(Action<List<NewsData>> callback)
	{
		// data is passed on unchecked, so on failure it may be null or default.
		DownloadData<List<NewsData>>(address + "news/get-all", null, null, (res) => callback.Invoke(res.data));
	}
	public void ReportAbuse(long chapterId, string body, Action<string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostReportAbuse() { chapterId = chapterId, body = body });
		DownloadData<string>(address + "report/add", MonoEx.GetBytes(postJson), null, (res) => callback.Invoke(res.msg));
	}

	public void Subscribe(int marketId, long id, int amount, string currency, string token, Action<bool> callback)
	{
		string postJson = JsonUtility.ToJson(new PostSubscribe() { shopItemId = id, marketId = marketId, amount = amount, currency = currency, token = token });

		header["market"] = marketId.ToString();
		DownloadData<bool>(address + "shop/subscribe", MonoEx.GetBytes(postJson), null, (res) =>
		{
			callback.Invoke(res.data);
		});

		// The market header is restored as soon as DownloadData returns, not in the callback as
		// the shop methods do.
		header["market"] = ((int)market).ToString();
		// Analytics are sent when the request goes out, before the outcome is known, and amount is
		// reported as amount, price and revenue alike.
		AnalyticsManager.SetPrice(AParam.amount, amount);
		AnalyticsManager.SetPrice(AParam.price, amount);
		AnalyticsManager.SetPrice(AParam.revenue, amount);
		AnalyticsManager.Set(AParam.sku_name, "monthly");
		// detail uses the market field, while the event below is chosen by the marketId argument.
		AnalyticsManager.Set(AParam.detail, market.ToString());

		if (marketId == (int)Market.HamrahVas)
		{
			AnalyticsManager.Send(AEvent.subscription_gp_ha);
		}
		else if (marketId == (int)Market.Googleplay)
		{
			AnalyticsManager.Send(AEvent.subscription_gp_4kh);
		}
		else
		{
			AnalyticsManager.Send(AEvent.subscription);
		}
	}
	public void Unsubscribe(long id, Action<bool> callback)
	{
		string postJson = JsonUtility.ToJson(new PostSubscribe() { shopItemId = id });
		DownloadData<bool>(address + "shop/unsubscribe", MonoEx.GetBytes(postJson), null, (res) =>
		{
			callback.Invoke(res.data);
		});

		// The event is chosen by the market field and sent without waiting for the server's
		// answer.
		if (market == Market.HamrahVas)
		{
			AnalyticsManager.Send(AEvent.unsubscription_failed_gp_ha);
		}
		else if (market == Market.Bazaar)
		{
			AnalyticsManager.Send(AEvent.unsubscription);
		}
		else
		{
			AnalyticsManager.Send(AEvent.unsubscription_gp_4kh);
		}
	}

	public void GetInstagramReward(Action<string, WalletTransaction> callback)
	{
		// Sends an empty JSON object as the body.
		DownloadData<ResponseInvitaionReward>(address + "account/connect-instagram", MonoEx.GetBytes("{}"), null, (res) =>
		{
			if (res.msg == Message.ok && res.data != null)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.msg, res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(res.msg, null);
			}
		});
	}
	public void GetTelegramReward(Action<string, WalletTransaction> callback)
	{
		DownloadData<ResponseInvitaionReward>(address + "account/connect-telegram", MonoEx.GetBytes("{}"), null, (res) =>
		{
			if (res.msg == Message.ok && res.data != null)
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
				callback.Invoke(res.msg, res.data.walletTransaction);
			}
			else
			{
				callback.Invoke(res.msg, null);
			}
		});
	}

	public void RegisterHA(long shopItemId, long phoneNumber, Action<string> callback)
	{
		// A new random uuid is generated on every call. Only the message is passed back.
		string postJson = JsonUtility.ToJson(new PostRegisterHA() { deviceModel = TelreTro.Core.DeviceId, phoneNumber = phoneNumber, shopItemId = shopItemId, uuid = System.Guid.NewGuid().ToString() });
		DownloadData<ResponseShopPurchased>(address + "shop/hv-register", MonoEx.GetBytes(postJson), null, (res) => callback.Invoke(res.msg));
	}
	public void VerifyHA(string code, Action<string> callback)
	{
		string postJson = JsonUtility.ToJson(new PostVerificationHA() { verificationCode = code });
		DownloadData<ResponseShopPurchased>(address + "shop/hv-payment", MonoEx.GetBytes(postJson), null, (res) =>
		{
			// The wallet is replaced only when the reply carries one that HasItem accepts; the
			// message is always passed on.
			if (res.msg == Message.ok && res.data != null && res.data.walletTransaction != null && res.data.walletTransaction.wallet.HasItem())
			{
				BookManager.profile.wallet = res.data.walletTransaction.wallet;
			}
			callback.Invoke(res.msg);
		});
	}
	#endregion

	#region Debug zone
	/// <summary>
	/// Console command. It saves the address and quits, so Awake applies it on the next launch.
	/// </summary>
	[Console("network", "address", "\n\tChange network address.\n\tParam 1 : New address or 'none' for default address.\n\tParam 2 : True for rest cache and set new address.")]
	public static void SetAddress(string address, bool restcache)
	{
		if (address.Length > 5)
		{
			if (!address.Contains("://")) address = "http://" + address;
			if (address[address.Length - 1] != '/') address += '/';
		}
		else
		{
			address = "none";
		}

		// With restcache true every PlayerPrefs entry is deleted first, so only the new address
		// remains.
		if (restcache) UnityEngine.PlayerPrefs.DeleteAll();
		PlayerPrefsEx.SetString("Network.address", address);
		LocalSettings.DisplayConsole = true;

		Application.Quit();
	}
	#endregion

	#region Data structures
	/// <summary>
	/// The integers are what reach the server in headers and bodies, so the numbers, not the names,
	/// must match it.
	/// </summary>
	public enum Market
	{
		Null = 0, Bazaar = 1, Charkhooneh = 6, Googleplay = 7, HamrahVas = 8
	}

	/// <summary>
	/// Compared with == against ResponseBase.msg. Of these, only ok, access_denied,
	/// item_already_exist_exception and item_exist are checked in this class.
	/// </summary>
	public static class Message
	{
		public const string ok = "ok";
		public const string access_denied = "access_denied";
		public const string item_already_exist_exception = "item_already_exist_exception";
		public const string item_exist = "item_exist";
		public const string insufficient_resources_exception = "insufficient_resources_exception";
		public const string ads_quota = "ads_quota";
		public const string already_connected = "already_connected";
		public const string chapter_completed = "chapter_completed";
		public const string expired_shop_item = "expired_shop_item";
		public const string incompatible_item = "incompatible_item";
		public const string insufficient_resources = "insufficient_resources";
		public const string invalid_code = "invalid_code";
		public const string invalid_purchase = "invalid_purchase";
		public const string invalid_user = "invalid_user";
		public const string item_already_purchased = "item_already_purchased";
		public const string non_purchasable = "non_purchasable";
		public const string not_purchased = "not_purchased";
		public const string phone_number_already_registered = "phone_number_already_registered";
		public const string rate_not_in_range = "rate_not_in_range";
		public const string subscription_not_supported = "subscription_not_supported";
		public const string service_is_temporary_unavailable = "service_is_temporary_unavailable";
		public const string user_exist = "user_exist";
		public const string wrong_invitation_code = "wrong_invitation_code";
	}

	/// <summary>
	/// JsonUtility maps fields by name, so every field name in these nested classes must match the
	/// server's JSON keys. Login fills only marketId and identity here; androidId and googleAdid go
	/// out as empty strings.
	/// </summary>
	[Serializable]
	private class PostLoginWithDeviceData
	{
		public int marketId;
		public string androidId = string.Empty;
		public string googleAdid = string.Empty;
		public string identity = string.Empty;
	}

	[Serializable]
	private class PostLoginUserPass
	{
		public int marketId;
		public string userName = string.Empty;
		public string password = string.Empty;
	}

	[Serializable]
	private class PostChapterId
	{
		public long chapterId;
	}

	[Serializable]
	private class PostBuyChapterItem
	{
		public int chapterItemId;
	}

	[Serializable]
	private class PostPurchaseCheck
	{
		public int marketId;
		public long shopItemId;
	}

	[Serializable]
	private class PostPurchaseItem
	{
		public int amount;
		public string currency = string.Empty;
		public int marketId;
		public string orderId = string.Empty;
		public long shopItemId;
		public string token = string.Empty;
	}

	[Serializable]
	private class PostVideoAdVisited
	{
		public int adProviderId;
	}

	[Serializable]
	private class PostRateChapter
	{
		public long chapterId;
		public int rate;
	}

	[Serializable]
	private class PostNickname
	{
		public string nickName = string.Empty;
	}

	[Serializable]
	private class PostComment
	{
		public long chapterId;
		public string comment = string.Empty;
	}

	[Serializable]
	private class PostInvitationCode
	{
		public string code = string.Empty;
	}

	[Serializable]
	private class PostClaimDailyReward
	{
		public int id;
	}

	[Serializable]
	private class PostReportAbuse
	{
		public long chapterId;
		public string body = string.Empty;
	}

	[Serializable]
	private class PostSubscribe
	{
		public long shopItemId;
		public int marketId;
		public int amount;
		public string token = string.Empty;
		public string currency = string.Empty;
	}

	[Serializable]
	private class PostRegisterHA
	{
		public long phoneNumber;
		public long shopItemId;
		public string deviceModel = string.Empty;
		public string uuid = string.Empty;
	}

	[Serializable]
	private class PostVerificationHA
	{
		public string verificationCode = string.Empty;
	}

	/// <summary>
	/// Envelope of every reply. msg is matched against Message, and data stays default(T) when the
	/// server sends none.
	/// </summary>
	[Serializable]
	public class ResponseBase<T>
	{
		public string msg = string.Empty;
		public T data = default(T);
	}

	[Serializable]
	public class ResponseBaseItem
	{
		/// <summary>
		/// GetBaseItem reads config.cdnAddress to build the full bundle URIs from assets.
		/// </summary>
		public Config config = new Config();
		public List<BundleAddress> assets = new List<BundleAddress>();
		public List<Genre> genres = new List<Genre>();
		public List<Audience> audience = new List<Audience>();
		public List<ResponseShelfInfo> shelves = new List<ResponseShelfInfo>();
		public List<BookData> books = new List<BookData>();
		public List<VideoAdConfig> adProviders = new List<VideoAdConfig>();
		public List<DailyRewardData> dailyLoginRewardInfos = new List<DailyRewardData>();
		public List<PurchaseProviderData> purchaseProviders = new List<PurchaseProviderData>();
	}

	[Serializable]
	public class ResponseBookList
	{
		public List<BookData> books = new List<BookData>();
	}

	[Serializable]
	public class ResponseShelfInfo
	{
		public long id;
		public string title = string.Empty;
		public string data = string.Empty;
		public long recommendedBookId;
		public int priority;
		public List<int> genre = new List<int>();
	}

	[Serializable]
	private class ResponseChapterData
	{
		public long id;
		public string data = string.Empty;
	}

	[Serializable]
	private class PlayerChapterReward
	{
		/// <summary>
		/// chapterInfo is parsed but not read in this class; only walletTransaction is used.
		/// </summary>
		public ChapterProgress chapterInfo = new ChapterProgress(0);
		public WalletTransaction walletTransaction = new WalletTransaction();
	}

	[Serializable]
	private class ResponseShopPurchased
	{
		public bool duplicated;
		public WalletTransaction walletTransaction = new WalletTransaction();
	}

	[Serializable]
	private class ResponseChapterItemPurchased
	{
		public int playerChapterItemId;
		public WalletTransaction walletTransaction = new WalletTransaction();
	}

	[Serializable]
	private class ResponseDailyRewardClaim
	{
		public int sequenceId;
		public WalletTransaction walletTransaction = new WalletTransaction();
	}

	[Serializable]
	private class ResponseInvitaionReward
	{
		public WalletTransaction walletTransaction = new WalletTransaction();
	}

	[Serializable]
	private class ResponseGetComments
	{
		public CommentItemData ownCommentInfo = new CommentItemData();
		public List<CommentItemData> commentsInfo = new List<CommentItemData>();
	}
	#endregion
}
