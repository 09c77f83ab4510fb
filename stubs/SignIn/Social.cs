// Stand-in for the engine's sign-in service behind UnityEngine.Social: nobody is signed in unless a test calls Social.SignInForTest.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string userName { get; set; }
			public string id { get; set; }
			public Texture2D image { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				// No sign-in is attempted; the callback gets the current state, which stays false
				// until SignInForTest.
				if (callback != null) callback(authenticated);
			}
		}

		static readonly LocalUser user = new LocalUser { userName = string.Empty, id = "0" };

		public static ILocalUser localUser { get { return user; } }

		public static void SignInForTest(string userName, string id, Texture2D image = null)
		{
			user.authenticated = true;
			user.userName = userName;
			user.id = id;
			user.image = image;
		}

		public static void SignOutForTest()
		{
			user.authenticated = false;
			user.userName = string.Empty;
			user.id = "0";
			user.image = null;
		}

		public static void ShowAchievementsUI() { }
	}
}
