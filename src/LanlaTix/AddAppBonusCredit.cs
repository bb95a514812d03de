/*
 * Builds a signed form request that redeems a bonus credit for an event and game, then maps the
 * server's reply onto the inherited OnCallSucceed and OnCallFailed callbacks. The constructor only
 * stores values. Initialize reads the current pot from TALNETRO.Pots at send time, so the pot in
 * effect then decides both the potName field and the key hash. Codes 7, 8 and 9 show a dialog and
 * report failure from its callback, while any other nonzero code also clears queued offline
 * credits.
 */
using UnityEngine;

namespace LanlaTix
{
	public class AddAppBonusCredit : NetworkRequest
	{
		private string _accessToken;

		private string _eventId;

		private string _md5Salt;

		private string _userId;

		private string _num;

		private string _gameId;

		private string _code;

		private string _slots;

		public AddAppBonusCredit(TALNETRO.REST restType, string url, string accessToken, string eventId, string md5Salt, string userId, string num, string gameId, string code = "", bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_eventId = eventId;
			_md5Salt = md5Salt;
			_userId = userId;
			_num = num;
			_gameId = gameId;
			_code = code;
			_slots = string.Empty;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			string text = string.Empty;
			// The key is the lowercased MD5 of eventId, salt, userId, pot id and num joined with
			// no separators; with no pot id a literal underscore takes the pot id's place.
			// Example: event "e1", user "u5", num "3" and no pot hash "e1" + salt + "u5_3".
			text = ((!(TALNETRO.Pots.Instance.CurrentPot.PotId == null) && !(TALNETRO.Pots.Instance.CurrentPot.PotId == string.Empty)) ? MD5Core.GetHashString(_eventId + _md5Salt + _userId + TALNETRO.Pots.Instance.CurrentPot.PotId + _num).ToLower() : MD5Core.GetHashString(_eventId + _md5Salt + _userId + "_" + _num).ToLower());
			int specialEvent = TALNETRO.NetworkCommunication.Instance.GetSpecialEvent(_eventId);
			AddField("num", _num);
			AddField("special", specialEvent.ToString());
			AddField("manual", "0");
			AddField("eventName", _eventId);
			AddField("productName", "talnetro-games-32");
			AddField("gameName", _gameId);
			AddField("deviceName", TALNETRO.Constants.OS);
			// Null and empty pot ids both send void-pot, matching the underscore branch of the
			// key.
			if (TALNETRO.Pots.Instance.CurrentPot.PotId == null || TALNETRO.Pots.Instance.CurrentPot.PotId == string.Empty)
			{
				AddField("potName", "void-pot");
			}
			else
			{
				AddField("potName", TALNETRO.Pots.Instance.CurrentPot.PotId);
			}
			AddField("key", text);
			AddField("method", "1");
			if (_code != null && _code != string.Empty)
			{
				AddField("code", _code);
			}
			if (_slots != null && _slots != string.Empty)
			{
				AddField("slots", _slots);
			}
		}

		protected override void ResponseStatus200()
		{
			Debug.Log(" AddAppBonusCredit _responseCode " + _responseCode);
			switch (_responseCode)
			{
			case 0:
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
				break;
			case 7:
				// OnCallFailed runs only when the popup invokes its callback, so the caller is not
				// told of the failure while the dialog is open.
				TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("bonus_invalid_code"), null, null, (string type) => {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
				break;
			case 8:
				TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("bonus_already_used"), null, null, (string type) => {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
				break;
			case 9:
				TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("bonus_expired"), null, null, (string type) => {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
				break;
			default:
				// Any nonzero code besides 7, 8 and 9 drops the queued offline credits and
				// persists the cache before reporting failure.
				TALNETRO.OfflineCache.Instance.Data.QueueCredits = null;
				TALNETRO.OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
				if (OnCallFailed != null)
				{
					OnCallFailed(_restType, false);
				}
				break;
			}
		}

		protected override void ResponseStatus412()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatusNoInternet()
		{
			// This is the only path in this class that passes true as the second OnCallFailed
			// argument.
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}
	}
}
