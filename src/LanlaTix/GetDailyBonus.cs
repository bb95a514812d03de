/*
 * Claims the daily bonus with the user's token. Code 0 on HTTP 200 passes the body to
 * OnCallSucceed, and code 2 on HTTP 412 is also reported as success but with the marker text
 * "DAILY_USED" in place of the body. Other codes and failures show a problem popup that raises
 * OnCallFailed on close, and no-internet uses the base handling.
 */
using TALNETRO;
using UnityEngine;

namespace LanlaTix
{
	public class GetDailyBonus : NetworkRequest
	{
		#region ATTRIBUTES
		private string _accessToken;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		public GetDailyBonus(REST restType, string url, string accessToken, bool needToken = true)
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
				FailedRequest();
			}
		}
		protected override void ResponseStatus412()
		{
			// Listeners must check for the "DAILY_USED" marker before treating the data as a
			// server response.
			if (_responseCode == 2)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, "DAILY_USED");
			}
			else
			{
				FailedRequest();
			}
		}

		protected override void ResponseStatusFailed()
		{
			FailedRequest();
		}
		protected override void ResponseStatusNoInternet()
		{
			base.ResponseStatusNoInternet();
		}

		private void FailedRequest()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"), null, null, (arg) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		#endregion
	}
}
