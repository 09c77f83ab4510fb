// The garage's endpoints: the order of ad networks, store receipts checked and kept per player (products, consumables,
// subscription, session tokens), daily, weekly and monthly login rewards, and avatar upload and download.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
	public class GarageProduct
	{
		public string ProductID, Reciept, Message = "", OrderId;
		public int Status;
		public DateTime At;
	}

	public class GarageReward
	{
		public int ID;
		public string Type;
		public List<string> Rewards = new List<string>();
		public bool Reported;
	}

	public class GarageAccount
	{
		public string Id;
		public readonly List<GarageProduct> Products = new List<GarageProduct>();
		public readonly SortedSet<DateTime> Visits = new SortedSet<DateTime>();
		public readonly HashSet<DateTime> RewardedDays = new HashSet<DateTime>();
		public readonly List<GarageReward> Rewards = new List<GarageReward>();
		public readonly Dictionary<string, int> Won = new Dictionary<string, int>();
		public DateTime SubscribedUntil;
		public string Token;
		public byte[] Avatar;
	}

	public partial class Server
	{
		public Func<DateTime> Clock = () => DateTime.UtcNow;
		public readonly Dictionary<string, GarageAccount> Accounts = new Dictionary<string, GarageAccount>();
		public readonly Dictionary<string, List<string>> AdPriority = new Dictionary<string, List<string>>();
		public List<string> DefaultAdPriority = new List<string> { "UnityAds", "AdColony", "AdMob", "Chartboost" };
		// The cars a 28-day login streak can win this month, in order.
		public readonly List<string> DailyRewardCars = new List<string>();
		public int WeeklySmoke = 10, SubscriptionDays = 90;
		readonly Dictionary<string, string> orders = new Dictionary<string, string>();
		int rewardIds;

		static readonly Dictionary<string, int> nosAmounts = new Dictionary<string, int>
		{
			["tls_nos_25"] = 25, ["tls_nos_75"] = 75, ["tls_nos_150"] = 150, ["tls_nos_500"] = 500,
		};

		public GarageAccount AccountOf(string userId)
		{
			string id = (userId ?? "").Split("_#$_")[0];
			if (id.Length == 0) throw new ArgumentException("userID missing");
			if (!Accounts.TryGetValue(id, out GarageAccount a)) Accounts[id] = a = new GarageAccount { Id = id };
			return a;
		}

		static string Bare(string productId) { return (productId ?? "").ToLowerInvariant().Replace("dws_", ""); }

		static object Product(GarageProduct p) { return new { p.ProductID, p.Message, p.Reciept, p.Status }; }

		// A receipt is good when it is a purchased receipt of that product whose order no other player has used.
		GarageProduct Verify(GarageAccount a, string productId, string reciept)
		{
			var p = new GarageProduct { ProductID = productId, Reciept = reciept, At = Clock() };
			JsonData r = null;
			try { r = JsonMapper.ToObject(reciept ?? ""); } catch (Exception) { }
			string order = r != null && r.IsObject && r.ContainsKey("orderId") ? r["orderId"].ToString() : "";
			bool bought = r != null && r.IsObject && r.ContainsKey("productId") && Bare(r["productId"].ToString()) == Bare(productId)
				&& r.ContainsKey("purchaseState") && r["purchaseState"].ToString() == "0";
			if (!bought || order.Length == 0) { p.Status = 2; p.Message = "Invalid receipt"; }
			else if (orders.TryGetValue(order, out string owner) && owner != a.Id) { p.Status = 2; p.Message = "Receipt belongs to another player"; }
			else
			{
				p.Status = 1;
				p.OrderId = order;
				orders[order] = a.Id;
				if (Bare(productId) == "tls_sub_3m")
					a.SubscribedUntil = (a.SubscribedUntil > p.At ? a.SubscribedUntil : p.At).AddDays(SubscriptionDays);
			}
			return p;
		}

		int Count(GarageAccount a, string product)
		{
			return a.Products.Count(p => p.Status == 1 && Bare(p.ProductID) == product);
		}

		int Won(GarageAccount a, string kind) { return a.Won.TryGetValue(kind, out int n) ? n : 0; }

		int Streak(GarageAccount a, DateTime today)
		{
			int n = 0;
			while (a.Visits.Contains(today.AddDays(-n))) n++;
			return n;
		}

		// Every 7th day of an unbroken login streak wins smoke (Weekly), every 28th the next monthly car (Daily); what is won
		// is the player's at once (a car as a gift receipt, status 3, for the game to claim).
		void RewardStreak(GarageAccount a, DateTime today, int streak)
		{
			if (streak == 0 || streak % 7 != 0 || !a.RewardedDays.Add(today)) return;
			Win(a, "Weekly", "smoke_" + WeeklySmoke);
			if (streak % 28 != 0) return;
			string car = DailyRewardCars.FirstOrDefault(c => !a.Products.Any(p => p.Status != 2 && Bare(p.ProductID) == Bare(c)));
			if (car != null) Win(a, "Daily", car);
		}

		void Win(GarageAccount a, string type, string product)
		{
			a.Rewards.Add(new GarageReward { ID = ++rewardIds, Type = type, Rewards = { product } });
			Give(a, product);
		}

		// The wins not yet reported to the game, each reported once.
		object Unreported(GarageAccount a)
		{
			var wins = a.Rewards.Where(w => !w.Reported).ToList();
			wins.ForEach(w => w.Reported = true);
			return wins.Select(w => new { w.Type, w.Rewards, w.ID, Name = w.Type + " reward", Message = "" }).ToList();
		}

		// A won product: NOS, smoke or effect amounts ("smoke_10") add up; anything else is a car given to claim.
		void Give(GarageAccount a, string product)
		{
			string[] parts = Bare(product).Split('_');
			if (parts.Length == 2 && (parts[0] == "nos" || parts[0] == "smoke" || parts[0] == "effect") && int.TryParse(parts[1], out int n))
				a.Won[parts[0]] = Won(a, parts[0]) + n;
			else
				a.Products.Add(new GarageProduct { ProductID = product, Reciept = "reward", Status = 3, At = Clock() });
		}

		partial void RegisterGarage()
		{
			Route("ad_priority.jsp", q =>
				JsonMapper.ToJson(AdPriority.TryGetValue(q.Field("bundle"), out List<string> order) ? order : DefaultAdPriority));

			Route("get_products.jsp", q =>
				JsonMapper.ToJson(new { Products = AccountOf(q.Field("userID")).Products.Select(Product).ToList(), Error = (string)null }));

			Route("verify_reciepts.jsp", q =>
			{
				GarageAccount a = AccountOf(q.Field("userID"));
				JsonData posted = JsonMapper.ToObject(q.Field("reciepts", "[]"));
				for (int i = 0; i < posted.Count; i++)
				{
					string id = posted[i]["ProductID"].ToString(), reciept = posted[i]["Reciept"]?.ToString() ?? "";
					if (a.Products.Any(p => p.Reciept == reciept && Bare(p.ProductID) == Bare(id))) continue;
					a.Products.Add(Verify(a, id, reciept));
				}
				return JsonMapper.ToJson(new { Products = a.Products.Select(Product).ToList(), Error = (string)null });
			});

			Route("get_consumable.jsp", q =>
			{
				GarageAccount a = AccountOf(q.Field("userID"));
				bool subscribed = a.SubscribedUntil > Clock();
				return JsonMapper.ToJson(new
				{
					Nos = a.Products.Where(p => p.Status == 1 && nosAmounts.ContainsKey(Bare(p.ProductID))).Sum(p => nosAmounts[Bare(p.ProductID)]) + Won(a, "nos"),
					Smoke = 10 * Count(a, "smoke_99") + Won(a, "smoke"),
					Effect = 10 * Count(a, "effect_99") + Won(a, "effect"),
					DriftClub = Count(a, "drift_club_nc"),
					EventPremium = Count(a, "event_premium"),
					EventGold = Count(a, "event_gold"),
					EventPlatium = Count(a, "event_platinum"),
					SoccerArena = Count(a, "soccer_arena"),
					subcription = subscribed,
					EnableAds = !subscribed,
					Error = (string)null,
				});
			});

			Route("get_token.jsp", q =>
			{
				GarageAccount a = AccountOf(q.Field("userID"));
				if (q.Field("car") == "SoccerDrift" && Count(a, "soccer_arena") == 0)
					return JsonMapper.ToJson(new { Error = "Soccer arena is not bought" });
				bool subscribed = a.SubscribedUntil > Clock();
				a.Token = Guid.NewGuid().ToString("N");
				return JsonMapper.ToJson(new
				{
					Tokens = a.Token,
					Vip = subscribed,
					SandKing = a.Products.Any(p => p.Status != 2 && Bare(p.ProductID).Contains("sandking")),
					Beast = a.Products.Any(p => p.Status != 2 && Bare(p.ProductID).Contains("beast")),
					ClubCar = Count(a, "drift_club_nc") > 0,
					Duration = subscribed ? ((int)Math.Ceiling((a.SubscribedUntil - Clock()).TotalDays)).ToString() : "0",
					Error = (string)null,
				});
			});

			Route("get_daily_xp.jsp", q =>
			{
				GarageAccount a = AccountOf(q.Field("userID"));
				DateTime today = Clock().Date;
				a.Visits.Add(today);
				int streak = Streak(a, today);
				RewardStreak(a, today, streak);
				return JsonMapper.ToJson(new { RewardDays = streak == 0 ? 0 : (streak - 1) % 7 + 1, ConsecutiveDays = streak, Error = (string)null });
			});

			Route("get_rewards.jsp", q => JsonMapper.ToJson(new { WinRewards = Unreported(AccountOf(q.Field("userID"))), Error = (string)null }));

			Route("get_daily_rewards.jsp", q => JsonMapper.ToJson(new { Rewards = DailyRewardCars.ToList(), Error = (string)null }));

			Route("post_avatar.jsp", q =>
			{
				GarageAccount a = AccountOf(q.Field("userID"));
				if (!q.Files.TryGetValue("image", out byte[] image) || image.Length == 0) throw new ArgumentException("image missing");
				a.Avatar = image;
				PlayerOf(a.Id).Avatar = Url + "avatar?id=" + Uri.EscapeDataString(a.Id);
				return JsonMapper.ToJson(new { error = (string)null });
			});

			RouteData("avatar", q => Accounts.TryGetValue(q.Field("id"), out GarageAccount a) ? a.Avatar : null);
		}
	}
}
