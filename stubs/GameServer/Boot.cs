// The boot area's endpoints: the uploaded game-event log (scored here from its records), player info and name, ban and
// beta-tester checks, heartbeat, seasonal flag and events, device ratings, the game config and the prefs store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
	public class Player
	{
		public string Id, Name = "", Country = "", Avatar = "";
		public int XP, Beats, Uploads;
		public DateTime BannedUntil;
		public string BanMessage = "";
		// Totals by the reply's achievement field names.
		public Dictionary<string, int> Counts = new Dictionary<string, int>();
		public Dictionary<string, double> Times = new Dictionary<string, double>();
		public Dictionary<string, int> CarAds = new Dictionary<string, int>();
		public Dictionary<string, Dictionary<string, string>> Stores = new Dictionary<string, Dictionary<string, string>>();
		public int Count(string k) { return Counts.TryGetValue(k, out int v) ? v : 0; }
		public double Time(string k) { return Times.TryGetValue(k, out double v) ? v : 0; }
	}

	public class ScheduledEvent
	{
		public string Name;
		public bool Enable = true;
		public DateTime Start;
		public TimeSpan Duration;
		public int Repeat;
	}

	public partial class Server
	{
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
		readonly HashSet<string> testers = new HashSet<string>();
		public int HeartbeatInterval = 60, AdVideoWatchedMax = 50;
		public bool Ramadan;
		public readonly List<ScheduledEvent> Events = new List<ScheduledEvent>();
		public readonly Dictionary<string, int> DeviceQuality = new Dictionary<string, int>();
		public readonly HashSet<string> NoMultiplayerDevices = new HashSet<string>();
		public readonly Dictionary<string, int> ProductAdCounts = new Dictionary<string, int>();
		public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();

		public void AddTester(string id) { lock (Lock) testers.Add(id); }
		public void Ban(string id, TimeSpan time, string message)
		{
			lock (Lock) { Player p = PlayerOf(id); p.BannedUntil = DateTime.Now + time; p.BanMessage = message; }
		}

		// Ids may carry "_#$_" and the bundle after them.
		public Player PlayerOf(string id, bool create = true)
		{
			id = (id ?? "").Split("_#$_")[0];
			if (id.Length == 0) throw new ArgumentException("userID missing");
			if (!Players.TryGetValue(id, out Player p) && create) Players[id] = p = new Player { Id = id };
			return p;
		}

		// Body of each event id after its 8-byte time: f float, i int, u ushort, b byte, s string, v vector, r recorded path.
		static readonly string[] layouts =
		{
			"", "bb", "", "v", "v", "", "u", "f", "u", "u", "u", "", "", "", "", "", "", "", "", "", "", "r", "bbs", "", "", "", "",
			"", "", "", "", "r", "", "sb", "", "", "", "", "", "", "", "", "vi", "vi", "", "", "", "", "f", "", "", "ss", "", "r", "f",
			"v", "s", "s", "s", "", "", "", "vvi", "", "ff", "", "v", "f", "vsii", "f", null, null, null, "", "", "", "vvib", "vsiib",
			"v", "v", "bbss", "sbs",
		};
		static readonly Dictionary<int, string> counters = new Dictionary<int, string>
		{
			[5] = "fire_drift_solo", [10] = "snowman_hit", [18] = "snowman_hit", [40] = "snowman_hit", [11] = "video_recorded",
			[41] = "video_recorded", [12] = "credit_visit", [14] = "nos_used", [23] = "smoke_used", [24] = "ad_video_watched",
			[33] = "ad_video_watched_v1", [81] = "ad_video_watched_v1", [25] = "application_started", [26] = "profile_page_visited",
			[27] = "falcon_sits_on_car_hood", [38] = "falcon_sits_on_car_hood", [28] = "snowman_hat_off", [39] = "snowman_hat_off",
			[32] = "tiger_hits", [37] = "tiger_hits", [47] = "effect_used", [49] = "moga_play", [50] = "supply_used",
			[55] = "goal_count", [68] = "goal_count", [77] = "goal_count", [56] = "football_win", [57] = "football_lose",
			[58] = "football_draw", [59] = "football_complete_game", [60] = "football_highest_score", [61] = "football_hot_trick",
			[62] = "football_save_goal", [76] = "football_save_goal", [63] = "football_shame_goal", [64] = "football_pool_shot_goal",
			[65] = "football_overtime_goal", [66] = "football_long_goal", [67] = "football_extra_time_added", [75] = "save_decal",
			[34] = "wheelie_front", [35] = "wheelie_rear", [36] = "wheelie_side", [46] = "_360_1", [45] = "one_tyres_burst",
			[44] = "airport_burst_1", [54] = "air_time_count",
		};
		// The first event of a kind ever gives 500 XP, each later one the XP given here.
		static readonly (string done, string[] of, int again)[] firsts =
		{
			("done_FalconSitsOnCarHood", new[] { "falcon_sits_on_car_hood" }, 3), ("done_TigerHits", new[] { "tiger_hits" }, 1),
			("done_SnowManBursted", new[] { "snowman_hit" }, 1), ("done_HatsOff", new[] { "snowman_hat_off" }, 5),
			("done_RecordVideo", new[] { "video_recorded" }, 1), ("done_Doughnut", new[] { "_360_1" }, 0),
			("done_BlownTire", new[] { "one_tyres_burst" }, 0), ("done_BulbBurstSingle", new[] { "airport_burst_1" }, 0),
			("done_Wheelie", new[] { "wheelie_front", "wheelie_rear" }, 0), ("done_SideWheel", new[] { "wheelie_side" }, 0),
			("done_AirTime", new[] { "air_time_count" }, 0),
		};
		// Every Nth of a kind in one session counts in a tier and gives its XP.
		static readonly Dictionary<int, (int every, string tier, int xp)[]> tiers = new Dictionary<int, (int, string, int)[]>
		{
			[46] = new[] { (50, "_360_50", 5), (20, "_360_20", 1), (10, "_360_10", 0) },
			[45] = new[] { (4, "four_tyres_burst", 2), (2, "two_tyres_burst", 1) },
			[44] = new[] { (200, "airport_burst_200", 10), (20, "airport_burst_20", 1), (5, "airport_burst_5", 0) },
		};

		static List<object> ReadBody(BinaryReader r, string layout)
		{
			var vals = new List<object>();
			foreach (char c in layout)
				switch (c)
				{
					case 'f': vals.Add(r.ReadSingle()); break;
					case 'i': vals.Add(r.ReadInt32()); break;
					case 'u': vals.Add((int)r.ReadUInt16()); break;
					case 'b': vals.Add((int)r.ReadByte()); break;
					case 's': vals.Add(r.ReadString()); break;
					case 'v': r.ReadBytes(12); vals.Add(null); break;
					case 'r': r.ReadBytes(24 * r.ReadInt16()); vals.Add(null); break;
				}
			return vals;
		}

		static int FinishXP(double period) { return period < 2 ? 7 : period < 3 ? 4 : period < 4 ? 2 : period < 5 ? 1 : 0; }

		// Scores one uploaded log: counts each record, gives the XP the game's rules give, keeps best times.
		static void Score(Player p, byte[] log)
		{
			var r = new BinaryReader(new MemoryStream(log));
			int mode = 0, difficulty = 0;
			var session = new Dictionary<int, int>();
			var started = new Dictionary<int, double>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				int id = r.ReadUInt16();
				double time = r.ReadDouble();
				string layout = id < layouts.Length ? layouts[id] : null;
				if (layout == null) throw new InvalidDataException("unknown event id " + id);
				List<object> v = ReadBody(r, layout);
				if (counters.TryGetValue(id, out string name))
				{
					foreach (var f in firsts.Where(f => f.of.Contains(name)))
						p.XP += f.of.Sum(p.Count) == 0 ? 500 : f.again;
					p.Counts[name] = p.Count(name) + 1;
				}
				session[id] = (session.TryGetValue(id, out int n) ? n : 0) + 1;
				if (tiers.TryGetValue(id, out var ts))
					foreach (var t in ts.Where(t => session[id] % t.every == 0)) { p.Counts[t.tier] = p.Count(t.tier) + 1; p.XP += t.xp; }
				switch (id)
				{
					case 1: case 22: case 80: mode = (int)v[0]; difficulty = (int)v[1]; session.Clear(); break;
					case 4:
						string cones = mode == 104 ? "multi_cones" : difficulty == 1 ? "easy_cones" : difficulty == 2 ? "medium_cones" : difficulty == 3 ? "hard_cones" : null;
						if (cones != null) p.Counts[cones] = p.Count(cones) + 1;
						break;
					case 7: case 48:
						p.Times["wheelie"] = p.Time("wheelie") + (float)v[0];
						if ((float)v[0] >= 1f) { p.Counts["wheelie_v1"] = p.Count("wheelie_v1") + 1; p.XP++; }
						break;
					case 54:
						p.Times["air_time_total"] = p.Time("air_time_total") + (float)v[0];
						p.Times["air_time_best"] = Math.Max(p.Time("air_time_best"), (float)v[0]);
						break;
					case 69:
						p.Times["football_wall_walk"] = p.Time("football_wall_walk") + (float)v[0];
						if (mode == 104) p.Times["online_wallwalk"] = p.Time("online_wallwalk") + (float)v[0];
						break;
					case 43: if ((int)v[1] == 2) p.XP += 10; break;
					case 33: case 81:
						string car = (string)v[0];
						if (car.Length > 0) p.CarAds[car] = (p.CarAds.TryGetValue(car, out int c) ? c : 0) + 1;
						break;
					case 19: case 29: case 52: started[id] = time; break;
					case 20: case 21: case 30: case 31: case 53:
						int start = id <= 21 ? 19 : id == 53 ? 52 : 29;
						if (!started.Remove(start, out double t0)) break;
						double period = time - t0;
						p.XP += FinishXP(period);
						string best = id <= 21 ? "dune" : id == 53 ? "race2" : "race";
						if (p.Time(best) == 0 || period < p.Time(best)) p.Times[best] = period;
						if (id <= 21)
							for (int k = 1; k <= 5; k++) if (period < k) p.Counts["dune_" + k + "_seconds"] = p.Count("dune_" + k + "_seconds") + 1;
						break;
				}
			}
		}

		string PostGameData(Request q)
		{
			Player p = PlayerOf(q.Field("user"));
			if (q.Field("userName").Length > 0) p.Name = q.Field("userName");
			try
			{
				if (q.Files.TryGetValue("actions", out byte[] log)) { Score(p, log); p.Uploads++; }
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
			{
				return JsonMapper.ToJson(new Dictionary<string, string> { ["Error"] = "bad event log: " + ex.Message });
			}
			var ach = new JsonData();
			ach.SetJsonType(JsonType.Object);
			ach["userID"] = p.Id;
			foreach (var kv in p.Counts) ach[kv.Key] = kv.Value;
			foreach (var kv in p.Times) ach[kv.Key] = kv.Value;
			foreach (var f in firsts) ach[f.done] = f.of.Sum(p.Count) > 0;
			ach["done_goal"] = p.Count("goal_count") > 0;
			var cars = new JsonData();
			cars.SetJsonType(JsonType.Object);
			foreach (var kv in p.CarAds) cars[kv.Key] = kv.Value;
			ach["car_ad_video_watched"] = cars;
			var reply = new JsonData();
			foreach (string k in new[] { "score", "day_score", "week_score", "month_score", "competition_score" }) reply[k] = p.XP;
			reply["rank"] = 1 + Players.Values.Count(o => o.XP > p.XP);
			reply["ad_video_watched_max"] = AdVideoWatchedMax;
			reply["need_avatar"] = p.Avatar.Length == 0;
			reply["achivements"] = ach;
			return reply.ToJson();
		}

		static string Json(object o) { return JsonMapper.ToJson(o); }

		partial void RegisterBoot()
		{
			Route("PostGameData", PostGameData);
			Route("get_score_dune.jsp", q => Json(new
			{
				dune_scores = Players.Values.Where(p => p.Time("dune") > 0).OrderBy(p => p.Time("dune"))
					.Select(p => new { name = p.Name, score = p.Time("dune"), guid = p.Id, country_code = p.Country }).ToList()
			}));
			Route("get_player_info.jsp", q =>
			{
				Player p = PlayerOf(q.Field("userID"), false);
				if (p == null) return Json(new { error = "no such player" });
				return Json(new { name = p.Name, avatar_url = p.Avatar, country_code = p.Country });
			});
			Route("update_name.jsp", q =>
			{
				string name = q.Field("name").Trim();
				if (name.Length == 0) throw new ArgumentException("name missing");
				PlayerOf(q.Field("userID")).Name = name;
				return Json(new { name });
			});
			Route("get_ban_info.jsp", q =>
			{
				Player p = PlayerOf(q.Field("userID"));
				long left = Math.Max(0, (long)(p.BannedUntil - DateTime.Now).TotalMilliseconds);
				return Json(new { banned = left > 0, message = left > 0 ? p.BanMessage : "", timeRemain = left.ToString() });
			});
			Route("heart_beat.jsp", q =>
			{
				if (q.Field("userID").Length > 0) PlayerOf(q.Field("userID")).Beats++;
				return Json(new { refresh = HeartbeatInterval });
			});
			Route("on_ramadan.jsp", q => Ramadan ? "true" : "false");
			Route("get_schedule_event.jsp", q =>
			{
				var origin = new DateTime(1970, 1, 1);
				return Json(new
				{
					Events = Events.Select(e => new
					{
						name = e.Name, enable = e.Enable,
						time = new { repeat = e.Repeat, start_time = ((long)(e.Start - origin).TotalMilliseconds).ToString(), duration = ((long)e.Duration.TotalMilliseconds).ToString() }
					}).ToList()
				});
			});
			Route("check_tester.jsp", q => Json(new { is_tester = testers.Contains(PlayerOf(q.Field("userID")).Id) }));
			Route("get_device_info.jsp", q =>
			{
				string model = q.Field("deviceModel");
				bool multi = !NoMultiplayerDevices.Contains(model);
				return Json(new
				{
					Details = new { DeviceQuality = DeviceQuality.TryGetValue(model, out int d) ? d : 50, Multiplayer = multi ? -1 : 0 },
					MultiplayerMessage = multi ? "" : "Multiplayer is not available on this device"
				});
			});
			Route("get_config.jsp", q => Json(new
			{
				ProductConfig = ProductAdCounts.Select(kv => new { id = kv.Key, maxAdCount = kv.Value }).ToList(),
				Variables = Variables.Select(kv => new { key = kv.Key, value = kv.Value }).ToList()
			}));
			Route("save.jsp", q =>
			{
				Player p = PlayerOf(q.Field("userID"));
				string store = q.Field("store");
				if (!p.Stores.TryGetValue(store, out var s)) p.Stores[store] = s = new Dictionary<string, string>();
				foreach (var kv in JsonMapper.ToObject<Dictionary<string, string>>(q.Field("data", "{}"))) s[kv.Key] = kv.Value;
				return Json(new { Saved = s.Count });
			});
			Route("get.jsp", q =>
			{
				Player p = PlayerOf(q.Field("userID"));
				return Json(new { Data = p.Stores.TryGetValue(q.Field("store"), out var s) ? s : new Dictionary<string, string>() });
			});
		}
	}
}
