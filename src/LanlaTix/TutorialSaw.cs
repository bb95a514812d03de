/*
 * Tells the server that the tutorial was viewed. Only a code-0 reply sets
 * PlayerProfile.IsTutorialViewed and fires OnCallSucceed. Nonzero codes and 412 call RetryCall,
 * while generic failures and a lost connection call OnCallFailed with false and show no dialog.
 */
using UnityEngine;

namespace LanlaTix
{
    public class TutorialSaw : NetworkRequest
    {
        private string _accessToken;

        public TutorialSaw(TALNETRO.REST restType, string url, string accessToken, bool needToken = true)
            : base(restType, url, needToken)
        {
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                // Set before the callback, so listeners already see it as true.
                TALNETRO.PlayerProfile.IsTutorialViewed = true;

                if (OnCallSucceed != null)
                    OnCallSucceed(_restType, _responseData);
            }
            else
            {
                // A nonzero code is retried rather than reported, the same as a 412 reply.
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }
    }
}
