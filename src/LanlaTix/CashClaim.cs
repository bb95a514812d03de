/*
 * Submits a cash claim for an amount to a cash email address, signed with an MD5 key over the user
 * id, salt, product name, email and amount. Only HTTP 200 with result code 0 raises OnCallSucceed.
 * A non-zero code, a 412, another failure or no internet all raise OnCallFailed at once, with no
 * popup, leaving any message to the listener.
 */
using TALNETRO;
using System;

namespace LanlaTix
{
	public class CashClaim : NetworkRequest
	{
		#region ATTRIBUTES
		private string _accessToken;
		private string _cashemail;
		private string _amount;

		private string _md5Salt;
		private string _userId;
		
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		public CashClaim(REST restType, string url, string accessToken, string cashEmail, string md5Salt, string userId, string amount, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_md5Salt = md5Salt;
			_userId = userId;
			_cashemail = cashEmail;
			_amount = amount;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			AddField("token", _accessToken);
			AddField("cashemail", _cashemail);
			AddField("amount", _amount);

			// The hash order here differs from the bank requests: user id first, then salt,
			// product name, email and amount, all as passed in without decryption.
			string key = MD5Core.GetHashString(_userId + _md5Salt + "talnetro-games-32" + _cashemail + _amount).ToLower();
			AddField("key", key);
			AddField("productName", "talnetro-games-32");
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
		/// <summary>
		/// No-internet is overridden too, so the base class's handling never runs for this request.
		/// </summary>
		protected override void ResponseStatusNoInternet()
		{
			Failed();
		}

		private void Failed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
		#endregion
	}
}
