/*
 * Submits a leaderboard score for a game, signed with an MD5 key that starts with the score. When
 * the player is logged in through the Facebook SDK, it also tags the request with the Facebook
 * identity. A 412 with code 1 hands RetryCall to FacebookManager's token-expiry handling; other
 * 412s and nonzero 200 codes retry directly.
 */
using Facebook.Unity;
using UnityEngine;

namespace LanlaTix
{
	public class AddUserScoreLB : NetworkRequest
	{
		private string _accessToken;

		private string _score;

		private string _md5Salt;

		private string _userId;

		private string _gameId;

		public AddUserScoreLB(TALNETRO.REST restType, string url, string accessToken, string score, string md5Salt, string userId, string gameId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_score = score;
			_md5Salt = md5Salt;
			_userId = userId;
			_gameId = gameId;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			AddField("score", _score);
			AddField("listFlag", "1");
			AddField("gameName", _gameId);
			AddField("productName", "talnetro-games-32");
			// The key order is score + salt + userId + gameId, so a changed score yields a
			// different key.
			string text = MD5Core.GetHashString(_score + _md5Salt + _userId + _gameId).ToLower();
			AddField("key", text);
			AddField("method", "1");
			if (PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty)
			{
				AddField("guest", "2");
			}
			else
			{
				AddField("guest", "1");
			}
			// Both an active SDK login and the BigTimeFacebookUser pref set to 1 are needed;
			// otherwise fbid falls back to emailu and no token is sent.
			if (FB.IsLoggedIn && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
			{
				// A saved id equal to the text "null" also falls back to emailu, while the SDK
				// token is still sent.
				if (TALNETRO.PlatformSharedDataManager.Instance.SavedFBUserID != "null")
				{
					AddField("fbid", TALNETRO.PlatformSharedDataManager.Instance.SavedFBUserID);
				}
				else
				{
					AddField("fbid", "emailu");
				}
				AddField("fbUserAccessToken", AccessToken.CurrentAccessToken.TokenString);
			}
			else
			{
				AddField("fbid", "emailu");
			}
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			switch (_responseCode)
			{
			case 1:
				TALNETRO.FacebookManager.Instance.FBTokenExpirationLeader(RetryCall);
				break;
			default:
				RetryCall();
				break;
			}
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}
	}
}
