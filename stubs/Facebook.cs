// Stand-in for the Facebook SDK (Facebook.Unity): no sign-in happens here, so the player is logged out unless a
// test sets AccessToken.CurrentAccessToken (cleared by Engine.Reset). Own code.
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
	}

	public class AccessToken
	{
		static AccessToken current;

		static AccessToken() { Engine.onReset += () => current = null; }

		/// <summary>The signed-in user's token; null while logged out (a test may set one).</summary>
		public static AccessToken CurrentAccessToken { get { return current; } set { current = value; } }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}
}
