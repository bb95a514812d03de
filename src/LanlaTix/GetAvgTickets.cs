/*
 * Fetches the average ticket value for the current pot and stores it, rounded, in
 * Pots.Instance.AvgTicket before raising OnCallSucceed. A non-zero code or a 412 retries the same
 * call, while other failures and no internet raise OnCallFailed.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using SmartLocalization;
using TALNETRO;

namespace LanlaTix
{
	public class GetAvgTickets : NetworkRequest
	{
		#region PUBLIC_MEMBER_FUNCTIONS

		public GetAvgTickets(REST restType, string url, bool needToken = true)
			: base(restType, url, needToken) {}
		#endregion
			
		#region OVERRIDE_FUNCTIONS
		
		protected override void Initialize()
		{
			// A null or empty pot id is sent as the fixed placeholder name "void-pot" so the field
			// is always present.
			if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
				AddField("potName", "void-pot");
			else
				AddField("potName", Pots.Instance.CurrentPot.PotId);
		}
			
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				// The body is read as an invariant-culture float and rounded, so "12.6" becomes
				// 13; a body that is not a number throws here.
				long avgTicks = Mathf.RoundToInt(float.Parse(_responseData, System.Globalization.CultureInfo.InvariantCulture));
				Pots.Instance.AvgTicket = avgTicks;

				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				// A non-zero result code retries instead of failing.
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
