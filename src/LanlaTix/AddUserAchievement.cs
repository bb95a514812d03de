/*
 * Posts a user's achievement data for a game with an MD5 key over salt, userId and gameId, and
 * reports the result through the inherited callbacks. A nonzero 200 reply and any 412 reply go
 * back through RetryCall instead of failing.
 */
using UnityEngine;

namespace LanlaTix
{
	public class AddUserAchievement : NetworkRequest
	{
		private string _accessToken;

		private string _achievementData;

		private string _md5Salt;

		private string _userId;

		private string _gameId;

		public AddUserAchievement(TALNETRO.REST restType, string url, string accessToken, string data, string md5Salt, string userId, string gameId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_achievementData = data;
			_md5Salt = md5Salt;
			_userId = userId;
			_gameId = gameId;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			AddField("achievements", _achievementData);
			AddField("gameName", _gameId);
			AddField("productName", "talnetro-games-32");
			// No event id or pot takes part in this key: the hash covers salt + userId + gameId
			// only, lowercased.
			string text = MD5Core.GetHashString(_md5Salt + _userId + _gameId).ToLower();
			AddField("key", text);
			AddField("method", "1");
			// guest is 2 when no BigTimeGuestID pref is stored (missing or empty), and 1
			// otherwise.
			if (PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty)
			{
				AddField("guest", "2");
			}
			else
			{
				AddField("guest", "1");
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
			RetryCall();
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
