/*
 * Posts a single "action" value taken from the constructor's issue string and passes the raw body
 * to OnCallSucceed on code 0. A non-zero code or a 412 retries the call, and other failures or no
 * internet raise OnCallFailed with no popup.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using SmartLocalization;
using TALNETRO;

namespace LanlaTix
{
	public class RestBackup : NetworkRequest
	{
		#region ATTRIBUTES
		private string _issue;
		#endregion
		
		#region PUBLIC_MEMBER_FUNCTIONS
		
		public RestBackup(REST restType, string url, string issue, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_issue = issue;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		
		protected override void Initialize()
		{
			// The issue text is sent unchanged under the "action" field name.
			AddField("action", _issue);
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
