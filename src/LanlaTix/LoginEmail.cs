/*
 * Logs in with an email account, sending the password only as a lowercased MD5 hash plus a
 * "secure" flag. Code 0 on HTTP 200 passes the body to OnCallSucceed. A non-zero code or a failed
 * request opens the email-failure popup, which clears the saved user id and access token and
 * raises OnCallFailed when closed; no internet clears them at once and then defers to the base
 * class.
 */
using TALNETRO;
using UnityEngine;

namespace LanlaTix
{
	public partial class LoginEmail : NetworkRequest
	{
		#region ATTRIBUTES
		private string _password;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		public LoginEmail(REST restType, string url, string password, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_password = password;
		}
		#endregion

		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			// Only the hash is sent; the plain password stays in the field and never goes into the
			// form.
			AddField("password", MD5Core.GetHashString(_password).ToLower());
			AddField("secure", "1");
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
				// Cleanup and OnCallFailed wait for the popup's close callback, so the saved
				// credentials stay in place while it is shown.
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null, (data) =>
				{
					PlayerPrefs.DeleteKey("BigTimeUserID");
					PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

					if (OnCallFailed != null)
						OnCallFailed(_restType, false);		
				}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
			}
		}

		protected override void ResponseStatus412()
		{
			LoginEmailFailed();
		}

		protected override void ResponseStatusFailed()
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null, (data) =>
			{
				PlayerPrefs.DeleteKey("BigTimeUserID");
				PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

				if (OnCallFailed != null)
					OnCallFailed(_restType, false);		
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}

		/// <summary>
		/// The stored credentials are removed before the base no-internet handling runs.
		/// </summary>
		protected override void ResponseStatusNoInternet()
		{	
			PlayerPrefs.DeleteKey("BigTimeUserID");
			PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
			
			base.ResponseStatusNoInternet();
		}
		#endregion
	}
}
