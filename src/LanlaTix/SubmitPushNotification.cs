/*
 * Registers the device for push notifications by sending the platform, device identifier, user
 * token and the notification token held in PlayerProfile. A non-zero code or a 412 retries the
 * call, and other failures or no internet raise OnCallFailed with no popup.
 */
using TALNETRO;
using UnityEngine;

namespace LanlaTix
{
	public class SubmitPushNotification : NetworkRequest
	{
		#region ATTRIBUTES
		private string _accessToken;
		#endregion
		
		#region PUBLIC_MEMBER_FUNCTIONS
		public SubmitPushNotification(REST restType, string url, string accessToken, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			AddField("platform", Constants.PLATFORM);
			AddField("deviceId", NetworkCommunication.Instance.GetUniqueIdentifier());
			AddField("token", _accessToken);
			// The notification token is read from PlayerProfile at send time, so it must be set
			// before this request is initialized.
			AddField("notificationToken", PlayerProfile.notificationString);

			// The device id and notification token are written to the Unity log each time the form
			// is built.
			UnityEngine.Debug.Log("deviceId = " + NetworkCommunication.Instance.GetUniqueIdentifier());
			UnityEngine.Debug.Log("notificationToken" + PlayerProfile.notificationString);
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
		#endregion
	}
}
