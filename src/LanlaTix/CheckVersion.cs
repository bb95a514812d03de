/*
 * Checks the app version for this product and platform and drives update prompts from the reply.
 * Every 200 reply first stores an encrypted "0" under the ttup pref. Code 1 offers an optional
 * update: its first callback continues as success, and its second resets all data and opens the
 * store. A 412 with code 2 stores an encrypted "1.0.1" instead and shows a required-update popup
 * that leads only to the store.
 */
using UnityEngine;
using UnityEngine.Networking;
using TALNETRO;

namespace LanlaTix
{
	public class CheckVersion : NetworkRequest
	{
		public CheckVersion(TALNETRO.REST restType, string url, bool needToken = true)
			: base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("productName", "talnetro-games-32");
			AddField("platform", TALNETRO.Constants.PLATFORM);
		}

		protected override void ResponseStatus200()
		{
			// The pref is written before the code is checked, so it is reset even when the call
			// then retries.
			string value = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", "0");
			PlayerPrefs.SetString("ttup", value);
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else if (_responseCode == 1)
			{
				TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.VERSION_AVAILABLE, TALNETRO.Constants.GetSpecialInfo("version_available"), null, null, (string data) => {
                    if (OnCallSucceed != null)
                    {
                        OnCallSucceed(_restType, _responseData);
                    }
                }, delegate (string data) {
                    TALNETRO.NetworkCommunication.Instance.ResetAllData(true);
                    TALNETRO.OpenAppStore.Open("APP_STORE_ID", "com.example.app");
                });
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			if (_responseCode == 2)
			{
				TALNETRO.PlatformDebugConsole.Print("ResponseStatus412 Setting to 1.0.1", false);
				string value = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", "1.0.1");
				PlayerPrefs.SetString("ttup", value);
				TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.VERSION_NEED, TALNETRO.Constants.GetSpecialInfo("version_need"), null, null, delegate (string data) {
                    TALNETRO.NetworkCommunication.Instance.ResetAllData(true);
                    TALNETRO.OpenAppStore.Open("APP_STORE_ID", "com.example.app");
                });
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatusFailed()
		{
			// Generic failures retry here instead of calling OnCallFailed; only the no-internet
			// path reports failure.
			RetryCall();
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}
	}
}
