// Stand-in for the platform's FacebookManager (Facebook sign-in and share service): it signs nobody in and
// shares nothing; it records what it was asked. A retry kept on token expiry runs only after a test grants a
// sign-in (GrantSignIn). Own code; its state is cleared by Engine.Reset.
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace TALNETRO
{
	public class FacebookManager
	{
		/// <summary>One ShareUsOnFacebook request.</summary>
		public record Share(string ImageUrl, string Message, string Title, string Link);

		static FacebookManager instance;

		public static FacebookManager Instance { get { return instance ?? (instance = new FacebookManager()); } }

		static FacebookManager() { Engine.onReset += () => instance = null; }

		/// <summary>Host-side: the calls asked so far, e.g. "FBTokenExpirationLeader", "FBTokenExpiration(True)".</summary>
		public readonly List<string> calls = new List<string>();
		/// <summary>Host-side: the share requests so far.</summary>
		public readonly List<Share> shares = new List<Share>();
		readonly List<Action> retries = new List<Action>();

		/// <summary>The token expired: asks for a new sign-in and keeps the retry until one is granted.</summary>
		public void FBTokenExpirationLeader(Action retry)
		{
			calls.Add("FBTokenExpirationLeader");
			retries.Add(retry);
		}

		public void FBTokenExpiration(bool flag)
		{
			calls.Add("FBTokenExpiration(" + flag + ")");
		}

		public void ShareUsOnFacebook(string imageUrl, string message, string title, string link)
		{
			calls.Add("ShareUsOnFacebook");
			shares.Add(new Share(imageUrl, message, title, link));
		}

		/// <summary>Host-side: the player signs in with this token; the kept retries then run.</summary>
		public void GrantSignIn(string tokenString = "test-token", string userId = "test-user")
		{
			AccessToken.CurrentAccessToken = new AccessToken(tokenString, userId);
			Action[] pending = retries.ToArray();
			retries.Clear();
			foreach (Action retry in pending) retry();
		}
	}
}
