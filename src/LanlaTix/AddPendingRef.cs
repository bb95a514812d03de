/*
 * Sends the access token and a name string to the server as a pending referral, then turns the
 * reply into a popup. Initialize fills in the form before the base request runs, and the base
 * class then calls one of the ResponseStatus overrides. On code 0 a two-button dialog appears, and
 * both buttons report success to OnCallSucceed. The second button also takes the user to the
 * invite status panel. Every failure path except no-internet goes through FailedRequest.
 */
using UnityEngine;

using SmartLocalization;

using TALNETRO;

namespace LanlaTix
{
	public class AddPendingRef : NetworkRequest
	{
		/// <summary>
		/// Both fields are set by the constructor and read only in Initialize, so they are posted
		/// as given, null included.
		/// </summary>
		private string _accessToken;
		private string _nameAndLastNames;
		
		public AddPendingRef(REST restType, string url, string accessToken, string nameAndLastNames, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_nameAndLastNames = nameAndLastNames;
		}
		
		protected override void Initialize ()
		{
			AddField("token", _accessToken);
			AddField("nameLastNames", _nameAndLastNames);
		}
		
		protected override void ResponseStatus200()
		{
			// A 200 status alone is not success; the server's own code must also be 0.
			if (_responseCode == 0)
			{	
				var text = LanguageManager.Instance.GetTextValue("TALNETRO.Text.RefThanks");
				var buttonCheckBalance = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.CheckBalance");
				
				ForegroundManager.Instance.OpenPopup2Btn(TALNETRO.POPUP.SIMPLE_DIALOG, text, "Info", "Ok", buttonCheckBalance,
					(string type) =>
					{
						if (OnCallSucceed != null)
							OnCallSucceed(_restType, _responseData);
					},
					(string type) =>
					{
						// The success callback runs before any scene or panel change, so listeners
						// get the data while the current scene is still active.
						if (OnCallSucceed != null)
							OnCallSucceed(_restType, _responseData);

                        // Which manager holds the current scene depends on SINGLE_GAME_PLATFORM,
                        // and each branch checks only its own manager.
                        if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == TALNETRO.SCENE.MAIN) ||
                            (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == TALNETRO.SCENE.MAIN))
                        {
                            // Skipped when the invite status panel is already open, so it is not
                            // reopened over itself.
                            if (PanelManager.Instance.type != TALNETRO.PANEL.INVITE_STATUS)
                            {
                                PanelManager.Instance.OpenPanel(TALNETRO.PANEL.INVITE_STATUS);
                            }
                        }
                        else
                        {
                            // Outside the main scene, the switch names the invite status panel as
                            // its target so it opens on arrival.
                            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                                PlatformPanelManager.Instance.SwitchScene(TALNETRO.SCENE.MAIN, TALNETRO.PANEL.INVITE_STATUS);
                            else
                                SceneManager.Instance.SwitchScene(TALNETRO.SCENE.MAIN, TALNETRO.PANEL.INVITE_STATUS);
                        }
					},
					TextAnchor.UpperCenter);
			}

			else
			{
				FailedRequest();
			}
		}
		
		protected override void ResponseStatus412()
		{
			FailedRequest();
		}
		
		protected override void ResponseStatusFailed()
		{
			FailedRequest();
		}
		
		protected override void ResponseStatusNoInternet()
		{
			/* 
			 * Error Code
			 * 23 = connection error
			 */
			
			base.ResponseStatusNoInternet();
		}
		
		/// <summary>
		/// Reports failure with false, and only once the user dismisses the err_request popup.
		/// </summary>
		private void FailedRequest()
		{
			/* 
			 * Error Code
			 * 0 = err_request
			 */
			
			ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
				(string type) => {
                    if (OnCallFailed != null)
                        OnCallFailed(_restType, false);
                });
		}
	}
}
