/*
 * Asks the server to send a password reset to an email address and shows a popup for each outcome.
 * Success shows a confirmation and raises OnCallSucceed only when the user closes it. Code 6 on
 * HTTP 412 says the email belongs to a Facebook account, other codes and failures say the email
 * was not found, and no internet shows a no-internet popup; each of these raises OnCallFailed on
 * close. The base no-internet handling is replaced, not called.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;
using SmartLocalization;
using TALNETRO;

namespace LanlaTix
{
	public class ResetPassword : NetworkRequest
	{
		#region ATTRIBUTES
		private string _resetEmail;
		#endregion
		
		#region PUBLIC_MEMBER_FUNCTIONS
		
		public ResetPassword(REST restType, string url, string resetEmail, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_resetEmail = resetEmail;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		
		protected override void Initialize()
		{
			AddField("email", _resetEmail);
		}
		
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				// OnCallSucceed is raised from the popup callback, so listeners run only after the
				// user dismisses the confirmation.
				ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("success_reset_pass"), null, null, (type) =>
				{
					if (OnCallSucceed != null)
						OnCallSucceed(_restType, _responseData);
				}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
			}
			else
			{
				FailedRequest();
			}
		}
		
		protected override void ResponseStatus412()
		{
			// Code 6 gets its own message; every other 412 code falls into the generic not-found
			// popup.
			if (_responseCode == 6)
			{
				ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_used_by_facebook"), null, null, (type) =>
				{
					if (OnCallFailed != null)
						OnCallFailed(_restType, false);
				}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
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
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (type) =>
			{
				if (OnCallFailed != null)
						OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		
		/// <summary>
		/// Shared by a non-zero code on HTTP 200, non-6 codes on 412, and failed requests.
		/// </summary>
		private void FailedRequest()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_cant_find_email"), null, null, (type) =>
			{
				if (OnCallFailed != null)
						OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}

		#endregion
	}
}
