using System;

using UnityEngine;

using LanlaTix;

namespace TALNETRO
{
	/// <summary>
	/// The platform's REST façade: each call builds its LanlaTix request with BaseUrl + the call's
	/// path, the saved user's token and id (PlayerPrefs "BigTimeUserAccessToken", "BigTimeUserID")
	/// and KeySalt, sends it, and raises the matching static event with the answer.
	/// </summary>
	public class NetworkCommunication
	{
		#region SETTINGS
		/// <summary>Server base URL (env TALNETRO_SERVER_URL); a request's URL is BaseUrl + its path, e.g. "addCredit".</summary>
		public static string BaseUrl = Setting("TALNETRO_SERVER_URL", "http://127.0.0.1:8080/");

		/// <summary>Salt of the MD5 request keys (env TALNETRO_KEY_SALT); a placeholder, not a real key.</summary>
		public static string KeySalt = Setting("TALNETRO_KEY_SALT", "<key-salt>");

		/// <summary>The app's secret that RegisterApp sends (env TALNETRO_APP_SECRET); a placeholder, not a real key.</summary>
		public static string AppSecret = Setting("TALNETRO_APP_SECRET", "<app-secret>");
		#endregion

		#region EVENTS
		public static event Action<string> OnGetHighScoreSucceed;
		public static event Action OnGetHighScoreFailed;
		public static event Action<string> OnGetAchievementSucceed;
		public static event Action OnGetAchievementFailed;
		/// <summary>Raised with the game name the credit was sent for.</summary>
		public static event Action<string> OnAddedAppBonusCreditSucceed;
		public static event Action OnAddedAppBonusCreditFailed;
		#endregion

		private static NetworkCommunication _instance;

		public static NetworkCommunication Instance
		{
			get
			{
				if (_instance == null)
					_instance = new NetworkCommunication();
				return _instance;
			}
		}

		/// <summary>False after a request found no connection, true again after one got an answer.</summary>
		public bool isOnline { get; internal set; } = true;

		#region CALLS
		public void GetUserScoreLB(string gameId)
		{
			Send(new LanlaTix.GetUserScoreLB(REST.GET_USER_SCORE_LB, BaseUrl + "getUserScoreLB", UserToken, string.Empty, KeySalt, UserId, gameId),
				(rest, data) => { if (OnGetHighScoreSucceed != null) OnGetHighScoreSucceed(data); }, (rest, noInternet) => { if (OnGetHighScoreFailed != null) OnGetHighScoreFailed(); });
		}

		public void GetUserAchievement(string gameId)
		{
			Send(new LanlaTix.GetUserAchievement(REST.GET_USER_ACHIEVEMENT, BaseUrl + "getUserAchievement", UserToken, gameId),
				(rest, data) => { if (OnGetAchievementSucceed != null) OnGetAchievementSucceed(data); }, (rest, noInternet) => { if (OnGetAchievementFailed != null) OnGetAchievementFailed(); });
		}

		public void AddUserAchievement(string gameId, string data)
		{
			Send(new LanlaTix.AddUserAchievement(REST.ADD_USER_ACHIEVEMENT, BaseUrl + "addUserAchievement", UserToken, data, KeySalt, UserId, gameId), null, null);
		}

		public void AddAppBonusCredit(string gameName, string eventId, long num, string code)
		{
			Send(new LanlaTix.AddAppBonusCredit(REST.ADD_APP_BONUS_CREDIT, BaseUrl + "addAppBonusCredit", UserToken, eventId, KeySalt, UserId, num.ToString(), gameName, code),
				(rest, data) => { if (OnAddedAppBonusCreditSucceed != null) OnAddedAppBonusCreditSucceed(gameName); }, (rest, noInternet) => { if (OnAddedAppBonusCreditFailed != null) OnAddedAppBonusCreditFailed(); });
		}

		/// <summary>
		/// A non-empty addCreditEvents is sent alone as the "combo" field. The queue it was made from is
		/// emptied once the server accepts it; otherwise it stays for the next game over, unless
		/// AddCredit's own answer empties it.
		/// </summary>
		public void AddCredit(string gameId, string eventId, long num, string code = "", string addCreditEvents = "")
		{
			Send(new LanlaTix.AddCredit(REST.ADD_CREDIT, BaseUrl + "addCredit", UserToken, addCreditEvents, eventId, KeySalt, UserId, num.ToString(), gameId, code),
				(rest, data) => { if (addCreditEvents != string.Empty) ScoreManager.Instance.ResetQueueCredit(); }, null);
		}

		/// <summary>
		/// Asks for the user's info after a draw (the pot's user info call) and keeps its lastDrawCredit,
		/// encrypted as AnimationEvent reads it.
		/// </summary>
		public void GetUserPot()
		{
			Send(new LanlaTix.GetUserInfoPot(REST.GET_USER_INFO_POT, BaseUrl + "getUserInfoPot", UserToken),
				(rest, data) => PlayerProfile.LastDrawCredit = Encryption.Encrypt("CONFIG_KEY_PLACEHOLDER", "CONFIG_VALUE_KEY_PLACEHOLDER",
					Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(data).lastDrawCredit), null);
		}
		#endregion

		#region HELPERS
		/// <summary>
		/// The "special" flag sent with a credit event. No call of this build tells special events,
		/// so every event is a plain one: 0.
		/// </summary>
		public int GetSpecialEvent(string eventId)
		{
			return 0;
		}

		/// <summary>This device's id, made once and kept in PlayerPrefs "BigTimeDeviceID".</summary>
		public string GetUniqueIdentifier()
		{
			string id = PlayerPrefs.GetString("BigTimeDeviceID", string.Empty);
			if (id == string.Empty)
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("BigTimeDeviceID", id);
			}
			return id;
		}

		/// <summary>Forgets the saved user (id, token, guest id, Facebook flag). Every caller passes true; the flag is unused.</summary>
		public void ResetAllData(bool flag)
		{
			PlayerPrefs.DeleteKey("BigTimeUserID");
			PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
			PlayerPrefs.DeleteKey("BigTimeGuestID");
			PlayerPrefs.DeleteKey("BigTimeFacebookUser");
		}

		/// <summary>
		/// Back to the load scene (build index 0), as at app start. Its one caller (RegisterApp without a
		/// connection) calls it while the platform controller is still in SCENE.LOAD; the flag (false there) is unused.
		/// </summary>
		public void DestroyAllObjectsAndReStart(bool flag)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}
		#endregion

		private static string UserToken
		{
			get { return PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty); }
		}

		private static string UserId
		{
			get { return PlayerPrefs.GetString("BigTimeUserID", string.Empty); }
		}

		private static void Send(NetworkRequest request, Action<REST, string> succeed, Action<REST, bool> failed)
		{
			request.OnCallSucceed = succeed;
			request.OnCallFailed = failed;
			request.Send();
		}

		private static string Setting(string name, string placeholder)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? placeholder : value;
		}
	}
}
