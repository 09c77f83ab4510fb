// The social area's endpoints: leaderboards from the players' scored uploads (GetScore5, get_score_race.jsp), the support chat
// (PostSupport, UnreadSupport; AnswerSupport for the support team), news (PostNews for the editors, news_image) and the inbox's
// WebSocket ("inbox"): "Command:json" texts for login, presence, messages, friend requests, blocks, mutes, search and news.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;

namespace GameServer
{
	public class SupportMessage { public string Message, AdminName; public long Time; }

	public class NewsPost
	{
		public long Create, Expire;
		public string Header, Detail, Link, LinkLabel;
		public byte[] Image, Icon;
		public HashSet<string> ReadBy = new HashSet<string>();
	}

	public class InboxMessage
	{
		public string Id, From, To, Text;
		public long Time;
		public bool Read;
		public HashSet<string> DeletedFor = new HashSet<string>();
	}

	public partial class Server
	{
		class InboxClient
		{
			public WebSocket Socket;
			public string User;
			public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1);
			public long LastTick, LastAsk;
		}

		// Every field any inbox command carries.
		class InboxCommand
		{
			public string userID, name, from, to, message, newsID, friendID;
			public int state, clientTick;
			public long time;
		}

		public int SupportPollSeconds = 5;
		public readonly Dictionary<string, List<SupportMessage>> Support = new Dictionary<string, List<SupportMessage>>();
		readonly Dictionary<string, int> supportFetched = new Dictionary<string, int>();
		public readonly List<NewsPost> News = new List<NewsPost>();
		public readonly List<InboxMessage> InboxMessages = new List<InboxMessage>();
		// (a, b): b's place in a's list, as IMResponeFriend's status: 1 sent, 2 friends, 3 declined, 4 received, 6 unfriended.
		readonly Dictionary<(string, string), int> relations = new Dictionary<(string, string), int>();
		readonly HashSet<(string, string)> blocks = new HashSet<(string, string)>(), mutes = new HashSet<(string, string)>();
		readonly Dictionary<string, int> pushStates = new Dictionary<string, int>();
		readonly List<InboxClient> inboxClients = new List<InboxClient>();

		static long NowMs() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		List<SupportMessage> SupportOf(string user)
		{
			if (!Support.TryGetValue(user, out var list)) Support[user] = list = new List<SupportMessage>();
			return list;
		}

		static object Record(Player p, double score) { return new { name = p.Name, score = (int)score, guid = p.Id, country_code = p.Country }; }

		// A table: the players with some score, best first, the first ten; and the rank of me (0 when I have none).
		static List<object> Table(IEnumerable<Player> players, Func<Player, double> score, Player me, out int rank)
		{
			var ranked = players.Where(p => score(p) > 0).OrderByDescending(score).ToList();
			rank = me != null && score(me) > 0 ? 1 + ranked.Count(p => score(p) > score(me)) : 0;
			return ranked.Take(10).Select(p => Record(p, score(p))).ToList();
		}

		string GetScore5(Request q)
		{
			Player me = PlayerOf(q.Field("userID"), false);
			var reply = new Dictionary<string, object> { ["succeed"] = true, ["country_code"] = me == null ? "" : me.Country };
			void Add(string table, string rankName, IEnumerable<Player> players, Func<Player, double> score)
			{
				reply[table + "_scores"] = Table(players, score, me, out int rank);
				reply[rankName] = rank;
			}
			var all = Players.Values;
			// Day, week, month and competition count the player's XP, as PostGameData's reply gives them.
			Add("overall", "rank", all, p => p.XP);
			Add("day", "day_rank", all, p => p.XP);
			Add("week", "week_rank", all, p => p.XP);
			Add("month", "month_rank", all, p => p.XP);
			Add("competition", "competition_rank", all, p => p.XP);
			Add("country", "country_rank", all.Where(p => me != null && p.Country == me.Country), p => p.XP);
			Add("easy", "easy_rank", all, p => p.Count("easy_cones"));
			Add("medium", "medium_rank", all, p => p.Count("medium_cones"));
			Add("hard", "hard_rank", all, p => p.Count("hard_cones"));
			Add("multi", "multi_rank", all, p => p.Count("multi_cones"));
			Add("like", "like_rank", all, p => p.Count("like_used"));
			Add("goal", "goal_rank", all, p => p.Count("goal_count"));
			return Json(reply);
		}

		// Best (shortest) race times first.
		List<object> RaceTable(string kind)
		{
			return Players.Values.Where(p => p.Time(kind) > 0).OrderBy(p => p.Time(kind))
				.Select(p => (object)new { name = p.Name, score = p.Time(kind), guid = p.Id, country_code = p.Country }).ToList();
		}

