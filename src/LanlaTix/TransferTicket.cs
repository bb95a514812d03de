/*
 * Transfers an amount of tickets for the user and signs the request with an MD5 key. Initialize
 * builds that key from the user id, salt, product name, the inherited _appId and the amount, so
 * the posted amount and the hashed amount come from the same string. Code 0 succeeds and all other
 * results show err_problem. A lost connection shows the no-internet popup instead. Every failure
 * calls OnCallFailed with false after its dialog is dismissed.
 */
namespace LanlaTix
{
    public class TransferTicket : NetworkRequest
    {
        private string _accessToken;
        /// <summary>
        /// Kept as a string, so the text that is posted is also the text hashed into the key.
        /// </summary>
        private string _amount;
        private string _md5Salt;
        private string _userId;

        public TransferTicket(TALNETRO.REST restType, string url, string accessToken, string md5Salt, string userId, string amount, bool needToken = true)
            : base(restType, url, needToken)
        {
            _accessToken = accessToken;
            _md5Salt = md5Salt;
            _userId = userId;
            _amount = amount;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
            AddField("amount", _amount);
            // The parts are joined with no separators and the hex digest is lowercased; for
            // example, user "12", salt "s" and amount "5" hash "12s", then the product name, then
            // _appId, then "5".
            string key = MD5Core.GetHashString(_userId + _md5Salt + "talnetro-games-32" + _appId + _amount).ToLower();
            AddField("key", key);
            AddField("productName", "talnetro-games-32");
            AddField("platform", TALNETRO.Constants.PLATFORM);

            // A null or empty pot id is sent as "void-pot".
            if (TALNETRO.Pots.Instance.CurrentPot.PotId == null || TALNETRO.Pots.Instance.CurrentPot.PotId == string.Empty)
            {
                AddField("potName", "void-pot");
            }
            else
            {
                AddField("potName", TALNETRO.Pots.Instance.CurrentPot.PotId);
            }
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
                Failed();
            }
        }

        protected override void ResponseStatus412()
        {
            Failed();
        }

        protected override void ResponseStatusFailed()
        {
            Failed();
        }

        protected override void ResponseStatusNoInternet()
        {
            // Passes false even for a lost connection, unlike EnterReferralCode's connection
            // branch.
            TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.NO_INTERNET, TALNETRO.Constants.GetSpecialInfo("no_internet"), null, null,
                (string type) =>
                {
                    if (OnCallFailed != null)
                        OnCallFailed(_restType, false);
                });
        }

        private void Failed()
        {
            /* 
             * Error Code
             * 0 = err_problem
             */

            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_problem"), null, null,
                (string data) =>
                {
                    if (OnCallFailed != null)
                        OnCallFailed(_restType, false);

                    return;
                });
        }
    }
}
