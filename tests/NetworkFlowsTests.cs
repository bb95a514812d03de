/*
 * Drives NetworkCommunication calls against a local REST server and checks what each call leaves
 * behind: PlayerPrefs keys, static Constants flags, panel and popup state, analytics events and
 * follow-up requests. Most tests queue a server answer with an HTTP status and a result code, run
 * the named call, and compare the returned outcome text before reading side effects. Calls aimed
 * at ClosedUrl play a device without a connection. Several tests press popup buttons through
 * ForegroundManager to follow a reply's flow to its end, and read state back from the shared
 * singletons and PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SmartLocalization;
using TALNETRO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>What the calls store, the NetworkCommunication façade, and the platform flows built on it.</summary>
public class NetworkFlowsTests : NetworkTestBase
{
	/// <summary>The platform controller has started: SCENE.MAIN, game selection open.</summary>
	static void StartPlatform()
	{
		// The assertion fails at once if no platform controller exists; the single Engine.Step
		// runs its first frame, which moves it from SCENE.LOAD to SCENE.MAIN with game selection
		// open.
		Assert.NotNull(PlatformPanelManager.Instance);
		Engine.Step();
	}

	static string Md5(string text)
	{
		// Lower-cased so the digest compares equal to the key field the calls put in their forms.
		return MD5Core.GetHashString(text).ToLower();
	}

	[Fact]
	public void App_bonus_is_offered_only_while_the_last_call_reached_the_server()
	{
		NetworkCommunication nc = NetworkCommunication.Instance;
		// An unreachable server leaves isOnline false, and while it is false GetReward answers -1,
		// meaning no bonus to offer.
		NetworkCommunication.BaseUrl = ClosedUrl;
		nc.GetUserAchievement("G");
		Settle();
		Assert.False(nc.isOnline);
		Assert.Equal(-1, PlatformOfferRewardsManager.Instance.GetReward());

		// Back on the live server the same call sets isOnline, and the same GetReward now yields
		// the bonus amount, so the offer follows the outcome of the most recent call.
		NetworkCommunication.BaseUrl = server.Url;
		nc.GetUserAchievement("G");
		Settle();
		Assert.True(nc.isOnline);
		Assert.Equal(Constants.APP_BONUS_CREDIT, PlatformOfferRewardsManager.Instance.GetReward());
	}

	[Fact]
	public void RegisterApp_stores_the_app_id_and_token_that_later_calls_send()
	{
		// RegisterApp goes out without an appToken field, since no token exists yet; the appId and
		// token in its reply are saved under the BigTimeApp keys.
		Assert.Equal("ok {\"appId\":\"A7\",\"token\":\"T7\"}", Run("RegisterApp", 200, 0, "{\"appId\": \"A7\", \"token\": \"T7\"}"));
		Assert.False(Sent()[0].Form.ContainsKey("appToken"));
		Assert.Equal("A7", PlayerPrefs.GetString("BigTimeAppID"));
		Assert.Equal("T7", PlayerPrefs.GetString("BigTimeAppToken"));

		// A later call reads the saved token into its form, next to a key that must equal the MD5
		// of the fixed text given here.
		Run(Make("TransferTicket"));
		Assert.Equal("T7", Sent()[0].Form["appToken"]);
		Assert.Equal(Md5("uidsalttalnetro-games-32A725"), Sent()[0].Form["key"]);
	}

	[Fact]
	public void RegisterApp_without_connection_restarts_at_the_load_scene_else_shows_no_internet()
	{
		int loaded = -1;
		// The handler records the build index of any scene that loads; it is removed before the
		// assertions so later tests don't run it.
		UnityAction<UnityEngine.SceneManagement.Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = scene.buildIndex;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLoaded;
		Assert.Equal("", Run(Make("RegisterApp", ClosedUrl)));
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLoaded;
		// Without a connection and before the platform has started, RegisterApp returns an empty
		// outcome and reloads scene 0.
		Assert.Equal(0, loaded);

		Assert.Equal(SCENE.MAIN, PlatformPanelManager.Instance.currentScene);
		// Once the controller is in SCENE.MAIN, the same failure reports no_internet and a failure
		// flagged True instead of reloading.
		Assert.Equal("no_internet*; fail True", Run(Make("RegisterApp", ClosedUrl)));
	}

	[Fact]
	public void RegisterApp_refused_on_the_start_panel_opens_the_login_choice()
	{
		StartPlatform();
		PanelManager.Instance.OpenPanel(PANEL.START);
		// Status 412 with result code 1 while START is open reports err_request and switches the
		// panel to LOGIN_CHOICE.
		Assert.Equal("err_request; fail False", Run("RegisterApp", 412, 1));
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
	}

	[Fact]
	public void GetAvgTickets_sets_the_pots_average_rounded()
	{
		// The server's decimal point is read as such on a device whose locale writes a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal("ok 12.6", Run("GetAvgTickets", 200, 0, "12.6"));
		}
		finally
		{
			// Restored in finally so a failing assertion cannot leave de-DE in place for other
			// tests.
			CultureInfo.CurrentCulture = culture;
		}
		// 12.6 rounds to 13, the integer kept as the pot average.
		Assert.Equal(13, Pots.Instance.AvgTicket);
	}

	[Fact]
	public void TutorialSaw_marks_the_tutorial_viewed()
	{
		Assert.Equal("ok d1", Run("TutorialSaw", 200, 0));
		Assert.True(PlayerProfile.IsTutorialViewed);
	}

	[Fact]
	public void SocialText_sets_the_share_texts_and_shows_the_messages_in_turn()
	{
		// Both texts are blanked first, so the assertions prove that the reply set them.
		Constants.FACEBOOK_TEXT = Constants.TWITTER_TEXT = "";
		// The dtext names differ in case, Facebook and twitter, and both texts still land. Of the
		// four umessages, the expected outcome lists the watched_video popup for the entry with
		// reward 30 and then the Hi message; the reward also turns into an addCredit request, and
		// the buttonLink is opened as a URL.
		string data = "{\"dtext\":[{\"name\":\"Facebook\",\"text\":\"F1\"},{\"name\":\"twitter\",\"text\":\"T1\"}],\"umessages\":[{\"popup\":false}," +
			"{\"popup\":true,\"reward\":30},{\"popup\":true,\"reward\":0,\"message\":\"Hi\",\"subject\":\"S\",\"buttonText\":\"Go\",\"buttonLink\":\"app://news\"},{\"popup\":false}]}";
		Assert.Equal("ok " + data + "; watched_video*; Hi", Run("SocialText", 200, 0, data));
		Assert.Equal(("F1", "T1"), (Constants.FACEBOOK_TEXT, Constants.TWITTER_TEXT));
		Assert.Equal(new[] { "app://news" }, Application.openedUrls);
		var credit = server.Requests.Single(q => q.Path == "/addCredit").Form;
		Assert.Equal(("Rewards", "rewards", "30"), (credit["gameName"], credit["eventName"], credit["num"]));

		// A bare array in place of the object is also taken as the share-text list.
		Assert.Equal("ok [{\"name\":\"twitter\",\"text\":\"T2\"}]", Run("SocialText", 200, 0, "[{\"name\":\"twitter\",\"text\":\"T2\"}]"));
		Assert.Equal("T2", Constants.TWITTER_TEXT);
	}

	[Fact]
	public void GetUserInfoStart_keeps_the_failed_hour_and_sends_it_until_a_success()
	{
		// A failure stores the current UTC hour under BigTimeLikeTALNETRO.
		Assert.Equal("fail True", Run(Make("GetUserInfoStart", ClosedUrl)));
		string hour = Utilities.GetUTCTimeStampOnlyHour().ToString();
		Assert.Equal(hour, PlayerPrefs.GetString("BigTimeLikeTALNETRO"));

		Assert.Equal("fail True", Run("GetUserInfoStart", 500, 0));
		// The next attempt sends the stored hour in its ac field, and a further failure leaves it
		// stored.
		Assert.Equal(hour, Sent().Last().Form["ac"]);
		Assert.Equal(hour, PlayerPrefs.GetString("BigTimeLikeTALNETRO"));

		Assert.Equal("ok d1", Run("GetUserInfoStart", 200, 0));
		// Only a success deletes the key.
		Assert.False(PlayerPrefs.HasKey("BigTimeLikeTALNETRO"));
	}

	/// <summary>
	/// Result code 1 gives VERSION_AVAILABLE and any other code gives VERSION_NEED, and button says
	/// where "Update" sits. For example, GetProductInfo with 412, code 2 and the platform started
	/// shows VERSION_NEED with Update on button 1, saves ttup "1.0.1", and keeps BigTimeUserID.
	/// </summary>
	[Theory]
	[InlineData("CheckVersion", 200, 1, 2, false, "0", true)]
	[InlineData("CheckVersion", 412, 2, 1, false, "1.0.1", true)]
	[InlineData("GetProductInfo", 200, 1, 2, false, "0", true)]
	[InlineData("GetProductInfo", 412, 2, 1, false, "1.0.1", true)]
	[InlineData("GetProductInfo", 412, 2, 1, true, "1.0.1", false)]
	public void Version_popup_opens_the_store_and_forgets_the_user(string call, int status, int code, int button, bool inMain, string ttup, bool forgets)
	{
		if (inMain)
			StartPlatform();
		server.Answer(call, status, code);
		Make(call).Send();
		Settle();
		string saved = PlayerPrefs.GetString("ttup");
		// The two calls store ttup under different password and salt pairs, so the pair used to
		// decrypt must match the call.
		Assert.Equal(ttup, call == "CheckVersion" ? Encryption.Decrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", saved)
			: Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", saved));
		Assert.Equal(code == 1 ? POPUP.VERSION_AVAILABLE : POPUP.VERSION_NEED, ForegroundManager.Instance.popupType);
		Info info = ForegroundManager.Instance.popupInfo;
		Assert.Equal("Update", button == 1 ? info.button1 : info.button2);

		ForegroundManager.Instance.PressButton(button);
		Assert.Single(OpenAppStore.opened);
		Assert.Equal(forgets, !PlayerPrefs.HasKey("BigTimeUserID"));
		// Opening the store logs no outcome of its own.
		Assert.Empty(log);
	}

	[Fact]
	public void AgreementRest_success_records_the_terms_and_age_and_opens_the_next_panel()
	{
		StartPlatform();
		Constants.IS_SEND_CACHE_DATA = true;
		// Set only for the call, so the success opens FIRST_TUTORIAL; it is cleared again before
		// the checks.
		Constants.IS_FIRST_TIME_TUTORIAL = true;
		Assert.Equal("ok d1", Run("AgreementRest", 200, 0));
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms"));
		Assert.False(Constants.IS_SEND_CACHE_DATA);
		Assert.Equal(PANEL.FIRST_TUTORIAL, PanelManager.Instance.type);
		// The reported age is checked against the same formula, current year minus 1990, not a
		// fixed number.
		Assert.Equal(DateTime.Now.Year - 1990, Analytics.events.Single(e => e.Name == "Verify Age").Data["Age"]);
	}

	[Fact]
	public void AgreementRest_under_age_forgets_the_user_and_opens_the_login_choice()
	{
		// Result code 4 on a 412 shows the AgeLimit text, and the expected outcome ends in -user.
		Assert.Equal(LanguageManager.Instance.GetTextValue("TALNETRO.Text.AgeLimit") + "; fail False -user", Run("AgreementRest", 412, 4));
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
	}

	[Fact]
	public void AddPendingRef_thanks_and_its_second_button_opens_the_invite_status()
	{
		StartPlatform();
		// The RefThanks popup opens over game selection, which stays the current panel.
		Assert.Equal(LanguageManager.Instance.GetTextValue("TALNETRO.Text.RefThanks") + "; ok d1", Run("AddPendingRef", 200, 0));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);

		Make("AddPendingRef").Send();
		Settle();
		// The log is cleared so that only what the button produces is compared: button 2 logs ok
		// d1 and opens INVITE_STATUS.
		log.Clear();
		ForegroundManager.Instance.PressButton(2);
		Assert.Equal(new[] { "ok d1" }, log);
		Assert.Equal(PANEL.INVITE_STATUS, PanelManager.Instance.type);
	}

	[Theory]
	[InlineData(1, 0)]
	[InlineData(2, 1)]
	public void UpdateUserCharity_saves_the_charity_and_its_second_button_shares(int button, int shares)
	{
		server.Answer("UpdateUserCharity");
		Make("UpdateUserCharity").Send();
		Settle();
		// Assert.Same: the popup shows the shared charity_support Info object, with the charity
		// name as its only text.
		Assert.Same(Constants.GetSpecialInfo("charity_support"), ForegroundManager.Instance.popupInfo);
		Assert.Equal(new[] { "Red Cross" }, ForegroundManager.Instance.popupTexts);
		Info info = ForegroundManager.Instance.popupInfo;
		// Button 1 carries "OK" and button 2 "Share"; only button 2 adds a Facebook share.
		Assert.Equal(shares == 1 ? "Share" : "OK", button == 1 ? info.button1 : info.button2);

		ForegroundManager.Instance.PressButton(button);
		Assert.Equal("c9", PlayerProfile.CharityID);
		// Either button saves the charity id and the lower-cased support text, then returns to
		// game selection.
		Assert.Equal("red cross | intl", PlayerPrefs.GetString("BigTimeCharitySupport"));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.Equal(shares, FacebookManager.Instance.shares.Count);
	}

	[Theory]
	[InlineData("LoginFB", "FBTokenExpiration(False)", "")]
	[InlineData("SwitchToFacebook", "FBTokenExpiration(True)", "")]
	[InlineData("AddUserScoreLB", "FBTokenExpirationLeader", "ok d1")]
	[InlineData("GetUserScoreLB", "FBTokenExpirationLeader", "ok d1")]
	public void Expired_facebook_token_asks_for_a_new_sign_in(string call, string asked, string afterSignIn)
	{
		// Status 412 with code 1 means the Facebook token expired: no outcome is logged, and
		// exactly one re-sign-in request goes to FacebookManager.
		Assert.Equal("", Run(call, 412, 1));
		Assert.Equal(asked, FacebookManager.Instance.calls.Single());
		// Only LoginFB drops the stored user id; the other calls keep it.
		Assert.Equal(call != "LoginFB", PlayerPrefs.HasKey("BigTimeUserID"));

		// A success answer is queued before GrantSignIn. The leaderboard calls then log ok d1
		// after the sign-in, while the two sign-in calls log nothing.
		server.Answer(call, 200, 0, "d1");
		FacebookManager.Instance.GrantSignIn();
		Settle();
		Assert.Equal(afterSignIn, string.Join("; ", log));
	}

	[Theory]
	[InlineData(200, 0, "Success")]
	[InlineData(200, 1, "Failed")]
	[InlineData(0, 0, "No Internet")]
	public void LoginFB_reports_its_sign_in_status(int status, int code, string reported)
	{
		// Status 0 stands for no connection, reached through ClosedUrl.
		if (status == 0)
			Run(Make("LoginFB", ClosedUrl));
		else
			Run("LoginFB", status, code);
		Assert.Equal(reported, Analytics.events.Single(e => e.Name == "Facebook User Login Status").Data["Status"]);
	}

	[Fact]
	public void GetActivePot_without_a_pot_marks_the_pot_loaded()
	{
		Constants.IS_POT_LOADED = false;
		// Result code 3 opens err_no_pot, and the loaded flag stays false until the popup's button
		// is pressed.
		server.Answer("GetActivePot", 200, 3);
		Make("GetActivePot").Send();
		Settle();
		Assert.Same(Constants.GetSimpleInfo("err_no_pot"), ForegroundManager.Instance.popupInfo);
		Assert.False(Constants.IS_POT_LOADED);
		ForegroundManager.Instance.PressButton(1);
		Assert.True(Constants.IS_POT_LOADED);

		Constants.IS_POT_LOADED = false;
		// Result code 5 marks the pot loaded at once, with no outcome logged.
		Assert.Equal("", Run("GetActivePot", 200, 5));
		Assert.True(Constants.IS_POT_LOADED);
	}

	[Theory]
	[InlineData("AddCredit")]
	[InlineData("AddAppBonusCredit")]
	public void Unknown_credit_answer_drops_the_queued_credits(string call)
	{
		OfflineCache.Instance.Data.QueueCredits = new Dictionary<string, int> { { "ev", 2 } };
		// Result code 3 on a 200 counts as a failure: the queued credits are dropped, and the
		// offline cache is rewritten to bigtime-offline with QueueCredits null.
		Assert.Equal("fail False", Run(call, 200, 3));
		Assert.Null(OfflineCache.Instance.Data.QueueCredits);
		Assert.Equal("{\"QueueCredits\":null}", PlayerPrefs.GetString("bigtime-offline"));
	}

	[Fact]
	public void App_bonus_reward_is_granted_once_and_remembered()
	{
		const string pw = "<ENCRYPTION_PASSWORD>", salt = "<ENCRYPTION_SALT>";
		ForegroundManager.Instance.stripPanel = new GameObject("Strip").AddComponent<StripPanel>();
		PlayerProfile.DrawPoints = Encryption.Encrypt(pw, salt, 100L);
		PlatformOfferRewardsManager rewards = PlatformOfferRewardsManager.Instance;
		// Before any claim, the reward equals the app bonus amount.
		Assert.Equal(Constants.APP_BONUS_CREDIT, rewards.GetReward());

		rewards.CallForCurrentAppRewardCredit();
		Settle();
		// Set before Sent() so that the single request checked is the one to /addAppBonusCredit.
		path = "/addAppBonusCredit";
		var form = Sent().Single().Form;
		Assert.Equal(("Bonus", "user_bonus_sp22", "1", "sp22"), (form["gameName"], form["eventName"], form["num"], form["code"]));
		// Starting from 100 draw points, the claim adds APP_BONUS_CREDIT to them.
		Assert.Equal(100 + Constants.APP_BONUS_CREDIT, Encryption.DecryptLong(pw, salt, PlayerProfile.DrawPoints));
		// The claim is remembered in BT_RGTickets, encrypted with the same pair, and GetReward
		// drops to -1.
		Assert.Equal("23", Encryption.Decrypt(pw, salt, PlayerPrefs.GetString("BT_RGTickets")));
		Assert.Equal(-1, rewards.GetReward());

		// A second claim sends nothing and leaves the points unchanged.
		rewards.CallForCurrentAppRewardCredit();
		Settle();
		Assert.Single(Sent());
		Assert.Equal(100 + Constants.APP_BONUS_CREDIT, Encryption.DecryptLong(pw, salt, PlayerProfile.DrawPoints));

		// A restart: a new scene with the same PlayerPrefs.
		string claimed = PlayerPrefs.GetString("BT_RGTickets");
		Engine.Reset();
		// Engine.Reset clears stored state, so the saved claim is written back by hand, the way
		// PlayerPrefs would survive a restart.
		PlayerPrefs.SetString("BT_RGTickets", claimed);
		StartPlatform();
		Assert.NotSame(rewards, PlatformOfferRewardsManager.Instance);
		Assert.Equal(-1, PlatformOfferRewardsManager.Instance.GetReward());
	}

	[Fact]
	public void Achievements_come_from_the_server_and_go_back_on_the_second_changed_save()
	{
		// The server's "110" becomes the baseline that saves are compared with.
		server.Answer("getUserAchievement", data: "110");
		MiniGameProperties game = MiniGameProperties.Instance;
		game.GetGameAchievements();
		Settle();
		Assert.Equal("110", game.AchievementData);

		// The first save of "111" sends nothing; only the second save of the same value uploads it
		// and makes it the new AchievementData.
		game.SaveGameAchievements("111");
		Settle();
		Assert.DoesNotContain(server.Requests, q => q.Path == "/addUserAchievement");
		game.SaveGameAchievements("111");
		Settle();
		Assert.Equal("111", server.Requests.Single(q => q.Path == "/addUserAchievement").Form["achievements"]);
		Assert.Equal("111", game.AchievementData);
	}

	[Fact]
	public void Achievements_upload_at_once_without_a_baseline()
	{
		// A 500 leaves no baseline, so the very first save uploads straight away.
		server.Answer("getUserAchievement", 500);
		MiniGameProperties game = MiniGameProperties.Instance;
		game.GetGameAchievements();
		Settle();
		game.SaveGameAchievements("1");
		Settle();
		Assert.Equal("1", server.Requests.Single(q => q.Path == "/addUserAchievement").Form["achievements"]);
	}
}