		string PostSupport(Request q)
		{
			Player p = PlayerOf(q.Field("userID"));
			if (p.Name.Length == 0) p.Name = q.Field("playerName");
			List<SupportMessage> list = SupportOf(p.Id);
			string text = q.Field("message").Trim();
			if (text.Length > 0) list.Add(new SupportMessage { Message = text, AdminName = "", Time = NowMs() });
			int from = int.TryParse(q.Field("from", "0"), out int f) ? f : 0;
			bool reset = from < 0 || from > list.Count;
			if (reset) from = 0;
			supportFetched[p.Id] = list.Count;
			return Json(new
			{
				Messages = list.Skip(from).Select(m => new { m.Message, Time = m.Time.ToString(), m.AdminName }).ToList(),
				NextUpdate = SupportPollSeconds, Reset = reset, Error = ""
			});
		}

		string UnreadSupport(Request q)
		{
			Player p = PlayerOf(q.Field("userID"));
			int fetched = supportFetched.TryGetValue(p.Id, out int n) ? n : 0;
			int unread = SupportOf(p.Id).Skip(fetched).Count(m => m.AdminName.Length > 0);
			return Json(new { Unread = unread, NextUpdate = SupportPollSeconds, Error = "" });
		}

		string PostNews(Request q)
		{
			string header = q.Field("header").Trim();
			if (header.Length == 0) throw new ArgumentException("header missing");
			long now = NowMs() / 1000;
			// The post's creation time is its id: one a second at most.
			long create = News.Count == 0 ? now : Math.Max(now, News.Max(n => n.Create) + 1);
			var post = new NewsPost
			{
				Create = create, Header = header, Detail = q.Field("detail"), Link = q.Field("link"), LinkLabel = q.Field("linkLabel"),
				Expire = long.TryParse(q.Field("expireHours"), out long h) ? create + h * 3600 : 0,
				Image = q.Files.TryGetValue("image", out byte[] image) ? image : null,
				Icon = q.Files.TryGetValue("icon", out byte[] icon) ? icon : null,
			};
			News.Add(post);
			foreach (InboxClient c in inboxClients) _ = Send(c, "IMResponeNews:" + NewsFor(c.User, create - 1, ""));
			return Json(new { newsID = create.ToString() });
		}

		string NewsFor(string user, long from, string to)
		{
			long now = NowMs() / 1000, until = long.TryParse(to, out long t) ? t : long.MaxValue;
			var posts = News.Where(n => n.Create > from && n.Create <= until && (n.Expire == 0 || n.Expire > now)).ToList();
			string ImageUrl(NewsPost n, byte[] data, string kind) { return data == null ? "" : Url + "news_image?id=" + n.Create + "&kind=" + kind; }
			return Json(new
			{
				news = posts.Select(n => new
				{
					createTime = n.Create.ToString(), updateTime = n.Create.ToString(), expireTime = n.Expire.ToString(),
					header = n.Header, detail = n.Detail, icon = ImageUrl(n, n.Icon, "icon"), image = ImageUrl(n, n.Image, "image"),
					link = n.Link, linkLabel = n.LinkLabel, read = n.ReadBy.Contains(user)
				}).ToList(),
				lastTime = (posts.Count == 0 ? from : posts.Max(n => n.Create)).ToString()
			});
		}

		partial void RegisterSocial()
		{
			Route("GetScore5", GetScore5);
			Route("get_score_race.jsp", q => Json(new { race_scores = RaceTable("race"), race2_scores = RaceTable("race2") }));
			Route("PostSupport", PostSupport);
			Route("UnreadSupport", UnreadSupport);
			Route("AnswerSupport", q =>
			{
				string text = q.Field("message").Trim(), admin = q.Field("adminName", "Support");
				if (text.Length == 0) throw new ArgumentException("message missing");
				List<SupportMessage> list = SupportOf(PlayerOf(q.Field("userID")).Id);
				list.Add(new SupportMessage { Message = text, AdminName = admin, Time = NowMs() });
				return Json(new { Saved = list.Count });
			});
			Route("PostNews", PostNews);
		}

		partial void Raw(HttpListenerContext ctx, string endpoint, ref bool handled)
		{
			if (endpoint == "inbox" && ctx.Request.IsWebSocketRequest)
			{
				handled = true;
				_ = RunInbox(ctx);
			}
			else if (endpoint == "news_image")
			{
				handled = true;
				byte[] data;
				lock (Lock)
				{
					NewsPost post = News.Find(n => n.Create.ToString() == ctx.Request.QueryString["id"]);
					data = post == null ? null : ctx.Request.QueryString["kind"] == "icon" ? post.Icon : post.Image;
				}
				ctx.Response.StatusCode = data == null ? 404 : 200;
				ctx.Response.ContentType = "application/octet-stream";
				if (data != null) ctx.Response.OutputStream.Write(data, 0, data.Length);
				ctx.Response.Close();
			}
		}

