// Stand-in for the game's server: the rule of each call, over the sample data and the players kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
	public class Reply
	{
		public string msg;
		public JsonNode data;

		public Reply(string msg, JsonNode data = null)
		{
			this.msg = msg;
			this.data = data;
		}
	}

	// Field names as src/ChapterProgress.cs (status 0: reading, 1: completed, 2: reopened).
	internal class Progress
	{
		public int chapterId, status, dialogId, playTime, characterId, characterBody, characterHair;
		public string characterName = string.Empty;
		public int param1, param2, param3, rate;
	}

	// Field names as CommentItemData.
	internal class Comment
	{
		public long id, playerId;
		public string nickName = string.Empty, comment = string.Empty;
		public long createDate;
		[JsonIgnore] public int chapterId;
	}

	internal class Player
	{
		public long id;
		public string identity, token, nickName = string.Empty, invitationCode;
		public int roles = 1;
		public List<int> books = new List<int>();
		public bool invitationCodeUsed, instagram, telegram, subscription;
		public string subscriptionSku = string.Empty, subscriptionToken = string.Empty;
		public int subscriptionProvider;
		public int[] wallet;
		public int xp, daysClaimed, adCount;
		public DateTime lastClaim, adDay;
		public List<Progress> progress = new List<Progress>();
		public List<int> items = new List<int>();
		public HashSet<int> rewarded = new HashSet<int>(), reported = new HashSet<int>();
		public long phone, vasItem;
		public string vasCode;

		public Progress Find(int chapterId)
		{
			return progress.Find(x => x.chapterId == chapterId);
		}
	}

	internal class Rules
	{
		private const int Published = 7, Completed = 1, ReOpen = 2, Purchase = 1, Subscription = 2, Vas = 3, HamrahVasProvider = 3;
		private static readonly JsonSerializerOptions fields = new JsonSerializerOptions { IncludeFields = true };

		private readonly string url;
		private readonly JsonObject game;
		private readonly JsonArray books, shop, news;
		private readonly Dictionary<int, int> itemPrices = new Dictionary<int, int>();
		private readonly Dictionary<int, string> scripts = new Dictionary<int, string>();
		private readonly List<Player> players = new List<Player>();
		private readonly List<Comment> comments = new List<Comment>();
		private Player lastPlayer;

		private static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
		private static DateTime Today { get { return DateTime.UtcNow.Date; } }

		public Rules(string dataFolder, string url)
		{
			this.url = url;
			game = Load(dataFolder, "game.json").AsObject();
			books = Load(dataFolder, "books.json").AsArray();
			shop = Load(dataFolder, "shop.json").AsArray();
			news = Load(dataFolder, "news.json").AsArray();
			// Offers last discountHours from the start of the server.
			foreach (var item in shop)
			{
				if (item["discountHours"] == null) continue;
				item["discountStartTime"] = Now;
				item["discountEndTime"] = Now + Int(item, "discountHours") * 3600L;
				item.AsObject().Remove("discountHours");
			}
			foreach (var file in Directory.GetFiles(Path.Combine(dataFolder, "chapters"), "*.json").OrderBy(x => x))
			{
				var text = File.ReadAllText(file);
				scripts[int.Parse(Path.GetFileNameWithoutExtension(file))] = text;
				foreach (var item in JsonNode.Parse(text)["items"].AsArray()) itemPrices[Int(item, "id")] = Int(item, "price");
			}
			foreach (var seed in game["players"].AsArray())
			{
				var p = NewPlayer(Str(seed, "identity"));
				p.nickName = Str(seed, "nickName");
				p.invitationCode = Str(seed, "invitationCode");
			}
			foreach (var seed in game["comments"].AsArray())
			{
				var by = players.Find(x => x.id == Long(seed, "playerId"));
				comments.Add(new Comment { id = comments.Count + 1, chapterId = Int(seed, "chapterId"), playerId = by.id, nickName = by.nickName, comment = Str(seed, "comment"), createDate = Long(seed, "createDate") });
			}
		}

		// null: no such endpoint.
		public Reply Handle(string path, NameValueCollection query, string token, string body)
		{
			var post = (string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body)) as JsonObject ?? new JsonObject();
			switch (path)
			{
				case "game/base": return Base((int)Num(query["marketId"]));
				case "account/login": return Login(Str(post, "identity"), null);
				case "account/login-username": return LoginUser(post);
			}
			int chapterId = Int(post, "chapterId");
			Func<Player, Reply> call = path switch
			{
				"book/editor/get" => p => Ok(BookList(p.roles > 1 ? p.books : new List<int>())),
				"player-chapter/purchase" => p => BuyChapter(p, chapterId),
				"player-chapter/set-progress" => p => SetProgress(p, post),
				"player-chapter/reset" => p => ResetProgress(p, chapterId),
				"player-chapter/rate" => p => Rate(p, chapterId, Int(post, "rate")),
				"player-chapter/purchase-item" => p => BuyItem(p, Int(post, "chapterItemId")),
				"shop/check" => p => CheckItem(p, ShopItem(post)),
				"shop/purchase" => p => BuyShopItem(p, ShopItem(post), Str(post, "token")),
				"shop/subscribe" => p => Subscribe(p, ShopItem(post), post),
				"shop/unsubscribe" => p => Unsubscribe(p),
				"shop/hv-register" => p => RegisterVas(p, ShopItem(post), Long(post, "phoneNumber")),
				"shop/hv-payment" => p => VerifyVas(p, Str(post, "verificationCode").Trim()),
				"ad/check" => p => Ad(p, Int(post, "adProviderId"), false),
				"ad/visit" => p => Ad(p, Int(post, "adProviderId"), true),
				"account/update-nickname" => p => SetNickname(p, Str(post, "nickName").Trim()),
				"account/invitation-code" => p => UseInvitation(p, Str(post, "code").Trim()),
				"account/connect-instagram" => p => Connect(p, ref p.instagram, "instagramReward"),
				"account/connect-telegram" => p => Connect(p, ref p.telegram, "telegramReward"),
				"daily-login/claim" => p => ClaimDaily(p, Int(post, "id")),
				"chapter/comment/get-all" => p => GetComments(p, (int)Num(query["chapterId"]), (long)Num(query["start"]), (int)Num(query["count"])),
				"chapter/comment/add" => p => SetComment(p, chapterId, Str(post, "comment").Trim(), false),
				"chapter/comment/update" => p => SetComment(p, chapterId, Str(post, "comment").Trim(), true),
				"report/add" => p => Report(p, chapterId),
				"news/get-all" => p => Ok(new JsonArray(news.Where(x => Long(x, "expiryDate") == 0 || Long(x, "expiryDate") > Now).Select(x => x.DeepClone()).ToArray())),
				_ when path.StartsWith("chapter/data/") => p => ChapterScript(p, (int)Num(path.Substring(13))),
				_ => null
			};
			if (call == null) return null;
			var player = string.IsNullOrEmpty(token) ? null : players.Find(x => x.token == token);
			return player == null ? new Reply("access_denied") : call(player);
		}

		// The daily states are those of the player who logged in last (a new player's before anyone did); the purchase
		// providers are those that the market offers.
		private Reply Base(int market)
		{
			var config = game["config"].DeepClone();
			config["cdnAddress"] = url;
			var days = game["dailyRewards"].AsArray().Count;
			var p = lastPlayer ?? new Player();
			bool ready = DailyReady(p);
			int claimed = ready || p.daysClaimed == 0 ? p.daysClaimed % days : (p.daysClaimed - 1) % days + 1;
			var daily = new JsonArray();
			foreach (var day in game["dailyRewards"].AsArray())
			{
				int id = Int(day, "id");
				daily.Add(new JsonObject { ["id"] = id, ["status"] = id <= claimed ? 2 : id == claimed + 1 && ready ? 1 : 3 });
			}
			return Ok(new JsonObject
			{
				["config"] = config,
				["assets"] = game["assets"].DeepClone(),
				["genres"] = game["genres"].DeepClone(),
				["audience"] = game["audience"].DeepClone(),
				["shelves"] = game["shelves"].DeepClone(),
				["books"] = BookList(null),
				["adProviders"] = game["adProviders"].DeepClone(),
				["dailyLoginRewardInfos"] = daily,
				["purchaseProviders"] = new JsonArray(game["purchaseProviders"].AsArray().Where(x => x["markets"].AsArray().Any(m => (int)m == market)).Select(x => x.DeepClone()).ToArray())
			});
		}

		// Each login gives the player a new token; the old one is denied from then on.
		private Reply Login(string identity, JsonNode user)
		{
			if (identity.Length == 0) return new Reply("invalid_user");
			var p = players.Find(x => x.identity == identity);
			if (p == null)
			{
				p = NewPlayer(identity);
				if (user != null)
				{
					p.nickName = Str(user, "nickName");
					p.roles = Int(user, "roles");
					p.books = Ints(user, "books").ToList();
				}
			}
			p.token = Guid.NewGuid().ToString("N");
			lastPlayer = p;
			return Ok(Profile(p));
		}

		private Reply LoginUser(JsonObject post)
		{
			var user = game["users"].AsArray().FirstOrDefault(x => Str(x, "userName") == Str(post, "userName"));
			if (user == null || Str(user, "password") != Str(post, "password")) return new Reply("invalid_user");
			return Login("user:" + Str(user, "userName"), user);
		}

		private Player NewPlayer(string identity)
		{
			var p = new Player { id = players.Count + 1, identity = identity, wallet = Ints(game["settings"], "wallet") };
			p.invitationCode = "INV" + (1000 + p.id);
			players.Add(p);
			return p;
		}

		private JsonObject Profile(Player p)
		{
			return new JsonObject
			{
				["id"] = p.id,
				["nickName"] = p.nickName,
				["token"] = p.token,
				["roles"] = p.roles,
				["invitationCode"] = p.invitationCode,
				["invitationCodeUsed"] = p.invitationCodeUsed,
				["connectToInstagram"] = p.instagram,
				["connectToTelegram"] = p.telegram,
				["wallet"] = Node(p.wallet),
				["levelInfo"] = Node(new[] { p.xp, 1 + p.xp / Int(game["settings"], "xpPerLevel") }),
				["dailyLoginRewardReady"] = DailyReady(p),
				["chapterProgress"] = Node(p.progress),
				["shopItems"] = shop.DeepClone(),
				["chapterItems"] = Node(p.items),
				["subscription"] = p.subscription,
				["subscriptionSku"] = p.subscriptionSku,
				["subscriptionProvider"] = p.subscriptionProvider,
				["subscriptionToken"] = p.subscriptionToken
			};
		}

		private Reply SetNickname(Player p, string nickName)
		{
			p.nickName = nickName;
			return Ok(true);
		}

		// Another player's code rewards both of them, once.
		private Reply UseInvitation(Player p, string code)
		{
			var inviter = players.Find(x => x != p && string.Equals(x.invitationCode, code, StringComparison.OrdinalIgnoreCase));
			if (inviter == null) return new Reply("wrong_invitation_code");
			if (p.invitationCodeUsed) return new Reply("already_connected");
			p.invitationCodeUsed = true;
			Pay(inviter, Ints(game["settings"], "inviterReward"));
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, Ints(game["settings"], "invitationReward")) });
		}

		private Reply Connect(Player p, ref bool connected, string reward)
		{
			if (connected) return new Reply("already_connected");
			connected = true;
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, Ints(game["settings"], reward)) });
		}

		// Day n+1 of the seven is ready once a day after n were claimed; after the seventh it starts again.
		private Reply ClaimDaily(Player p, int id)
		{
			var days = game["dailyRewards"].AsArray();
			if (!DailyReady(p)) return new Reply("item_already_purchased");
			if (id != p.daysClaimed % days.Count + 1) return new Reply("non_purchasable");
			p.daysClaimed++;
			p.lastClaim = Today;
			var reward = Ints(days.First(x => Int(x, "id") == id), "reward");
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, reward) });
		}

		private static bool DailyReady(Player p)
		{
			return p.lastClaim != Today;
		}

		// A video ad counts toward the player's daily quota; a watched one pays adReward.
		private Reply Ad(Player p, int provider, bool visit)
		{
			if (!game["adProviders"].AsArray().Any(x => Int(x, "id") == provider && x["activate"].GetValue<bool>())) return new Reply("service_is_temporary_unavailable");
			if (p.adDay != Today)
			{
				p.adDay = Today;
				p.adCount = 0;
			}
			if (p.adCount >= Int(game["settings"], "adQuota")) return new Reply("ads_quota");
			if (!visit) return Ok(true);
			p.adCount++;
			return Ok(Pay(p, Ints(game["settings"], "adReward")));
		}

		// The books (all, or those ids) with each chapter's rate counting the players' rates.
		private JsonArray BookList(List<int> ids)
		{
			var list = new JsonArray();
			foreach (var book in books.Where(x => ids == null || ids.Contains(Int(x, "id"))))
			{
				var copy = book.DeepClone();
				foreach (var chapter in copy["chapters"].AsArray())
				{
					var rates = players.Select(x => x.Find(Int(chapter, "id"))).Where(x => x != null && x.rate > 0).Select(x => x.rate).ToList();
					int count = Int(chapter, "rateCount") + rates.Count;
					double sum = Num(chapter, "rate") * Int(chapter, "rateCount") + rates.Sum();
					chapter["rate"] = count > 0 ? Math.Round(sum / count, 2) : 0;
					chapter["rateCount"] = count;
				}
				list.Add(copy);
			}
			return list;
		}

		private JsonNode Chapter(int id)
		{
			return books.SelectMany(x => x["chapters"].AsArray()).FirstOrDefault(x => Int(x, "id") == id);
		}

		// A subscriber pays nothing; a chapter not published (coming soon) is not sold.
		private Reply BuyChapter(Player p, int id)
		{
			var chapter = Chapter(id);
			if (chapter == null || Int(chapter, "status") != Published) return new Reply("non_purchasable");
			if (p.Find(id) != null) return new Reply("item_already_exist_exception");
			var price = p.subscription ? new int[2] : Ints(chapter, "price");
			if (p.wallet[0] < price[0] || p.wallet[1] < price[1]) return new Reply("insufficient_resources_exception");
			p.progress.Add(new Progress { chapterId = id });
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, new[] { -price[0], -price[1] }) });
		}

		// The script data/chapters/<id>.json, else the first script there; bought chapters only (authors and editors read any).
		private Reply ChapterScript(Player p, int id)
		{
			if (Chapter(id) == null) return new Reply("non_purchasable");
			if (p.Find(id) == null && p.roles == 1) return new Reply("not_purchased");
			return Ok(new JsonObject { ["data"] = scripts.TryGetValue(id, out var script) ? script : scripts.Values.First() });
		}

		// The first completion pays chapterReward and xpPerChapter; the rate stays the one player-chapter/rate stored.
		// Authors and editors read without buying, so their first save adds the chapter.
		private Reply SetProgress(Player p, JsonObject post)
		{
			var sent = post.Deserialize<Progress>(fields);
			var stored = p.Find(sent.chapterId);
			if (stored == null && (p.roles == 1 || Chapter(sent.chapterId) == null)) return new Reply("not_purchased");
			if (stored == null) p.progress.Add(stored = new Progress { chapterId = sent.chapterId });
			sent.rate = stored.rate;
			p.progress[p.progress.IndexOf(stored)] = sent;
			var reward = new int[2];
			if (sent.status == Completed && p.rewarded.Add(sent.chapterId))
			{
				reward = Ints(game["settings"], "chapterReward");
				p.xp += Int(game["settings"], "xpPerChapter");
			}
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, reward) });
		}

		private Reply ResetProgress(Player p, int id)
		{
			var stored = p.Find(id);
			if (stored == null) return new Reply("not_purchased");
			p.progress[p.progress.IndexOf(stored)] = new Progress { chapterId = id, status = ReOpen };
			return Ok(true);
		}

		private Reply Rate(Player p, int id, int rate)
		{
			if (rate < 1 || rate > 5) return new Reply("rate_not_in_range");
			var stored = p.Find(id);
			if (stored == null) return new Reply("not_purchased");
			stored.rate = rate;
			return Ok(string.Empty);
		}

		// A paid item of a chapter script (its items), bought once with gems.
		private Reply BuyItem(Player p, int id)
		{
			if (!itemPrices.TryGetValue(id, out var price)) return new Reply("invalid_purchase");
			if (p.items.Contains(id)) return new Reply("item_already_exist_exception");
			if (p.wallet[0] < price) return new Reply("insufficient_resources_exception");
			p.items.Add(id);
			return Ok(new JsonObject { ["playerChapterItemId"] = id, ["walletTransaction"] = Pay(p, new[] { -price, 0 }) });
		}

		// Newest first: start 0 gives the newest count, start N those older than N.
		private Reply GetComments(Player p, int chapterId, long start, int count)
		{
			var page = comments.Where(x => x.chapterId == chapterId && (start == 0 || x.id < start)).OrderByDescending(x => x.id).Take(count > 0 ? count : 10);
			var own = comments.FindLast(x => x.chapterId == chapterId && x.playerId == p.id) ?? new Comment();
			return Ok(new JsonObject { ["ownCommentInfo"] = Node(own), ["commentsInfo"] = Node(page.ToList()) });
		}

		// One comment per player and chapter, by readers of the chapter; update changes it (or adds it).
		private Reply SetComment(Player p, int chapterId, string text, bool update)
		{
			if (p.Find(chapterId) == null) return new Reply("not_purchased");
			var own = comments.FindLast(x => x.chapterId == chapterId && x.playerId == p.id);
			if (own != null && !update) return new Reply("item_already_exist_exception");
			if (own == null)
			{
				own = new Comment { id = comments.Count + 1, chapterId = chapterId, playerId = p.id };
				comments.Add(own);
			}
			own.nickName = p.nickName;
			own.comment = text;
			own.createDate = Now;
			return Ok(string.Empty);
		}

		// One report per player and chapter.
		private Reply Report(Player p, int chapterId)
		{
			if (Chapter(chapterId) == null) return new Reply("non_purchasable");
			if (!p.reported.Add(chapterId)) return new Reply("item_already_exist_exception");
			return Ok(string.Empty);
		}

		private JsonNode ShopItem(JsonObject post)
		{
			return shop.FirstOrDefault(x => Long(x, "id") == Long(post, "shopItemId"));
		}

		private static bool Expired(JsonNode item)
		{
			return Long(item, "discountEndTime") > 0 && Long(item, "discountEndTime") < Now;
		}

		private Reply CheckItem(Player p, JsonNode item)
		{
			if (item == null) return new Reply("invalid_purchase");
			if (Expired(item)) return new Reply("expired_shop_item");
			if (Int(item, "purchaseType") != Purchase && p.subscription) return new Reply("item_already_purchased");
			return Ok(true);
		}

		// The store's token is taken as given (the store is a stand-in); the pack's gems and keys go to the wallet.
		private Reply BuyShopItem(Player p, JsonNode item, string token)
		{
			if (item == null || token.Length == 0) return new Reply("invalid_purchase");
			if (Int(item, "purchaseType") != Purchase) return new Reply("non_purchasable");
			if (Expired(item)) return new Reply("expired_shop_item");
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, Pack(item)) });
		}

		private Reply Subscribe(Player p, JsonNode item, JsonObject post)
		{
			if (item == null || Int(item, "purchaseType") != Subscription || Str(post, "token").Length == 0) return new Reply("invalid_purchase");
			if (p.subscription) return new Reply("item_already_purchased");
			var provider = game["purchaseProviders"].AsArray().FirstOrDefault(x => Int(x, "marketId") == Int(post, "marketId"));
			SetSubscription(p, Str(item, "sku"), provider != null ? Int(provider, "provider") : 0, Str(post, "token"));
			return Ok(true);
		}

		private Reply Unsubscribe(Player p)
		{
			if (!p.subscription) return new Reply("not_purchased");
			SetSubscription(p, string.Empty, 0, string.Empty);
			return Ok(true);
		}

		private static void SetSubscription(Player p, string sku, int provider, string token)
		{
			p.subscription = sku.Length > 0;
			p.subscriptionSku = sku;
			p.subscriptionProvider = provider;
			p.subscriptionToken = token;
		}

		// HamrahVas sign-up: the server makes the code the SMS would bring, and prints it.
		private Reply RegisterVas(Player p, JsonNode item, long phone)
		{
			if (item == null || Int(item, "purchaseType") != Vas) return new Reply("invalid_purchase");
			var number = phone.ToString();
			if (number.Length != 12 || !number.StartsWith("98")) return new Reply("invalid_user");
			if (players.Exists(x => x != p && x.phone == phone && x.subscription)) return new Reply("phone_number_already_registered");
			if (p.subscription) return new Reply("item_already_purchased");
			p.phone = phone;
			p.vasItem = Long(item, "id");
			p.vasCode = Random.Shared.Next(10000, 100000).ToString();
			Console.WriteLine("[Server] HamrahVas SMS to " + number + ": code " + p.vasCode);
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, new int[2]) });
		}

		private Reply VerifyVas(Player p, string code)
		{
			if (p.vasCode == null || code != p.vasCode) return new Reply("invalid_code");
			var item = shop.First(x => Long(x, "id") == p.vasItem);
			p.vasCode = null;
			SetSubscription(p, Str(item, "sku"), HamrahVasProvider, "hv." + p.phone);
			return Ok(new JsonObject { ["walletTransaction"] = Pay(p, Pack(item)) });
		}

		private static int[] Pack(JsonNode item)
		{
			return new[] { Int(item, "gem") + Int(item, "bonusGem"), Int(item, "gold") + Int(item, "bonusGold") };
		}

		// Adds change [gems, keys] to the wallet and answers the WalletTransaction.
		private static JsonObject Pay(Player p, int[] change)
		{
			p.wallet[0] += change[0];
			p.wallet[1] += change[1];
			return new JsonObject { ["wallet"] = Node(p.wallet), ["walletChange"] = Node(change) };
		}

		private static Reply Ok(JsonNode data)
		{
			return new Reply("ok", data);
		}

		private static JsonNode Node(object value)
		{
			return JsonSerializer.SerializeToNode(value, fields);
		}

		private static JsonNode Load(string folder, string file)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, file)));
		}

		private static double Num(string text)
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
		}

		private static double Num(JsonNode node, string key)
		{
			return node?[key] is JsonValue value ? Num(value.ToJsonString()) : 0;
		}

		private static int Int(JsonNode node, string key)
		{
			return (int)Num(node, key);
		}

		private static long Long(JsonNode node, string key)
		{
			return (long)Num(node, key);
		}

		private static string Str(JsonNode node, string key)
		{
			return node?[key] is JsonValue value && value.TryGetValue<string>(out var text) ? text : string.Empty;
		}

		private static int[] Ints(JsonNode node, string key)
		{
			return node?[key] is JsonArray list ? list.Select(x => (int)Num(x.ToJsonString())).ToArray() : new int[2];
		}
	}
}
