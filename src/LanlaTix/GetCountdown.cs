/*
 * Requests a countdown value with no form fields and passes the raw response body to
 * OnCallSucceed. A non-zero code or a 412 retries, and other failures or no internet raise
 * OnCallFailed.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using SmartLocalization;
using TALNETRO;

namespace LanlaTix
{
	public class GetCountdown : NetworkRequest
	{
		#region PUBLIC_MEMBER_FUNCTIONS

		public GetCountdown(REST restType, string url, bool needToken = true)
			: base(restType, url, needToken) {}
		#endregion
			
		#region OVERRIDE_FUNCTIONS
		
		/// <summary>
		/// Nothing is added; the URL alone identifies the request.
		/// </summary>
		protected override void Initialize()
		{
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
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			RetryCall();
		}
			
		protected override void ResponseStatusFailed()
		{
			// This request passes true as the second argument, where most others here pass false.
			if (OnCallFailed != null)
				OnCallFailed(_restType, true);
		}
		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, true);
		}

		#endregion
	}
}
