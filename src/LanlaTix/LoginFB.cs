/*
 * Logs in through Facebook by sending the platform, the current Facebook SDK access token and,
 * when present, a guest id. Each outcome is reported to analytics as a login status of Success,
 * Failed or No Internet, except code 1 on HTTP 412. That code clears the saved credentials and
 * hands over to FacebookManager's token-expiration handling instead of raising OnCallFailed. Other
 * failures show the Facebook-failure popup, which clears the credentials and raises OnCallFailed
 * when closed.
 */
using TALNETRO;
using UnityEngine;
using UnityEngine.Analytics;

using Facebook.Unity;

namespace LanlaTix
{
	public class LoginFB : NetworkRequest
	{
		#region ATTRIBUTES
		private string _guestId;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		public LoginFB(REST restType, string url, string guestId, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_guestId = guestId;
		}
		#endregion

		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			AddField("platform", Constants.PLATFORM);
			// Reads the Facebook SDK's current token, so a Facebook session must exist before
			// Initialize runs.
			AddField("fbUserAccessToken", AccessToken.CurrentAccessToken.TokenString);
			// The "gid" field is sent only for a non-null, non-empty guest id.
			if (_guestId != null && _guestId != string.Empty)
				AddField("gid", _guestId);
		}
		
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				Analytics.CustomEvent("Facebook User Login Status",
				                      new System.Collections.Generic.Dictionary<string, object> {
					                      { "Status", "Success" }
				                      });
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				FBFailed();
			}
		}

		protected override void ResponseStatus412()
		{
			// Code 1 under HTTP 412 skips the failure popup and OnCallFailed and goes to
			// FacebookManager's token-expiration handling.
			if (_responseCode == 1)
			{
				PlayerPrefs.DeleteKey("BigTimeUserID");
				PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

				FacebookManager.Instance.FBTokenExpiration(false);
			}
			else
			{
				FBFailed();
			}
		}
		
		protected override void ResponseStatusFailed()
		{
			FBFailed();
		}
		protected override void ResponseStatusNoInternet()
		{
			PlayerPrefs.DeleteKey("BigTimeUserID");
			PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
			
			// The analytics event is sent after the base no-internet handling.
			base.ResponseStatusNoInternet();
			
			Analytics.CustomEvent("Facebook User Login Status",
				                      new System.Collections.Generic.Dictionary<string, object> {
					                      { "Status", "No Internet" }
				                      });
		}

		/// <summary>
		/// Logs the failed status before opening the popup, so it is recorded even if the popup is
		/// never closed.
		/// </summary>
		private void FBFailed()
		{
			Analytics.CustomEvent("Facebook User Login Status",
			                      new System.Collections.Generic.Dictionary<string, object> {
				                      { "Status", "Failed" }
			                      });
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.FB_FAILED, Constants.GetSpecialInfo("facebook_failed"), null, null, (data) =>
			{
				PlayerPrefs.DeleteKey("BigTimeUserID");
				PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

				if (OnCallFailed != null)
					OnCallFailed(_restType, false);		
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		#endregion
	}
}
