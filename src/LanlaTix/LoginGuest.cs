/*
 * Logs in as a guest with a device identifier from NetworkCommunication and the platform name.
 * Code 0 on HTTP 200 passes the body to OnCallSucceed, while a non-zero code, a 412 or another
 * failure shows a request-error popup that raises OnCallFailed on close. Unlike the other login
 * requests, no path here clears saved credentials.
 */
using TALNETRO;
using UnityEngine;

namespace LanlaTix
{
	public class LoginGuest : NetworkRequest
	{
		#region PUBLIC_MEMBER_FUNCTIONS
		public LoginGuest(REST restType, string url, bool needToken = true)
			: base(restType, url, needToken) {}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			// The identifier comes from NetworkCommunication, so the same device should map to the
			// same guest account.
			AddField("deviceId", NetworkCommunication.Instance.GetUniqueIdentifier());
			AddField("platform", Constants.PLATFORM);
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
				LoginGuestFailed();
			}
		}

		protected override void ResponseStatus412()
		{
			LoginGuestFailed();
		}

		protected override void ResponseStatusFailed()
		{
			LoginGuestFailed();
		}

		protected override void ResponseStatusNoInternet()
		{	
			base.ResponseStatusNoInternet();
		}

		private void LoginGuestFailed()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_request"), null, null, (data) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);		
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		#endregion
	}
}
