/*
 * Starts a user-info session with version, platform and flag fields, an optional event type, and a
 * record of earlier failed attempts. Failed and no-internet outcomes append the current UTC hour
 * stamp to the BigTimeLikeTALNETRO pref. The next request sends that list as ac, and a code 0
 * reply deletes it, so the record survives until a start succeeds.
 */
using UnityEngine;
using UnityEngine.Networking;
using TALNETRO;

namespace LanlaTix
{
	public class GetUserInfoStart : NetworkRequest
	{
		private string _eventType;

		private string _accessToken;

		public GetUserInfoStart(TALNETRO.REST restType, string url, string eventType, string accessToken, bool needToken = true)
			: base(restType, url, needToken)
		{
			_eventType = eventType;
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("cv", "0");
			AddField("version", "3.0.9");
			AddField("platform", TALNETRO.Constants.PLATFORM);
			AddField("referral", "1");
			AddField("dd", "1");
			AddField("ddrinsec", "1");
			// An event type of "-1" means no eventType field is sent.
			if (_eventType != "-1")
			{
				AddField("eventType", _eventType);
			}
			string @string = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
			if (@string != string.Empty)
			{
				AddField("ac", @string);
			}
			AddField("token", _accessToken);
			AddField("ci", "1");
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				PlayerPrefs.DeleteKey("BigTimeLikeTALNETRO");
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			RetryCall();
		}

		protected override void ResponseStatusFailed()
		{
			Failed();
		}

		protected override void ResponseStatusNoInternet()
		{
			Failed();
		}

		private void Failed()
		{
			// Stamps are joined with "|", and a stamp already in the string is not added twice.
			// For example, "472" becomes "472|473" after a failure in hour 473, and stays that way
			// if the call fails again in the same hour.
			long uTCTimeStampOnlyHour = Utilities.GetUTCTimeStampOnlyHour();
			string text = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
			if (text != string.Empty)
			{
				string value = uTCTimeStampOnlyHour.ToString();
				if (text.IndexOf(value) == -1)
				{
					text = text + "|" + value;
				}
			}
			else
			{
				text = uTCTimeStampOnlyHour.ToString();
			}
			PlayerPrefs.SetString("BigTimeLikeTALNETRO", text);
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}
	}
}