		async Task RunInbox(HttpListenerContext ctx)
		{
			var c = new InboxClient { Socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket };
			var buffer = new byte[8192];
			var text = new MemoryStream();
			try
			{
				while (c.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult r = await c.Socket.ReceiveAsync(buffer, CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) break;
					text.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					string command = Encoding.UTF8.GetString(text.ToArray());
					text.SetLength(0);
					var outbox = new List<(InboxClient, string)>();
					lock (Lock)
					{
						try { Inbox(c, command, outbox); }
						catch (Exception ex) when (ex is JsonException || ex is ArgumentException) { Console.WriteLine("server: inbox " + ex.Message); }
					}
					foreach (var (to, t) in outbox) await Send(to, t);
				}
			}
			catch (WebSocketException) { }
			catch (HttpListenerException) { }
			// Closed before the player counts as gone, so a caller who waits for that can stop the server cleanly.
			try { await c.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
			var left = new List<(InboxClient, string)>();
			lock (Lock)
			{
				inboxClients.Remove(c);
				if (c.User != null && !Online(c.User)) Presence(c.User, false, left);
			}
			foreach (var (to, t) in left) await Send(to, t);
		}

		static async Task Send(InboxClient c, string text)
		{
			await c.SendLock.WaitAsync();
			try
			{
				if (c.Socket.State == WebSocketState.Open)
					await c.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (WebSocketException) { }
			finally { c.SendLock.Release(); }
		}

		public bool Online(string user) { return inboxClients.Any(c => c.User == user); }
		int Rel(string a, string b) { return relations.TryGetValue((a, b), out int s) ? s : 0; }
		void Relate(string a, string b, int ab, int ba) { relations[(a, b)] = ab; relations[(b, a)] = ba; }
		bool Sees(InboxMessage m, string a) { return (m.From == a || m.To == a) && !m.DeletedFor.Contains(a); }

		// Everyone in a's list: relations, blocks and mutes a made, and chats a still has.
		HashSet<string> Contacts(string a)
		{
			var set = new HashSet<string>(relations.Where(r => r.Key.Item1 == a && r.Value != 0).Select(r => r.Key.Item2));
			set.UnionWith(blocks.Concat(mutes).Where(k => k.Item1 == a).Select(k => k.Item2));
			set.UnionWith(InboxMessages.Where(m => Sees(m, a)).Select(m => m.From == a ? m.To : m.From));
			return set;
		}

		object FriendView(string a, string b)
		{
			Player p = PlayerOf(b);
			var chat = InboxMessages.Where(m => Sees(m, a) && (m.From == b || m.To == b)).ToList();
			return new
			{
				friendID = b, name = p.Name, country = p.Country, status = Rel(a, b), isBlocked = blocks.Contains((a, b)),
				isMute = mutes.Contains((a, b)), isOnline = Online(b), lastNewMsgTime = chat.Count == 0 ? 0 : chat.Max(m => m.Time),
				UnReadMessageCount = chat.Count(m => m.From == b && !m.Read)
			};
		}

		static object MessageView(InboxMessage m) { return new { id = m.Id, from = m.From, to = m.To, message = m.Text, time = m.Time, read = m.Read }; }

		void To(string user, string text, List<(InboxClient, string)> outbox)
		{
			foreach (InboxClient c in inboxClients.Where(c => c.User == user)) outbox.Add((c, text));
		}

		// Both sides see the relation's new state.
		void Changed(string a, string b, List<(InboxClient, string)> outbox)
		{
			To(a, "IMResponeFriend:" + Json(FriendView(a, b)), outbox);
			To(b, "IMResponeFriend:" + Json(FriendView(b, a)), outbox);
		}

		void Presence(string user, bool online, List<(InboxClient, string)> outbox)
		{
			string text = "IMFriendOnline:" + Json(new { friendID = user, isOnline = online });
			foreach (InboxClient c in inboxClients.Where(c => c.User != user && Contacts(c.User).Contains(user))) outbox.Add((c, text));
		}

		void Inbox(InboxClient c, string text, List<(InboxClient, string)> outbox)
		{
			int colon = text.IndexOf(':');
			if (colon < 0) throw new ArgumentException("not a command: " + text);
			string name = text.Substring(0, colon);
			InboxCommand d = JsonMapper.ToObject<InboxCommand>(text.Substring(colon + 1));
			if (name == "IMLogin")
			{
				Player p = PlayerOf(d.userID);
				if (p.Name.Length == 0 && !string.IsNullOrEmpty(d.name)) p.Name = d.name;
				bool first = !Online(p.Id);
				c.User = p.Id;
				inboxClients.Add(c);
				outbox.Add((c, "IMLoginReply:" + Json(new { pushState = pushStates.TryGetValue(p.Id, out int s) ? s : 0 })));
				outbox.Add((c, "IMResponeFriends:" + Json(new { friends = Contacts(p.Id).Select(b => FriendView(p.Id, b)).ToList() })));
				outbox.Add((c, "IMMessages:" + Json(new { messages = InboxMessages.Where(m => Sees(m, p.Id)).Select(MessageView).ToList() })));
				if (first) Presence(p.Id, true, outbox);
				return;
			}
			string me = c.User, other = d.friendID;
			if (me == null) throw new ArgumentException(name + " before IMLogin");
			if (other != null && (other == me || PlayerOf(other, false) == null)) throw new ArgumentException("no such player " + other);
			switch (name)
			{
				case "IMRequestNews":
					outbox.Add((c, "IMResponeNews:" + NewsFor(me, long.TryParse(d.from, out long from) ? from : 0, d.to)));
					break;
				case "IMUserNewsRead":
					NewsPost post = News.Find(n => n.Create.ToString() == d.newsID);
					if (post != null) post.ReadBy.Add(me);
					break;
				case "IMSendMessage":
					if (string.IsNullOrEmpty(d.message) || d.to == me || PlayerOf(d.to, false) == null) throw new ArgumentException("bad message");
					var m = new InboxMessage { Id = (InboxMessages.Count + 1).ToString(), From = me, To = d.to, Text = d.message, Time = NowMs() };
					// A player who blocked the sender never gets it.
					bool blocked = blocks.Contains((d.to, me));
					if (blocked) m.DeletedFor.Add(d.to);
					InboxMessages.Add(m);
					string msg = "IMMessage:" + Json(MessageView(m));
					To(me, msg, outbox);
					if (!blocked) To(d.to, msg, outbox);
					Changed(me, d.to, outbox);
					break;
				case "IMMessagesRead":
					foreach (InboxMessage r in InboxMessages.Where(r => r.From == other && r.To == me)) r.Read = true;
					To(me, "IMResponeFriend:" + Json(FriendView(me, other)), outbox);
					break;
				case "IMDeleteChat":
					foreach (InboxMessage r in InboxMessages.Where(r => Sees(r, me) && (r.From == other || r.To == other) && r.Time <= d.time)) r.DeletedFor.Add(me);
					To(me, "IMResponeFriend:" + Json(FriendView(me, other)), outbox);
					break;
				case "IMFriendRequest":
					int st = Rel(me, other);
					if (st == 4) Relate(me, other, 2, 2);
					else if (st == 0 || st == 3 || st == 6) Relate(me, other, 1, 4);
					Changed(me, other, outbox);
					break;
				case "IMAcceptFriend":
					if (Rel(me, other) == 4) Relate(me, other, 2, 2);
					Changed(me, other, outbox);
					break;
				case "IMDeclineFriend":
					if (Rel(me, other) == 4) Relate(me, other, 0, 3);
					Changed(me, other, outbox);
					break;
				case "IMDeleteFriend":
					if (Rel(me, other) == 2) Relate(me, other, 6, 6);
					Changed(me, other, outbox);
					break;
				case "IMBlock": blocks.Add((me, other)); Changed(me, other, outbox); break;
				case "IMUnBlock": blocks.Remove((me, other)); Changed(me, other, outbox); break;
				case "IMMute": mutes.Add((me, other)); Changed(me, other, outbox); break;
				case "IMUnMute": mutes.Remove((me, other)); Changed(me, other, outbox); break;
				case "IMSearchUsers":
					string find = (d.name ?? "").Trim();
					var users = Players.Values.Where(p => p.Id != me && find.Length > 0 && p.Name.Contains(find, StringComparison.OrdinalIgnoreCase))
						.Take(20).Select(p => new { id = p.Id, name = p.Name, country = p.Country, imageUrl = p.Avatar }).ToList();
					outbox.Add((c, "IMUserSearch:" + Json(new { users })));
					break;
				case "IMPushState":
					pushStates[me] = d.state;
					break;
				case "IMGetServerTime":
					// A client clock running half as fast again as the server's over 10 s or more is a speed hack.
					long now = NowMs(), serverGone = now - c.LastAsk, clientGone = (uint)(d.clientTick - (int)c.LastTick);
					bool hacker = c.LastAsk > 0 && serverGone >= 10000 && clientGone > serverGone * 3 / 2;
					c.LastAsk = now;
					c.LastTick = d.clientTick;
					outbox.Add((c, "IMGetServerTimeReply:" + Json(new { serverTime = now.ToString(), speedHacker = hacker, message = hacker ? "Your game runs faster than the server's clock" : "" })));
					break;
				default:
					throw new ArgumentException("unknown command " + name);
			}
		}
	}
}
