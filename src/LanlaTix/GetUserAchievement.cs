/*
 * Fetches a user's achievements for a game, sending the token, game name, product name and a guest
 * flag, and passes the reply on only when the response code is 0. Nonzero codes and 412 replies
 * are retried through RetryCall; network failures report false.
 */
using UnityEngine;

namespace LanlaTix
{
	public class GetUserAchievement : NetworkRequest
	{
		private string _accessToken;

		private string _gameId;

		public GetUserAchievement(TALNETRO.REST restType, string url, string accessToken, string gameId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_gameId = gameId;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			AddField("gameName", _gameId);
			AddField("productName", "talnetro-games-32");
			// guest is 2 when the BigTimeGuestID pref is missing or empty, and 1 when an id is
			// stored.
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
