/*
 * Submits a referral or bonus code for the current user and maps every outcome onto a popup or a
 * callback. Initialize uses the code's last character to choose a bonus or referral event, and it
 * adds that choice, the device and the current pot to the form. The response overrides turn each
 * server result into a REF_CODE_ERROR value. RefCodeFailed then turns that value into a dialog,
 * and dismissing the dialog calls OnCallFailed. When a Facebook id was given, failures skip the
 * dialogs and go straight to OnCallFailed.
 */
using System;

using UnityEngine;

using SmartLocalization;

using TALNETRO;

namespace LanlaTix
{
	public class EnterReferralCode : NetworkRequest
	{
		/// <summary>
		/// When non-empty, this also sends RefCodeFailed down its silent path.
		/// </summary>
		private string _fbid;
		private string _refCode;
		private string _accessToken;
		
		public EnterReferralCode(REST restType, string url, string refCode, string accessToken, string fbid, bool needToken = true)
			: base(restType, url, needToken)
		{
			_fbid = fbid;
			_refCode = refCode;
			_accessToken = accessToken;
		}
		
		protected override void Initialize()
		{
			bool isBonus = false;
			
			// Null and empty codes skip the check and stay non-bonus; the code is still posted as
			// refCode.
			if (_refCode != null && _refCode != string.Empty) {
				// A code is a bonus only if its last '!' is its final character: "ABC!" gives 3 ==
				// 3 and counts, "A!B" gives 1 against 2 and does not, and a lone "!" gives 0 == 0
				// and counts.
				isBonus = _refCode.LastIndexOf('!') == (_refCode.Length - 1);	
			}

			// The fbid field is left out rather than sent empty.
			if (!string.IsNullOrEmpty(_fbid)) {
				AddField("fbid", _fbid);
			}

			AddField("refCode", _refCode);
			AddField("token", _accessToken);
			AddField("productName", "talnetro-games-32");
			
			// One flag sets both eventName and gameName, so the two always agree.
			if (isBonus) {
				AddField("eventName", "user_bonus");
				AddField("gameName", "Bonus");
			}
			else {
				AddField("eventName", "user_referral");
				AddField("gameName", "Referral");
			}
			
			AddField("deviceName", TALNETRO.Constants.OS);
			
			// A pot without an id is sent under the fixed name "void-pot" instead of a blank
			// value.
			if (TALNETRO.Pots.Instance.CurrentPot.PotId == null || TALNETRO.Pots.Instance.CurrentPot.PotId == string.Empty) {
				AddField("potName", "void-pot");
            }
			else {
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
				// Any nonzero code on a 200 is treated as an invalid code.
				RefCodeFailed(REF_CODE_ERROR.WRONG);
			}
		}
		
		protected override void ResponseStatus412()
		{
			/* 
			 * Error Code
			 * 2 = you dont have access to referral. or it is already used
			 * 3 = you cant refer your own code
			 * 4 = already used
			 */
			
			switch (_responseCode)
			{
			// Codes 2 and 4 share the already-used message; any code not listed here, 0 included,
			// falls through to BLANK.
			case 2:
				RefCodeFailed(REF_CODE_ERROR.ALREADY_USED);
				break;
				
			case 3:
				RefCodeFailed(REF_CODE_ERROR.REFER_HIMSELF);
				break;
				
			case 4:
				RefCodeFailed(REF_CODE_ERROR.ALREADY_USED);
				break;
				
			default:
				RefCodeFailed(REF_CODE_ERROR.BLANK);
				break;
			}
		}
		
		protected override void ResponseStatusFailed()
		{
			// ERROR has no case of its own in RefCodeFailed, so it reaches the default branch and
			// shows err_request.
			RefCodeFailed(REF_CODE_ERROR.ERROR);
		}
		
		protected override void ResponseStatusNoInternet()
		{
			RefCodeFailed(REF_CODE_ERROR.CONNECTION_ERROR);
		}
		
		private void RefCodeFailed(REF_CODE_ERROR code)
		{
			// With an fbid present, every error, connection loss included, ends here with false
			// and no popup.
			if (!string.IsNullOrEmpty(_fbid))
            {
                if (OnCallFailed != null)
                    OnCallFailed(_restType, false);

                return;
            }
            
			switch (code)
			{
			case REF_CODE_ERROR.BLANK:
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("ref_blank_code"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
				break;
				
			case REF_CODE_ERROR.ALREADY_USED:
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("ref_already_used"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
				break;
				
			// The only branch that passes true to OnCallFailed, and the only one that uses the
			// special no-internet popup.
			case REF_CODE_ERROR.CONNECTION_ERROR:
				ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.NO_INTERNET, TALNETRO.Constants.GetSpecialInfo("no_internet"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, true);
					});
				break;

			case REF_CODE_ERROR.REFER_HIMSELF:
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("ref_self"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
				break;
				
			case REF_CODE_ERROR.WRONG:
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("ref_invalid_code"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
				break;
				
			// Reached by REF_CODE_ERROR.ERROR and by any other value without its own case.
			default:
				ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
					(string type) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
				break;
			}
		}
	}
}
