using System;
using System.Collections;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Base of the platform's REST calls. A subclass fills the form in Initialize and handles the
	/// server's answer in the ResponseStatus* steps; Send posts the form to the url as a coroutine
	/// in the player loop. The answer body is {"code": N, "data": ...}: code goes to _responseCode,
	/// data to _responseData as text (a JSON object or array as its JSON text).
	/// HTTP 200 → ResponseStatus200, 412 → ResponseStatus412, any other status → ResponseStatusFailed,
	/// no connection → ResponseStatusNoInternet. Every outcome sets NetworkCommunication.isOnline.
	/// With needToken the app token that RegisterApp stored goes with the form as the field "appToken".
	/// </summary>
	public abstract class NetworkRequest
	{
		#region ATTRIBUTES
		/// <summary>How many times RetryCall sends the request again before it reports the failure.</summary>
		private const int MAX_RETRIES = 3;

		private static NetworkRunner _runner;

		protected REST _restType;
		protected string _appId;
		protected int _responseCode;
		protected string _responseData;

		public Action<REST, string> OnCallSucceed;
		public Action<REST, bool> OnCallFailed;

		private string _url;
		private bool _needToken;
		private WWWForm _form;
		private int _retries;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		protected NetworkRequest(REST restType, string url, bool needToken)
		{
			_restType = restType;
			_url = url;
			_needToken = needToken;
			_appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
		}

		/// <summary>
		/// Builds the form (once) and starts the request; the answer's step runs in a later frame.
		/// </summary>
		public void Send()
		{
			if (_form == null)
			{
				_form = new WWWForm();
				Initialize();
				if (_needToken)
					AddField("appToken", PlayerPrefs.GetString("BigTimeAppToken", string.Empty));
			}
			Runner.StartCoroutine(Call());
		}
		#endregion

		#region OVERRIDE_FUNCTIONS
		protected abstract void Initialize();

		protected abstract void ResponseStatus200();

		protected abstract void ResponseStatus412();

		protected abstract void ResponseStatusFailed();

		protected virtual void ResponseStatusNoInternet()
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (type) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, true);
			});
		}
		#endregion

		#region PROTECTED_MEMBER_FUNCTIONS
		protected void AddField(string key, string value)
		{
			_form.AddField(key, value);
		}

		/// <summary>
		/// Sends the same form again, at most MAX_RETRIES times; after that reports OnCallFailed(_restType, false).
		/// </summary>
		protected void RetryCall()
		{
			if (_retries < MAX_RETRIES)
			{
				_retries++;
				Runner.StartCoroutine(Call());
			}
			else if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}

		/// <summary>
		/// The e-mail sign-in failure: EMAIL_FAIL popup; its button forgets the saved user and reports the failure.
		/// </summary>
		protected void LoginEmailFailed()
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null, (data) =>
			{
				PlayerPrefs.DeleteKey("BigTimeUserID");
				PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}

		protected string GetSecret()
		{
			return NetworkCommunication.AppSecret;
		}
		#endregion

		#region PRIVATE_MEMBER_FUNCTIONS
		/// <summary>The scene object that runs the requests' coroutines; made again when the scene lost it.</summary>
		private static NetworkRunner Runner
		{
			get
			{
				if (_runner == null)
				{
					GameObject go = new GameObject("NetworkCommunication");
					UnityEngine.Object.DontDestroyOnLoad(go);
					_runner = go.AddComponent<NetworkRunner>();
				}
				return _runner;
			}
		}

		private IEnumerator Call()
		{
			UnityWebRequest request = UnityWebRequest.Post(_url, _form);
			yield return request.SendWebRequest();

			bool noInternet = request.result == UnityWebRequest.Result.ConnectionError;
			long status = request.responseCode;
			string body = noInternet ? string.Empty : request.downloadHandler.text;
			request.Dispose();

			NetworkCommunication.Instance.isOnline = !noInternet;
			if (noInternet)
			{
				ResponseStatusNoInternet();
			}
			else if (status == 200 || status == 412)
			{
				JObject answer = JObject.Parse(body);
				_responseCode = (int)answer["code"];
				JToken data = answer["data"];
				if (data == null || data.Type == JTokenType.Null)
					_responseData = string.Empty;
				else if (data.Type == JTokenType.String)
					_responseData = (string)data;
				else
					_responseData = data.ToString(Formatting.None);

				if (status == 200)
					ResponseStatus200();
				else
					ResponseStatus412();
			}
			else
			{
				ResponseStatusFailed();
			}
		}
		#endregion
	}

	/// <summary>Hosts the coroutines of NetworkRequest (plain objects cannot run one).</summary>
	internal class NetworkRunner : MonoBehaviour
	{
	}
}
