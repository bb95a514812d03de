/*
 * Sends the token with the referral, dd and ddrinsec flags to fetch user info, and forwards the
 * reply only on response code 0. Nonzero codes and 412 replies retry; failures of either kind pass
 * true to OnCallFailed.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetUserInfoPot : NetworkRequest
	{
		private string _accessToken;

		public GetUserInfoPot(TALNETRO.REST restType, string url, string accessToken, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("referral", "1");
			AddField("dd", "1");
			AddField("ddrinsec", "1");
			AddField("token", _accessToken);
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
			// A 412 never fails the call here; it is always retried.
			RetryCall();
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}
	}
}
