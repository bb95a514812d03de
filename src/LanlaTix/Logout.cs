/*
 * Sends a logout with the user's token. A non-zero code or a 412 retries the same call, and other
 * failures or no internet raise OnCallFailed with no popup. Local credentials are left for the
 * caller to clear.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using SmartLocalization;
using TALNETRO;

namespace LanlaTix
{
	public class Logout : NetworkRequest
	{
		#region ATTRIBUTES
		private string _accessToken;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS

		public Logout(REST restType, string url, string accessToken, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_accessToken = accessToken;
		}
		#endregion
			
		#region OVERRIDE_FUNCTIONS
		
		protected override void Initialize()
		{
			AddField("token", _accessToken);
		}
			
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				// A server-side refusal is retried rather than reported.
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
				OnCallFailed(_restType, false);
		}
		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		#endregion
	}
}
