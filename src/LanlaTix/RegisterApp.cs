/*
 * Registers the app with the server, posting the result of GetSecret and the platform type. On
 * code 0 the response JSON is read into an AppRegistration, and its appId and token are saved in
 * PlayerPrefs before OnCallSucceed fires. Failures show a dialog chosen by key and then call
 * OnCallFailed with false. A lost connection in the load scene restarts everything instead.
 */
using UnityEngine;

using TALNETRO;

namespace LanlaTix
{
	public class RegisterApp : NetworkRequest
	{
		/// <summary>
		/// needToken defaults to false here, and a successful reply stores the app token under
		/// BigTimeAppToken.
		/// </summary>
		public RegisterApp(REST restType, string url, bool needToken = false)
			: base(restType, url, needToken) {}
		
		protected override void Initialize ()
		{
			AddField("secret", GetSecret());
			AddField("type", TALNETRO.Constants.PLATFORM);
		}
		
		protected override void ResponseStatus200()
		{
			Debug.Log ("LoginAppSucceed");
			
			if (_responseCode == 0)
			{
				// The preferences are written before OnCallSucceed, so listeners can read them at
				// once.
				AppRegistration app = Newtonsoft.Json.JsonConvert.DeserializeObject<AppRegistration>(_responseData); 
				PlayerPrefs.SetString("BigTimeAppID", app.appId);
				PlayerPrefs.SetString("BigTimeAppToken", app.token);

				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			
			else
			{
				FailedLoginApp("err_request");
			}
		}
		
		protected override void ResponseStatus412()
		{
			FailedLoginApp("err_request");
		}
		
		protected override void ResponseStatusFailed()
		{
			// Only this path uses err_problem; 412 and nonzero codes use err_request.
			FailedLoginApp("err_problem");
		}
		
		protected override void ResponseStatusNoInternet()
		{
			/* 
			 * Error Code
			 * 23 = connection error
			 */
			
			if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == TALNETRO.SCENE.LOAD) ||
				(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == TALNETRO.SCENE.LOAD))
			{
				// In the load scene a lost connection restarts with false instead of running the
				// base handling.
				TALNETRO.NetworkCommunication.Instance.DestroyAllObjectsAndReStart(false);
			}
			else
			{
				base.ResponseStatusNoInternet();
			}
		}
		
		private void FailedLoginApp(string dialogKey)
		{
			/* 
			 * Error Code
			 * 0 = give custom dialog
			 */
			
			ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetInfo(dialogKey), null, null,
				(string type) => {
					if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == TALNETRO.SCENE.MAIN) ||
						(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == TALNETRO.SCENE.MAIN))
					{
						// The login choice panel is reopened only when it was the last panel or
						// the start panel is showing.
						if (PanelManager.Instance.lastType == TALNETRO.PANEL.LOGIN_CHOICE || PanelManager.Instance.type == PANEL.START)
						{
							PanelManager.Instance.OpenPanel(TALNETRO.PANEL.LOGIN_CHOICE);
						}
					}

					if (OnCallFailed != null)
						OnCallFailed (_restType, false);
				});
		}
	}
}
