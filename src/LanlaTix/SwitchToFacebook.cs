/*
 * Links the current email account to Facebook. It sends the email, the access token, and the
 * Facebook SDK's current user id and token string. Code 0 reports success, and a 412 with code 1
 * hands the expired token to FacebookManager without firing a callback here. Every other failure
 * goes through FailedRequest, which picks a message by response code and calls OnCallFailed with
 * false after the dialog closes.
 */
using UnityEngine;

namespace LanlaTix
{
    public class SwitchToFacebook : NetworkRequest
    {
        private string _email;
        private string _accessToken;

        public SwitchToFacebook(TALNETRO.REST restType, string url, string email, string accessToken, bool needToken = true)
            : base(restType, url, needToken)
        {
            _email = email;
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            AddField("email", _email);
            AddField("token", _accessToken);
            // CurrentAccessToken is read when the form is built, so a Facebook login must already
            // be in place when the request starts.
            AddField("facebookId", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            AddField("fbUserAccessToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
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
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            /* 
             * Error Code
             * 1 = access token expired
             */

            if (_responseCode == 1)
            {
                // true is passed to FBTokenExpiration; neither OnCallSucceed nor OnCallFailed is
                // called on this path.
                TALNETRO.FacebookManager.Instance.FBTokenExpiration(true);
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
            base.ResponseStatusNoInternet();
        }

        private void FailedRequest()
        {
            /* 
             * Error Code
             * 7 = err_facebook_already_existed
             * other = err_problem
             */

            int responseCode = _responseCode;

            // Only code 7 has its own message; any other code, whichever path led here, shows
            // err_problem.
            switch (responseCode)
            {
                case 7:
                    TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_facebook_already_existed"), null, null,
                        (string data) =>
                        {
                            if (OnCallFailed != null)
                                OnCallFailed(_restType, false);

                            return;
                        });
                    break;
                default:
                    TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_problem"), null, null,
                        (string data) =>
                        {
                            if (OnCallFailed != null)
                                OnCallFailed(_restType, false);

                            return;
                        });
                    break;
            }
        }
    }
}
