/*
 * Checks the product against the server and handles version results. Every 200 reply first stores
 * an encrypted "0" under the ttup preference, and a 412 with code 2 stores an encrypted "1.0.1"
 * instead, so the stored value follows the last such reply. Code 0 succeeds at once, and code 1
 * offers an optional update whose first button still goes on to success. Code 2 under 412 shows a
 * required-update popup. Other codes and generic failures call RetryCall, while a lost connection
 * reports false.
 */
using UnityEngine;

using TALNETRO;

namespace LanlaTix
{
    public class GetProductInfo : NetworkRequest
    {
        public GetProductInfo(REST restType, string url, bool needToken = true) : base(restType, url, needToken) { }

        protected override void Initialize()
        {
            AddField("productName", "talnetro-games-32");
            AddField("platform", TALNETRO.Constants.PLATFORM);
          
        }

        protected override void ResponseStatus200()
        {
            // Written before the code is checked, so it is overwritten even when the reply ends in
            // a retry.
            var ttup = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", "0");
            PlayerPrefs.SetString("ttup", ttup);

            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                    OnCallSucceed(_restType, _responseData);
            }

            else if (_responseCode == 1)
            {
                // The first button goes on as a success; the second resets all data with true and
                // opens the store page, firing no callback.
                ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.VERSION_AVAILABLE, TALNETRO.Constants.GetSpecialInfo("version_available"),
                    null, null,
                    (string data) =>
                    {
                        if (OnCallSucceed != null)
                            OnCallSucceed(_restType, _responseData);
                    }, (string data) =>
                    {
                        TALNETRO.NetworkCommunication.Instance.ResetAllData(true);
                        TALNETRO.OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "com.winrgames.wackywarp");
                    });
                }



            else
            {
                // Any code other than 0 or 1 repeats the request instead of failing.
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            // Only code 2 is handled here; every other 412 code retries.
            if (_responseCode == 2)
            {
                PlatformDebugConsole.Print("ResponseStatus412 Setting to 1.0.1", false);

                var ttup = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", "1.0.1");
                PlayerPrefs.SetString("ttup", ttup);

                ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.VERSION_NEED, TALNETRO.Constants.GetSpecialInfo("version_need"), null, null,
                    (string data) =>
                    {
                        // Data is reset only while still in the load scene; elsewhere the store
                        // page opens without a reset.
                        if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == TALNETRO.SCENE.LOAD) ||
                            (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == TALNETRO.SCENE.LOAD))
                        {
                            TALNETRO.NetworkCommunication.Instance.ResetAllData(true);
                        }
                        TALNETRO.OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "com.winrgames.wackywarp");
                    });
            }
            else
            {
                RetryCall();
            }

        }
        protected override void ResponseStatusFailed()
        {
            RetryCall();
        }

        /// <summary>
        /// Unlike the other failures, no retry happens here.
        /// </summary>
        protected override void ResponseStatusNoInternet()
        {
            /* 
             * Error Code
             * 23 = connection error
             */
           
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }
    }
}
