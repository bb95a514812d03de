/*
 * Creates an email account from a name, last name and password, and can link a guest id. The
 * password is sent as a lowercase MD5 hex string rather than as entered. Code 0 succeeds. The
 * other 200 codes, generic failures and a lost connection remove the BigTimeUserID and
 * BigTimeUserAccessToken preferences, and the dialog paths then report false to OnCallFailed. A
 * 412 is passed to LoginEmailFailed.
 */
using System;

using UnityEngine;

using TALNETRO;

namespace LanlaTix
{
	public class RegisterEmail : NetworkRequest
	{
		private string _name;
		private string _lastName;
		private string _password;
		private string _guestId;
		
		public RegisterEmail(REST restType, string url, string name, string lastName, string password, string guestId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_name = name;
			_lastName = lastName;
			_password = password;
			_guestId = guestId;
		}
		
		protected override void Initialize ()
		{
			AddField("name", _name);
			AddField("lastName", _lastName);
			AddField("platform", TALNETRO.Constants.PLATFORM);
			
			// gid is added only when the guest id is non-empty.
			if (_guestId != null && _guestId != string.Empty)
			{
				AddField ("gid", _guestId);
			}

			// al is always sent as "1".
			AddField("al", "1");

			// The MD5Core output is lowercased so the hash is always sent in one letter case.
			AddField("pass", MD5Core.GetHashString(_password).ToLower());
		}
		
		protected override void ResponseStatus200()
		{

			if (_responseCode == 0)
			{				
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			
			else if (_responseCode == 1)
			{
			    /* 
				 * Error Code
				 * 1 = email duplicate
				 */
				
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_email_duplicate"), null, null,
				    (string type) => {
				        // The keys are removed only once the dialog is dismissed, and before
				        // OnCallFailed runs.
				        PlayerPrefs.DeleteKey("BigTimeUserID");
				        PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
						
						if (OnCallFailed != null)
							OnCallFailed (_restType, false);
				    });
			}
			
			else
			{
				// Any code other than 0 or 1 gets the special email-failure popup with the same
				// cleanup.
				ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.EMAIL_FAIL, TALNETRO.Constants.GetSpecialInfo("email_failed"), null, null,
					(string data) => {
						PlayerPrefs.DeleteKey("BigTimeUserID");
						PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

						if (OnCallFailed != null)
							OnCallFailed (_restType, false);
					});
			}
		}
		
		protected override void ResponseStatus412()
		{
			LoginEmailFailed();
		}
		
		protected override void ResponseStatusFailed()
		{
			ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.EMAIL_FAIL, TALNETRO.Constants.GetSpecialInfo("email_failed"), null, null,
				(string data) => {
					PlayerPrefs.DeleteKey("BigTimeUserID");
					PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
					
					if (OnCallFailed != null)
						OnCallFailed (_restType, false);
				});
		}
		
		/// <summary>
		/// The stored user id and token are cleared at once, before the base handling runs, not
		/// after a dialog.
		/// </summary>
		protected override void ResponseStatusNoInternet()
		{
			/* 
			 * Error Code
			 * 23 = connection error
			 */
			
			PlayerPrefs.DeleteKey("BigTimeUserID");
			PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
			
			base.ResponseStatusNoInternet();
		}
	}
}
