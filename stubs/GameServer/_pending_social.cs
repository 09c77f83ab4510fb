// Placeholder for boot's Player store until boot lands on main (deleted then).
using System;
using System.Collections.Generic;
namespace GameServer
{
	public class Player
	{
		public string Id, Name = "", Country = "", Avatar = "";
		public int XP;
		public Dictionary<string, int> Counts = new Dictionary<string, int>();
		public Dictionary<string, double> Times = new Dictionary<string, double>();
		public int Count(string k) { return Counts.TryGetValue(k, out int v) ? v : 0; }
		public double Time(string k) { return Times.TryGetValue(k, out double v) ? v : 0; }
	}
	public partial class Server
	{
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
		public Player PlayerOf(string id, bool create = true)
		{
			id = (id ?? "").Split("_#$_")[0];
			if (id.Length == 0) throw new ArgumentException("userID missing");
			if (!Players.TryGetValue(id, out Player p) && create) Players[id] = p = new Player { Id = id };
			return p;
		}
		static string Json(object o) { return LitJson.JsonMapper.ToJson(o); }
	}
}
