/*
 * Asks the server whether a bonus can be claimed for an event, sending only the token, the event
 * name, its special-event value and the product name. Code 0 passes the reply to OnCallSucceed,
 * code 8 shows the already-used dialog and fails from its callback, and every other outcome fails
 * at once.
 */
using UnityEngine;

namespace LanlaTix
{
	public class CheckBonusCredit : NetworkRequest
	{
		private string _accessToken;

		private string _eventId;

		private string _md5Salt;

		public CheckBonusCredit(TALNETRO.REST restType, string url, string accessToken, string eventId, string userId, string gameId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_eventId = eventId;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			// GetSpecialEvent maps the event id to an integer, which is sent as text in the
			// special field.
			int specialEvent = TALNETRO.NetworkCommunication.Instance.GetSpecialEvent(_eventId);
			AddField("special", specialEvent.ToString());
			AddField("eventName", _eventId);
			AddField("productName", "talnetro-games-32");
		}

		protected override void ResponseStatus200()
		{
			TALNETRO.PlatformDebugConsole.Print(" CheckBonusCredit _responseCode " + _responseCode, false);
			switch (_responseCode)
			{
			case 0:
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
				break;
			case 8:
				TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("bonus_already_used"), null, null, (string type) => {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
				break;
			default:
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
			if (OnCallFailed != null)
			{
				// No-internet is the one path here that passes true to OnCallFailed.
				OnCallFailed(_restType, true);
			}
		}
	}
}
