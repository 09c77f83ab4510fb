// The multiplayer area's endpoints: the soccer point values, the config (multiplayer version and variables) and the server clock.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		// Kept while the server runs; a test or the host may change them.
		public readonly Dictionary<string, int> FootballScores = new Dictionary<string, int>
		{
			{ "football_win", 10 }, { "football_lose", 2 }, { "football_draw", 5 }, { "football_highest_score", 10 },
			{ "football_hot_trick", 20 }, { "football_save_goal", 10 }, { "football_shame_goal", -10 }, { "football_pool_shot_goal", 15 },
			{ "football_overtime_goal", 20 }, { "football_long_goal", 15 }, { "football_goal_count", 15 },
		};
		public double MultiVersion = 1.0;
		public readonly Dictionary<string, string> ConfigVariables = new Dictionary<string, string>();

		partial void RegisterMultiplayer()
		{
			Route("get_football_score_config.jsp", r => JsonMapper.ToJson(FootballScores));
			Route("get_config_variables.jsp", r => JsonMapper.ToJson(new Dictionary<string, object>
			{
				{ "MultiVersion", MultiVersion },
				{ "ProductConfig", new object[0] },
				{ "Variables", ConfigVariables.Select(kv => new Dictionary<string, string> { { "key", kv.Key }, { "value", kv.Value } }).ToArray() },
				{ "Error", null },
			}));
			Route("get_server_time.jsp", r => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
		}
	}
}
