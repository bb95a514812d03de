/*
 * Asks the server to move an amount into the user's bank, signing the form with an MD5 key built
 * from the event name, a salt, the user id, the game name and the plain amount. The amount comes
 * in encrypted and is decrypted in Initialize, so the same plain text is both sent and hashed.
 * Only HTTP 200 with result code 0 raises OnCallSucceed; a non-zero code, a 412 or another failure
 * shows an error popup whose dismissal raises OnCallFailed, while no-internet is left to the base
 * class.
 */
using TALNETRO;
using UnityEngine;

using System;

namespace LanlaTix
{
	public class BankDeposit : NetworkRequest
	{
		#region ATTRIBUTES
		private string _md5Salt;
		private string _userId;
		private string _amount;
		private string _userToken;
		#endregion

		public BankDeposit(REST restType, string url, string amount, string md5Salt, string userId, string userToken, bool needToken = true)
			: base(restType, url, needToken)
		{
			_amount = amount;
			_md5Salt = md5Salt;
			_userId = userId;
			_userToken = userToken;
		}

		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			// The decrypted long is turned back into text so the value sent in "amount" and the
			// value hashed into "key" are identical.
			string amount = Encryption.DecryptLong("<encryption-key>", "<encryption-salt>", _amount).ToString();
			// The server must rebuild this key from the same pieces in the same order, so changing
			// the order, a literal or the casing makes the key mismatch.
			string key = MD5Core.GetHashString("Bank_Deposit" + _md5Salt + _userId + "Bank" + amount).ToLower();

			AddField("token", _userToken);
			AddField("amount", amount);
			AddField("eventName", "Bank_Deposit");
			AddField("productName", "talnetro-games-32");
			AddField("gameName", "Bank");
			AddField("deviceName", TALNETRO.Constants.OS);
			AddField("key", key);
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
				BankFailed();
			}
		}

		protected override void ResponseStatus412()
		{		
			BankFailed();
		}

		protected override void ResponseStatusFailed()
		{
			BankFailed();
		}

		/// <summary>
		/// The popup has no button count (BUTTON_NUM.NONE); OnCallFailed is raised only from its
		/// close callback.
		/// </summary>
		private void BankFailed()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_request"), null, null, (a) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		#endregion
	}
}
