/*
 * Sends the user's acceptance of the terms, with an optional birth date, and turns the server's
 * answer into local state and UI. The NetworkRequest base calls Initialize to fill the form
 * fields, then one of the ResponseStatus handlers for the HTTP outcome, with _responseCode holding
 * the server's own result code inside that outcome. Success stores the agreement flag, runs the
 * first-time tutorial check and reports the user's age to analytics. The failure paths shown clear
 * the saved user id and access token before raising OnCallFailed, some only after the user
 * dismisses a popup.
 */
using TALNETRO;
using System;
using UnityEngine;
using SmartLocalization;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.Linq;

namespace LanlaTix
{
	public class AgreementRest : NetworkRequest
	{
		#region ATTRIBUTES
		private string _accessToken;
		private string _birthday;
		#endregion
		
		#region PUBLIC_MEMBER_FUNCTIONS
		public AgreementRest(REST restType, string url, string accessToken, string birthday, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_birthday = birthday;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			AddField("token", _accessToken);
			// The birth date field is left out only when _birthday is exactly the empty string.
			if (_birthday != string.Empty)
				AddField("birthDate", _birthday);
			AddField("termsFlag", "1");
		}
		
		protected override void ResponseStatus200()
		{
			// An HTTP 200 still carries a server result code; only 0 counts as an accepted
			// agreement.
			if (_responseCode == 0)
			{
				PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
				Constants.IS_SEND_CACHE_DATA = false;

				// The build flag picks which manager runs the tutorial check.
				if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
				{
					PlatformPanelManager.Instance.CheckFirstTimeTutorial();
				}
				else
				{
					SceneManager.Instance.CheckFirstTimeTutorial();
				}
				
				int age = 0;
				// The year is the text before the first dash, so "1990-05-12" gives "1990"; a null
				// or empty birthday gives an empty string, so TryParse fails and no age event is
				// sent.
				string birthdayYear = string.IsNullOrEmpty(_birthday) ? string.Empty : _birthday.Split('-').First();
				int currentYear = DateTime.Now.Year;
				int birthYear;
				if (int.TryParse(birthdayYear, out birthYear))
				{
					// Age is the plain difference of years, so a birthday later in the current
					// year still counts the full difference.
					age = currentYear - birthYear;

					Analytics.CustomEvent("Verify Age", new Dictionary<string, object> {
						{ "Age", age }
					});
				}
				
				// Listeners run after the agreement flag is already stored.
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				PlayerPrefs.DeleteKey("BigTimeUserID");
				PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
				
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}
		
		protected override void ResponseStatus412()
		{		
			// Within HTTP 412, codes 1 and 2 both mean a birthday failure, 4 is the age limit, and
			// any other code gets a generic problem popup.
			switch (_responseCode) 
			{
				case 1:
				{
					BirthdayFailed();
					break;
				}
				case 2:
				{
					BirthdayFailed();
					break;
				}
				case 4:
				{										
					string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.AgeLimit");
					
					// Credential cleanup, the login choice panel and OnCallFailed all wait until
					// the user presses the popup's single button.
					ForegroundManager.Instance.OpenPopup1Btn(TALNETRO.POPUP.SIMPLE_DIALOG, message, "Info", "Ok", (a) =>
					{
						PlayerPrefs.DeleteKey("BigTimeUserID");
						PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
						
						PanelManager.Instance.OpenPanel(TALNETRO.PANEL.LOGIN_CHOICE);
						
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					}, TextAnchor.UpperCenter);
					
					break;
				}
				default: 
				{
					ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"), null, null, (a) =>
					{
						PlayerPrefs.DeleteKey("BigTimeUserID");
						PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
					
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
					break;
				}
			}
		}
		
		/// <summary>
		/// Other failed HTTP outcomes reuse the birthday-failure popup and its cleanup.
		/// </summary>
		protected override void ResponseStatusFailed()
		{
			BirthdayFailed();
		}
		
		protected override void ResponseStatusNoInternet()
		{
			base.ResponseStatusNoInternet();
		}
		
		private void BirthdayFailed()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("birthday_failed"), null, null, (a) =>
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
