/*
 * Lists the game's store product ids, along with plain data classes that carry purchase, token and
 * verification replies. ProductIdentifiers joins the non-consumable, decal and wheel, and
 * consumable lists into the set the billing manager queries. isInApp tests a key against that set.
 */
using System;
using System.Collections.Generic;
public class InAppProducts
{
	public static string NosInApp25 		= "tls_nos_25";
	public static string NosInApp75 			= "tls_nos_75";
	public static string NosInApp150   		= "tls_nos_150";
	public static string NosInApp500 			= "tls_nos_500";
    public static string Subscription3Months = "tls_sub_3m";
    public static string SmokeInApp = "smoke_99";
	public static string EffectInApp = "effect_99";
	public static string SoccerArenaInApp = "soccer_arena";
	public static string ClubInApp = "drift_club_nc";
    public static string premiumEventInApp = "event_premium";
	public static string goldEventInApp = "event_gold";
	public static string platinumEventInApp = "event_platinum";
	public static string burjAlArabGarageCarInApp = "GoldSterling";
    public static string soccerGarageCarInApp = "Nissan_Soccer";
    public static string[] airplaneGarageCarInApp = new string[]{"Furai","Furai_qatar"};
	
	#region Product List
	public static List<String> _nonConsumablesHelmetsIdentifiers = new List<String>(new String[]{
	});
	
	public static List<String> _consumablesIdentifiers = new List<String>(new String[]{
			NosInApp25,
			NosInApp75,
			NosInApp150,
			NosInApp500
	});
	public static List<String> _nonConsumablesDecalCategoriesIdentifiers = new List<String>(new String[]{
		"tls_decal_pattern",
		"tls_decal_numbers",
        "tls_decal_alphabets",
		"tls_decal_flags",
        "tls_decal_stripes",
		"tls_decal_curves",
		"tls_decal_sponsors",
		"tls_decal_special",
			"tls_wheel_4",
			"tls_wheel_5",
			"tls_wheel_6",
			"tls_wheel_7",
			"tls_wheel_8",
			"tls_wheel_9",
			"tls_wheel_10",
			"tls_wheel_11",
			"tls_wheel_12",
			"tls_wheel_13",
			"tls_wheel_14"
	});
	
	public static List<String> _nonConsumablesIdentifiers = new List<String>(new String[]{
			Subscription3Months,
			"tls_lunchbox",
			"tls_jetfire",
			"tls_speedback"
	});
	#endregion
	
	/// <summary>
	/// Maps decal group names to store ids. The ids for group1 and group2 appear in no product
	/// list, so they are not part of ProductIdentifiers.
	/// </summary>
	public static Dictionary<string, string> DecalInAppIds = new Dictionary<string,string>
	{
		//decals
		{"group1", "free_group1"},
		{"group2", "free_group2"},
		{"group3", "tls_decal_pattern"},
		{"group4", "tls_decal_numbers"},
		{"group5", "tls_decal_alphabets"},
		{"group6", "tls_decal_flags"},
		{"group7", "tls_decal_stripes"},
		{"group8", "tls_decal_curves"},
		{"group9", "tls_decal_sponsors"},
		{"group10", "tls_decal_special"},
	};
	
	/// <summary>
	/// Builds a new list on each call, in this order: non-consumables, then decal and wheel
	/// categories, then consumables. Only the first group is lowercased, so an uppercase id in the
	/// other lists stays as written. With the lists above the result has 4 + 19 + 4 = 27 entries.
	/// </summary>
	public static List<String> ProductIdentifiers
	{
		get
		{
			
			List<String> temp_list = new List<String>(_nonConsumablesIdentifiers.ConvertAll<string>((string x) => x.ToLower()));
			temp_list.AddRange(_nonConsumablesDecalCategoriesIdentifiers);
			temp_list.AddRange(_consumablesIdentifiers);			
			return temp_list;
		}
	}
	
	/// <summary>
	/// Rebuilds the full list on every call and compares exactly. The match is therefore
	/// case-sensitive and ignores the "dws_" prefix added by the billing manager, so
	/// "dws_tls_nos_25" returns false.
	/// </summary>
	public static bool isInApp( string key )
	{
		return ProductIdentifiers.Contains(key);
	}
}

public class ConsumableReturn
{
	public int Nos;
	public int Smoke;
	public int Effect;
	public int DriftClub;
    public int EventPremium;
	public int EventGold;
	public int EventPlatium;
	public int SoccerArena;
	public bool subcription;
	public bool EnableAds;
	public string Error; 
}

public class InAppReciept
{
	public string ProductID;
	public string Message;
	public string Reciept;
	public int Status;
}

public class TokenInput
{
	public string Token;
	public string Car;
}
public class TokenReply
{
	public string Tokens;
	public bool Vip;
	public bool SandKing;
	public bool Beast;
	public bool ClubCar;
	public string Duration;
	public string Error;
}

public class TokenVerify
{
	public string Token;
	public int Valid;
	public string Error;
}

public class TokenVerifyReply
{
	public  TokenVerify Token;
	public object param;
}

public class InAppReciepts
{
	public List<InAppReciept> Reciepts;
} 

public class VerificationReply
{
	public List<InAppReciept> Products;
	public string Error;
}
