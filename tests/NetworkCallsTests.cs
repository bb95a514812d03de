/*
 * Runs each REST request class against a local HTTP server the tests control, and checks the form
 * it posts and how it handles each kind of answer. The base class constructor saves a fixed user,
 * tokens and app id, and points NetworkCommunication.BaseUrl at this test's server. Make builds
 * one request by call name and hooks its callbacks to write into log. Run sends it, steps the
 * engine with Settle, presses through any popups while recording their keys, and returns one
 * summary string that each theory compares. Sent filters the recorded requests by the path of the
 * last Make, so Make must run before Sent is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Facebook.Unity;
using LanlaTix;
using Newtonsoft.Json;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// The REST calls against the server stand-in. A call is built with fixed inputs (token "tok", user "uid", salt "salt",
/// app id "app1", ...); its path is its name.
/// </summary>
public abstract class NetworkTestBase : TestBase, IDisposable
{
	/// <summary>
	/// Each test instance gets its own server. Answer sets the reply for a path, and Requests keeps
	/// every request that arrived, across all Runs in the test.
	/// </summary>
	protected readonly RestServerStandIn server = new RestServerStandIn();
	/// <summary>
	/// Filled by the callbacks that Make installs and by Run's popup keys. Run clears it first, so
	/// each result covers one send only.
	/// </summary>
	protected readonly List<string> log = new List<string>();
	/// <summary>
	/// Static, so it is computed once for the type: the port is taken when the class initializes
	/// and is shared by all tests.
	/// </summary>
	internal static readonly string ClosedUrl = ClosedPortUrl();
	/// <summary>The path of the call Make built last.</summary>
	protected string path;

	/// <summary>
	/// Every call sees the same saved inputs, which is what lets the expected form strings below be
	/// fixed text.
	/// </summary>
	protected NetworkTestBase()
	{
		// BaseUrl is static, so each new test points it at its own server.
		NetworkCommunication.BaseUrl = server.Url;
		// Gone reads the first two keys: a call that deletes both shows up as " -user" in the log.
		PlayerPrefs.SetString("BigTimeUserID", "uid");
		PlayerPrefs.SetString("BigTimeUserAccessToken", "tok");
		PlayerPrefs.SetString("BigTimeAppID", "app1");
		PlayerPrefs.SetString("BigTimeAppToken", "apptok");
		PlayerProfile.notificationString = "nt";
		// Supplies the "fbtok" and "fbid1" values seen in the LoginFB, SwitchToFacebook and
		// AddUserScoreLB fb forms.
		AccessToken.CurrentAccessToken = new AccessToken("fbtok", "fbid1");
		// With no pot id the forms carry potName=void-pot. Make sets "p1" only for "AddCredit
		// pot", and this line resets it for the next test.
		Pots.Instance.CurrentPot.PotId = null;
	}

	/// <summary>
	/// The online check and its repair must come before server.Dispose, since the repair call needs
	/// this test's server to answer it.
	/// </summary>
	public void Dispose()
	{
		// isOnline outlives the test: a call that gets through brings it back for the next one.
		if (!NetworkCommunication.Instance.isOnline)
		{
			// No_connection sends through an explicit URL, but this line restores the base URL
			// anyway before the instance sends a call of its own.
			NetworkCommunication.BaseUrl = server.Url;
			NetworkCommunication.Instance.AddUserAchievement("G", "1");
			// Lets the call's reply arrive and restore the online flag before the server shuts
			// down.
			Settle();
		}
		server.Dispose();
	}

	#region helpers
	/// <summary>
	/// The bank calls take their amount in this encrypted form; Sends_its_fields expects them to
	/// post it as plain amount=40.
	/// </summary>
	protected static string Enc(long value)
	{
		return Encryption.Encrypt("<encryption-key>", "<encryption-salt>", value);
	}

	/// <summary>The call named `call` ("Name" or "Name variant"), sending to `url` (default: the stand-in, path Name);
	/// its callbacks log "ok data" / "fail noInternet", with " -user" when the saved user is gone by then.</summary>
	protected NetworkRequest Make(string call, string url = null)
	{
		// The first word names the request class and the server path. For example, "AddCredit pot"
		// gives name "AddCredit" and path "/AddCredit".
		string name = call.Split(' ')[0];
		path = "/" + name;
		// A caller-given url is used as is; No_connection passes ClosedUrl here, while path still
		// names the call.
		url = url ?? server.Url + name;
		// Variants change saved state before construction. A pot id of "p1" turns potName=void-pot
		// into potName=p1, and the key's hashed text from "evsaltuid_5" into "evsaltuidp15".
		if (call == "AddCredit pot")
			Pots.Instance.CurrentPot.PotId = "p1";
		// A saved guest id turns the posted guest=2 into guest=1.
		if (call.EndsWith(" guest"))
			PlayerPrefs.SetString("BigTimeGuestID", "g1");
		// This flag makes AddUserScoreLB append fbUserAccessToken=fbtok to its form.
		if (call == "AddUserScoreLB fb")
			PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
		// An unknown name throws ArgumentException, so a mistyped InlineData fails at once instead
		// of testing the wrong request. "GetWinners 10" passes page -1, and its expected form then
		// holds only lastN=10.
		NetworkRequest r = call switch
		{
			"AddAppBonusCredit" => new AddAppBonusCredit(REST.ADD_APP_BONUS_CREDIT, url, "tok", "ev", "salt", "uid", "5", "Bonus", "sp22"),
			"AddCredit" or "AddCredit pot" => new AddCredit(REST.ADD_CREDIT, url, "tok", "", "ev", "salt", "uid", "5", "Game", "c1", "s1"),
			"AddCredit combo" => new AddCredit(REST.ADD_CREDIT, url, "tok", "ev:2", "ev", "salt", "uid", "5", "Game"),
			"AddPendingRef" => new AddPendingRef(REST.ADD_PENDING_REF, url, "tok", "Ann Lee"),
			"AddUserAchievement" or "AddUserAchievement guest" => new AddUserAchievement(REST.ADD_USER_ACHIEVEMENT, url, "tok", "ach", "salt", "uid", "Game"),
			"AddUserScoreLB" or "AddUserScoreLB fb" => new AddUserScoreLB(REST.ADD_USER_SCORE_LB, url, "tok", "99", "salt", "uid", "Game"),
			"AgreementRest" => new AgreementRest(REST.AGREEMENT, url, "tok", "1990-05-01"),
			"BankDeposit" => new BankDeposit(REST.BANK_DEPOSIT, url, Enc(40), "salt", "uid", "tok"),
			"BankWithDraw" => new BankWithDraw(REST.BANK_WITHDRAW, url, Enc(40), "salt", "uid", "tok"),
			"CashClaim" => new CashClaim(REST.CASH_CLAIM, url, "tok", "a@b.c", "salt", "uid", "25"),
			"CheckBonusCredit" => new CheckBonusCredit(REST.CHECK_BONUS_CREDIT, url, "tok", "ev", "uid", "Game"),
			"CheckVersion" => new CheckVersion(REST.CHECK_VERSION, url),
			"EnterReferralCode" => new EnterReferralCode(REST.ENTER_REFERRAL_CODE, url, "AB12", "tok", ""),
			"EnterReferralCode bonus" => new EnterReferralCode(REST.ENTER_REFERRAL_CODE, url, "AB12!", "tok", ""),
			"EnterReferralCode fb" => new EnterReferralCode(REST.ENTER_REFERRAL_CODE, url, "AB12", "tok", "f1"),
			"GetActivePot" => new GetActivePot(REST.GET_ACTIVE_POT, url),
			"GetAvgTickets" => new GetAvgTickets(REST.GET_AVG_TICKETS, url),
			"GetCountdown" => new GetCountdown(REST.GET_COUNTDOWN, url),
			"GetDailyBonus" => new GetDailyBonus(REST.GET_DAILY_BONUS, url, "tok"),
			"GetEarnedLists" => new GetEarnedLists(REST.GET_EARNED_LISTS, url, "tok"),
			"GetProductInfo" => new GetProductInfo(REST.GET_PRODUCT_INFO, url),
			"GetRefEarnedLists" => new GetRefEarnedLists(REST.GET_REF_EARNED_LISTS, url, "tok"),
			"GetRefPendingLists" => new GetRefPendingLists(REST.GET_REF_PENDING_LISTS, url, "tok"),
			"GetUserAchievement" => new GetUserAchievement(REST.GET_USER_ACHIEVEMENT, url, "tok", "Game"),
			"GetUserInfo" => new GetUserInfo(REST.GET_USER_INFO, url, "tok"),
			"GetUserInfoEnd" => new GetUserInfoEnd(REST.GET_USER_INFO_END, url, "tok"),
			"GetUserInfoPot" => new GetUserInfoPot(REST.GET_USER_INFO_POT, url, "tok"),
			"GetUserInfoStart" => new GetUserInfoStart(REST.GET_USER_INFO_START, url, "2", "tok"),
			"GetUserScoreLB" => new GetUserScoreLB(REST.GET_USER_SCORE_LB, url, "tok", "99", "salt", "uid", "Game"),
			"GetWinners" => new GetWinners(REST.GET_WINNERS, url, 1, 2, "uid"),
			"GetWinners 10" => new GetWinners(REST.GET_WINNERS, url, 10, -1, "uid"),
			"LikeWinner" => new LikeWinner(REST.LIKE_WINNER, url, "tok", "w7", "3"),
			"LoginEmail" => new LoginEmail(REST.LOGIN_EMAIL, url, "pw"),
			"LoginFB" => new LoginFB(REST.LOGIN_FB, url, "g1"),
			"LoginGuest" => new LoginGuest(REST.LOGIN_GUEST, url),
			"Logout" => new Logout(REST.LOGOUT, url, "tok"),
			"RegisterApp" => new RegisterApp(REST.REGISTER_APP, url),
			"RegisterEmail" => new RegisterEmail(REST.REGISTER_EMAIL, url, "Ann", "Lee", "pw", "g1"),
			"ResetPassword" => new ResetPassword(REST.RESET_PASSWORD, url, "a@b.c"),
			"RestBackup" => new RestBackup(REST.REST_BACKUP, url, "act"),
			"SocialText" => new SocialText(REST.SOCIAL_TEXT, url, "uid"),
			"SubmitPushNotification" => new SubmitPushNotification(REST.SUBMIT_PUSH_NOTIFICATION, url, "tok"),
			"SwitchToFacebook" => new SwitchToFacebook(REST.SWITCH_TO_FACEBOOK, url, "a@b.c", "tok"),
			"TransferTicket" => new TransferTicket(REST.TRANSFER_TICKET, url, "tok", "salt", "uid", "25"),
			"TutorialSaw" => new TutorialSaw(REST.TUTORIAL_SAW, url, "tok"),
			"UpdateUserCharity" => new UpdateUserCharity(REST.UPDATE_USER_CHARITY, url, "Red Cross | Intl", "tok", "c9"),
			_ => throw new ArgumentException(call)
		};
		// The log text is data as the callback receives it. The Success test shows it reformatted:
		// the body {"a": [1, 2]} arrives as {"a":[1,2]}.
		r.OnCallSucceed = (rest, data) => log.Add("ok " + data + Gone());
		// The flag prints as "True" or "False", which is how the expectations tell a no-internet
		// failure from any other failure.
		r.OnCallFailed = (rest, noInternet) => log.Add("fail " + noInternet + Gone());
		return r;
	}

	/// <summary>
	/// Returns " -user" only when both the user id and the access token are gone; if either
	/// remains, it returns "". It runs inside the callback, so it shows whether the request cleared
	/// the login before reporting.
	/// </summary>
	static string Gone()
	{
		return PlayerPrefs.HasKey("BigTimeUserID") || PlayerPrefs.HasKey("BigTimeUserAccessToken") ? "" : " -user";
	}

	/// <summary>Steps the engine until the requests' coroutines (retries included) have finished.</summary>
	protected static void Settle()
	{
		// Twelve steps is a fixed budget; it must cover a full retry run, which the retry test
		// counts as 4 sends. Checking Engine.Exceptions afterwards turns an exception thrown
		// inside a coroutine into a failure here.
		for (int i = 0; i < 12; i++)
			Engine.Step();
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Sends it and presses button 1 of each popup it opens; returns what happened, e.g.
	/// "sent 4; fail False" (sent only when retried), "err_request; fail False" (a popup by its PopupTexts key, * =
	/// special text, else its message).</summary>
	protected string Run(NetworkRequest r)
	{
		log.Clear();
		// Requests build up over the test, so only the growth from this send is counted.
		int before = Sent().Count;
		r.Send();
		Settle();
		// Each popup is pressed with button 1, and the engine is stepped again because the press
		// can open another popup or fire the callback. The bound of 5 keeps a popup that keeps
		// reopening from looping forever.
		for (int i = 0; i < 5 && ForegroundManager.Instance.isPopupShow; i++)
		{
			// Expected strings such as "err_request; fail False" put the popup key before the
			// callback, so those requests report only once the button is pressed.
			log.Add(KeyOf(ForegroundManager.Instance.popupInfo));
			ForegroundManager.Instance.PressButton(1);
			Settle();
		}
		// The count is shown only when it is above one. Four sends give "sent 4; fail False"; one
		// send with nothing logged gives "", as LikeWinner does with code 0.
		int sent = Sent().Count - before;
		return (sent > 1 ? "sent " + sent + "; " : "") + string.Join("; ", log);
	}

	protected string Run(string call, int status, int code, string data = "d1")
	{
		// The answer is registered under the base name, so variants such as "EnterReferralCode fb"
		// get the reply meant for their shared path.
		server.Answer(call.Split(' ')[0], status, code, data);
		return Run(Make(call));
	}

	/// <summary>
	/// Turns a shown popup into a stable name. A match in the "simple" section returns its key, a
	/// match in "special" returns the key with "*" appended, and anything else returns the popup's
	/// own message.
	/// </summary>
	static string KeyOf(Info info)
	{
		// The PopupTexts resource is reloaded and parsed on every call. It has to parse as two
		// sections, each mapping keys to Info.
		var texts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Info>>>(Resources.Load<TextAsset>("PopupTexts").text);
		// The comparison uses Info's == operator against what Constants builds for each key;
		// FirstOrDefault gives null when no key matches.
		string key = texts["simple"].Keys.FirstOrDefault(k => Constants.GetSimpleInfo(k) == info);
		string special = texts["special"].Keys.FirstOrDefault(k => Constants.GetSpecialInfo(k) == info);
		return key ?? (special != null ? special + "*" : info.message);
	}

	/// <summary>The requests the stand-in got for the call Make built last (the platform may send others).</summary>
	protected List<RestServerStandIn.Request> Sent()
	{
		// Comparing only the path means a resend of the same call is counted, while requests to
		// other paths are left out.
		return server.Requests.Where(q => q.Path == path).ToList();
	}

	/// <summary>Bound and never listening: the port stays taken, so no test server gets it, and a connection is refused.</summary>
	static Socket closedPort;

	static string ClosedPortUrl()
	{
		closedPort = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		closedPort.Bind(new IPEndPoint(IPAddress.Loopback, 0));
		return "http://127.0.0.1:" + ((IPEndPoint)closedPort.LocalEndPoint).Port + "/";
	}
	#endregion
}

/// <summary>Each of the 42 calls: the fields it sends and what each answer it handles does.</summary>
public class NetworkCallsTests : NetworkTestBase
{
	/// <summary>
	/// Each row gives the expected form as key=value pairs in posting order. The placeholders
	/// {prod}, {OS}, {PLATFORM}, {secret} and {device} and the md5(...) parts are expanded before
	/// the comparison.
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit", "token=tok&num=5&special=0&manual=0&eventName=ev&{prod}&gameName=Bonus&deviceName={OS}&potName=void-pot&key=md5(evsaltuid_5)&method=1&code=sp22")]
	[InlineData("AddCredit", "token=tok&num=5&special=0&manual=0&eventName=ev&{prod}&gameName=Game&deviceName={OS}&potName=void-pot&key=md5(evsaltuid_5)&method=1&code=c1&slots=s1")]
	[InlineData("AddCredit pot", "token=tok&num=5&special=0&manual=0&eventName=ev&{prod}&gameName=Game&deviceName={OS}&potName=p1&key=md5(evsaltuidp15)&method=1&code=c1&slots=s1")]
	[InlineData("AddCredit combo", "token=tok&combo=ev:2")]
	[InlineData("AddPendingRef", "token=tok&nameLastNames=Ann Lee")]
	[InlineData("AddUserAchievement", "token=tok&achievements=ach&gameName=Game&{prod}&key=md5(saltuidGame)&method=1&guest=2")]
	[InlineData("AddUserAchievement guest", "token=tok&achievements=ach&gameName=Game&{prod}&key=md5(saltuidGame)&method=1&guest=1")]
	[InlineData("AddUserScoreLB", "token=tok&score=99&listFlag=1&gameName=Game&{prod}&key=md5(99saltuidGame)&method=1&guest=2&fbid=emailu")]
	[InlineData("AddUserScoreLB fb", "token=tok&score=99&listFlag=1&gameName=Game&{prod}&key=md5(99saltuidGame)&method=1&guest=2&fbid=emailu&fbUserAccessToken=fbtok")]
	[InlineData("AgreementRest", "token=tok&birthDate=1990-05-01&termsFlag=1")]
	[InlineData("BankDeposit", "token=tok&amount=40&eventName=Bank_Deposit&{prod}&gameName=Bank&deviceName={OS}&key=md5(Bank_DepositsaltuidBank40)")]
	[InlineData("BankWithDraw", "token=tok&amount=40&eventName=Bank_Withdraw&{prod}&gameName=Bank&deviceName={OS}&key=md5(Bank_WithdrawsaltuidBank40)")]
	[InlineData("CashClaim", "token=tok&cashemail=a@b.c&amount=25&key=md5(uidsalttalnetro-games-32a@b.c25)&{prod}")]
	[InlineData("CheckBonusCredit", "token=tok&special=0&eventName=ev&{prod}")]
	[InlineData("CheckVersion", "{prod}&platform={PLATFORM}")]
	[InlineData("EnterReferralCode", "refCode=AB12&token=tok&{prod}&eventName=user_referral&gameName=Referral&deviceName={OS}&potName=void-pot")]
	[InlineData("EnterReferralCode bonus", "refCode=AB12!&token=tok&{prod}&eventName=user_bonus&gameName=Bonus&deviceName={OS}&potName=void-pot")]
	[InlineData("EnterReferralCode fb", "fbid=f1&refCode=AB12&token=tok&{prod}&eventName=user_referral&gameName=Referral&deviceName={OS}&potName=void-pot")]
	[InlineData("GetActivePot", "")]
	[InlineData("GetAvgTickets", "potName=void-pot")]
	[InlineData("GetCountdown", "")]
	[InlineData("GetDailyBonus", "token=tok")]
	[InlineData("GetEarnedLists", "token=tok")]
	[InlineData("GetProductInfo", "{prod}&platform={PLATFORM}")]
	[InlineData("GetRefEarnedLists", "token=tok")]
	[InlineData("GetRefPendingLists", "token=tok")]
	[InlineData("GetUserAchievement", "token=tok&gameName=Game&{prod}&guest=2")]
	[InlineData("GetUserInfo", "dd=1&ddrinsec=1&token=tok&referral=1&version=3.0.9&ci=1")]
	[InlineData("GetUserInfoEnd", "referral=1&dd=1&ddrinsec=1&token=tok")]
	[InlineData("GetUserInfoPot", "referral=1&dd=1&ddrinsec=1&token=tok")]
	[InlineData("GetUserInfoStart", "cv=0&version=3.0.9&platform={PLATFORM}&referral=1&dd=1&ddrinsec=1&eventType=2&token=tok&ci=1")]
	[InlineData("GetUserScoreLB", "token=tok&gameName=Game&{prod}&guest=2")]
	[InlineData("GetWinners", "userId=uid&lastNAll=1&lastN=1&pageN=2")]
	[InlineData("GetWinners 10", "lastN=10")]
	[InlineData("LikeWinner", "token=tok&pageNumber=3&userId=w7")]
	[InlineData("LoginEmail", "password=md5(pw)&secure=1")]
	[InlineData("LoginFB", "platform={PLATFORM}&fbUserAccessToken=fbtok&gid=g1")]
	[InlineData("LoginGuest", "deviceId={device}&platform={PLATFORM}")]
	[InlineData("Logout", "token=tok")]
	[InlineData("RegisterApp", "secret={secret}&type={PLATFORM}")]
	[InlineData("RegisterEmail", "name=Ann&lastName=Lee&platform={PLATFORM}&gid=g1&al=1&pass=md5(pw)")]
	[InlineData("ResetPassword", "email=a@b.c")]
	[InlineData("RestBackup", "action=act")]
	[InlineData("SocialText", "userId=uid")]
	[InlineData("SubmitPushNotification", "platform={PLATFORM}&deviceId={device}&token=tok&notificationToken=nt")]
	[InlineData("SwitchToFacebook", "email=a@b.c&token=tok&facebookId=fbid1&fbUserAccessToken=fbtok")]
	[InlineData("TransferTicket", "token=tok&amount=25&key=md5(uidsalttalnetro-games-32app125)&{prod}&platform={PLATFORM}&potName=void-pot")]
	[InlineData("TutorialSaw", "token=tok")]
	[InlineData("UpdateUserCharity", "charityName=Red Cross | Intl&token=tok")]
	public void Sends_its_fields(string call, string fields)
	{
		// There is no Settle here, so the check relies on the request having been recorded by the
		// time Send returns.
		Make(call).Send();

		// The expected device value comes from the same GetUniqueIdentifier call the request uses,
		// so the test never fixes a device id.
		string expected = fields.Replace("{prod}", "productName=talnetro-games-32").Replace("{OS}", Constants.OS)
			.Replace("{PLATFORM}", Constants.PLATFORM).Replace("{secret}", NetworkCommunication.AppSecret)
			.Replace("{device}", NetworkCommunication.Instance.GetUniqueIdentifier());
		// Replaces each md5(text) with the lowercase hex MD5 of text. The lazy match stops at the
		// first ")", so the hashed text cannot contain a closing parenthesis.
		expected = Regex.Replace(expected, @"md5\((.*?)\)", m => MD5Core.GetHashString(m.Groups[1].Value).ToLower());
		// Single() requires exactly one request at that path, which means no retry. The appToken
		// field is left out, and the remaining fields are compared in order, so reordering fields
		// fails the test.
		Assert.Equal(expected, string.Join("&", Sent().Single().Form.Where(f => f.Key != "appToken").Select(f => f.Key + "=" + f.Value)));
	}

	/// <summary>
	/// Each listed call answers status 200 with code 0 by passing the data to its success callback,
	/// with no popup and one send.
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit")]
	[InlineData("AddCredit")]
	[InlineData("AddUserAchievement")]
	[InlineData("AddUserScoreLB")]
	[InlineData("BankDeposit")]
	[InlineData("BankWithDraw")]
	[InlineData("CashClaim")]
	[InlineData("CheckBonusCredit")]
	[InlineData("CheckVersion")]
	[InlineData("EnterReferralCode")]
	[InlineData("GetActivePot")]
	[InlineData("GetCountdown")]
	[InlineData("GetDailyBonus")]
	[InlineData("GetEarnedLists")]
	[InlineData("GetProductInfo")]
	[InlineData("GetRefEarnedLists")]
	[InlineData("GetRefPendingLists")]
	[InlineData("GetUserAchievement")]
	[InlineData("GetUserInfo")]
	[InlineData("GetUserInfoEnd")]
	[InlineData("GetUserInfoPot")]
	[InlineData("GetUserInfoStart")]
	[InlineData("GetUserScoreLB")]
	[InlineData("GetWinners")]
	[InlineData("LoginEmail")]
	[InlineData("LoginFB")]
	[InlineData("LoginGuest")]
	[InlineData("Logout")]
	[InlineData("RegisterEmail")]
	[InlineData("RestBackup")]
	[InlineData("SubmitPushNotification")]
	[InlineData("SwitchToFacebook")]
	[InlineData("TransferTicket")]
	public void Success_hands_on_the_data(string call)
	{
		Assert.Equal("ok {\"a\":[1,2]}", Run(call, 200, 0, "{\"a\": [1, 2]}"));
	}

	/// <summary>
	/// Status 200 with a nonzero code (or code 0 for LikeWinner and ResetPassword). The results
	/// vary by call: most fail with a popup, GetUserInfo still succeeds, and the version calls show
	/// a popup and then succeed.
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit", 7, "bonus_invalid_code; fail False")]
	[InlineData("AddAppBonusCredit", 8, "bonus_already_used; fail False")]
	[InlineData("AddAppBonusCredit", 9, "bonus_expired; fail False")]
	[InlineData("AddCredit", 7, "bonus_invalid_code; fail False")]
	[InlineData("AddCredit", 8, "bonus_already_used; fail False")]
	[InlineData("AddCredit", 9, "bonus_expired; fail False")]
	[InlineData("AddPendingRef", 1, "err_request; fail False")]
	[InlineData("AgreementRest", 1, "fail False -user")]
	[InlineData("BankDeposit", 1, "err_request; fail False")]
	[InlineData("BankWithDraw", 1, "err_request; fail False")]
	[InlineData("CashClaim", 1, "fail False")]
	[InlineData("CheckBonusCredit", 8, "bonus_already_used; fail False")]
	[InlineData("CheckBonusCredit", 3, "fail False")]
	[InlineData("CheckVersion", 1, "version_available*; ok d1")]
	[InlineData("EnterReferralCode", 1, "ref_invalid_code; fail False")]
	[InlineData("EnterReferralCode fb", 1, "fail False")]
	[InlineData("GetDailyBonus", 1, "err_problem; fail False")]
	[InlineData("GetEarnedLists", 1, "err_request; fail False")]
	[InlineData("GetProductInfo", 1, "version_available*; ok d1")]
	[InlineData("GetRefEarnedLists", 1, "err_request; fail False")]
	[InlineData("GetRefPendingLists", 1, "err_request; fail False")]
	[InlineData("GetUserInfo", 1, "ok d1")]
	[InlineData("LikeWinner", 0, "")]
	[InlineData("LoginEmail", 1, "email_failed*; fail False -user")]
	[InlineData("LoginFB", 1, "facebook_failed*; fail False -user")]
	[InlineData("LoginGuest", 1, "err_request; fail False")]
	[InlineData("RegisterApp", 1, "err_request; fail False")]
	[InlineData("RegisterEmail", 1, "err_email_duplicate; fail False -user")]
	[InlineData("RegisterEmail", 2, "email_failed*; fail False -user")]
	[InlineData("ResetPassword", 0, "success_reset_pass; ok d1")]
	[InlineData("ResetPassword", 1, "err_cant_find_email; fail False")]
	[InlineData("SocialText", 1, "fail False")]
	[InlineData("SwitchToFacebook", 7, "err_facebook_already_existed; fail False")]
	[InlineData("SwitchToFacebook", 1, "err_problem; fail False")]
	[InlineData("TransferTicket", 1, "err_problem; fail False")]
	[InlineData("UpdateUserCharity", 1, "fail False")]
	public void Answer_200(string call, int code, string expected)
	{
		// Run's default data "d1" is what shows up in successful rows such as "ok d1".
		Assert.Equal(expected, Run(call, 200, code));
	}

	/// <summary>
	/// Status 412 with an app code. For example, GetDailyBonus code 2 succeeds with the text
	/// DAILY_USED instead of the body, and GetActivePot reports its failure as no-internet ("fail
	/// True").
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit", 1, "fail False")]
	[InlineData("AddCredit", 1, "fail False")]
	[InlineData("AddPendingRef", 1, "err_request; fail False")]
	[InlineData("AgreementRest", 1, "birthday_failed; fail False -user")]
	[InlineData("AgreementRest", 2, "birthday_failed; fail False -user")]
	[InlineData("AgreementRest", 3, "err_problem; fail False -user")]
	[InlineData("BankDeposit", 1, "err_request; fail False")]
	[InlineData("BankWithDraw", 1, "err_request; fail False")]
	[InlineData("CashClaim", 1, "fail False")]
	[InlineData("CheckBonusCredit", 1, "fail False")]
	[InlineData("EnterReferralCode", 1, "ref_blank_code; fail False")]
	[InlineData("EnterReferralCode", 2, "ref_already_used; fail False")]
	[InlineData("EnterReferralCode", 3, "ref_self; fail False")]
	[InlineData("EnterReferralCode", 4, "ref_already_used; fail False")]
	[InlineData("EnterReferralCode fb", 3, "fail False")]
	[InlineData("GetActivePot", 1, "fail True")]
	[InlineData("GetDailyBonus", 2, "ok DAILY_USED")]
	[InlineData("GetDailyBonus", 1, "err_problem; fail False")]
	[InlineData("GetEarnedLists", 1, "err_request; fail False")]
	[InlineData("GetRefEarnedLists", 1, "err_request; fail False")]
	[InlineData("GetRefPendingLists", 1, "err_request; fail False")]
	[InlineData("LoginEmail", 1, "email_failed*; fail False -user")]
	[InlineData("LoginFB", 2, "facebook_failed*; fail False -user")]
	[InlineData("LoginGuest", 1, "err_request; fail False")]
	[InlineData("RegisterApp", 1, "err_request; fail False")]
	[InlineData("RegisterEmail", 1, "email_failed*; fail False -user")]
	[InlineData("ResetPassword", 6, "err_email_used_by_facebook; fail False")]
	[InlineData("ResetPassword", 1, "err_cant_find_email; fail False")]
	[InlineData("SocialText", 1, "fail False")]
	[InlineData("SwitchToFacebook", 7, "err_facebook_already_existed; fail False")]
	[InlineData("SwitchToFacebook", 2, "err_problem; fail False")]
	[InlineData("TransferTicket", 1, "err_problem; fail False")]
	[InlineData("UpdateUserCharity", 1, "fail False")]
	public void Answer_412(string call, int code, string expected)
	{
		Assert.Equal(expected, Run(call, 412, code));
	}

	/// <summary>
	/// Status 500 with code 0. Each call here fails; some also show a popup, and some report the
	/// failure as no-internet.
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit", "fail False")]
	[InlineData("AddCredit", "fail False")]
	[InlineData("AddPendingRef", "err_request; fail False")]
	[InlineData("AddUserAchievement", "fail False")]
	[InlineData("AddUserScoreLB", "fail False")]
	[InlineData("AgreementRest", "birthday_failed; fail False -user")]
	[InlineData("BankDeposit", "err_request; fail False")]
	[InlineData("BankWithDraw", "err_request; fail False")]
	[InlineData("CashClaim", "fail False")]
	[InlineData("CheckBonusCredit", "fail False")]
	[InlineData("EnterReferralCode", "err_request; fail False")]
	[InlineData("EnterReferralCode fb", "fail False")]
	[InlineData("GetActivePot", "fail True")]
	[InlineData("GetAvgTickets", "fail False")]
	[InlineData("GetCountdown", "fail True")]
	[InlineData("GetDailyBonus", "err_problem; fail False")]
	[InlineData("GetEarnedLists", "err_request; fail False")]
	[InlineData("GetRefEarnedLists", "err_request; fail False")]
	[InlineData("GetRefPendingLists", "err_request; fail False")]
	[InlineData("GetUserAchievement", "fail False")]
	[InlineData("GetUserInfo", "fail True")]
	[InlineData("GetUserInfoEnd", "fail True")]
	[InlineData("GetUserInfoPot", "fail True")]
	[InlineData("GetUserScoreLB", "fail False")]
	[InlineData("GetWinners", "fail True")]
	[InlineData("LikeWinner", "fail False")]
	[InlineData("LoginEmail", "email_failed*; fail False -user")]
	[InlineData("LoginFB", "facebook_failed*; fail False -user")]
	[InlineData("LoginGuest", "err_request; fail False")]
	[InlineData("Logout", "fail False")]
	[InlineData("RegisterApp", "err_problem; fail False")]
	[InlineData("RegisterEmail", "email_failed*; fail False -user")]
	[InlineData("ResetPassword", "err_cant_find_email; fail False")]
	[InlineData("RestBackup", "fail False")]
	[InlineData("SocialText", "fail False")]
	[InlineData("SubmitPushNotification", "fail False")]
	[InlineData("SwitchToFacebook", "err_problem; fail False")]
	[InlineData("TransferTicket", "err_problem; fail False")]
	[InlineData("TutorialSaw", "fail False")]
	[InlineData("UpdateUserCharity", "err_problem; fail False")]
	public void Answer_other_status(string call, string expected)
	{
		Assert.Equal(expected, Run(call, 500, 0));
	}

	/// <summary>
	/// The connection is refused, so no answer arrives at all. Most calls show the no_internet
	/// popup and report True, but some report False, for example CashClaim, TransferTicket and
	/// ResetPassword.
	/// </summary>
	[Theory]
	[InlineData("AddAppBonusCredit", "fail True")]
	[InlineData("AddCredit", "fail True")]
	[InlineData("AddPendingRef", "no_internet*; fail True")]
	[InlineData("AddUserAchievement", "fail False")]
	[InlineData("AddUserScoreLB", "fail False")]
	[InlineData("AgreementRest", "no_internet*; fail True")]
	[InlineData("BankDeposit", "no_internet*; fail True")]
	[InlineData("BankWithDraw", "no_internet*; fail True")]
	[InlineData("CashClaim", "fail False")]
	[InlineData("CheckBonusCredit", "fail True")]
	[InlineData("CheckVersion", "fail False")]
	[InlineData("EnterReferralCode", "no_internet*; fail True")]
	[InlineData("EnterReferralCode fb", "fail False")]
	[InlineData("GetActivePot", "fail True")]
	[InlineData("GetAvgTickets", "fail False")]
	[InlineData("GetCountdown", "fail True")]
	[InlineData("GetDailyBonus", "no_internet*; fail True")]
	[InlineData("GetEarnedLists", "no_internet*; fail True")]
	[InlineData("GetProductInfo", "fail False")]
	[InlineData("GetRefEarnedLists", "no_internet*; fail True")]
	[InlineData("GetRefPendingLists", "no_internet*; fail True")]
	[InlineData("GetUserAchievement", "fail False")]
	[InlineData("GetUserInfo", "fail True")]
	[InlineData("GetUserInfoEnd", "fail True")]
	[InlineData("GetUserInfoPot", "fail True")]
	[InlineData("GetUserScoreLB", "fail False")]
	[InlineData("GetWinners", "fail True")]
	[InlineData("LikeWinner", "fail False")]
	[InlineData("LoginEmail", "no_internet*; fail True -user")]
	[InlineData("LoginFB", "no_internet*; fail True -user")]
	[InlineData("LoginGuest", "no_internet*; fail True")]
	[InlineData("Logout", "fail False")]
	[InlineData("RegisterEmail", "no_internet*; fail True -user")]
	[InlineData("ResetPassword", "no_internet*; fail False")]
	[InlineData("RestBackup", "fail False")]
	[InlineData("SocialText", "fail False")]
	[InlineData("SubmitPushNotification", "fail False")]
	[InlineData("SwitchToFacebook", "no_internet*; fail True")]
	[InlineData("TransferTicket", "no_internet*; fail False")]
	[InlineData("TutorialSaw", "fail False")]
	[InlineData("UpdateUserCharity", "no_internet*; fail True")]
	public void No_connection(string call, string expected)
	{
		Assert.Equal(expected, Run(Make(call, ClosedUrl)));
	}

	/// <summary>
	/// With these statuses, code 5 makes the call resend. Each one ends after four sends with a
	/// failure that is not flagged as no-internet.
	/// </summary>
	[Theory]
	[InlineData("AddUserAchievement", 200)]
	[InlineData("AddUserAchievement", 412)]
	[InlineData("AddUserScoreLB", 200)]
	[InlineData("AddUserScoreLB", 412)]
	[InlineData("CheckVersion", 200)]
	[InlineData("CheckVersion", 412)]
	[InlineData("CheckVersion", 500)]
	[InlineData("GetAvgTickets", 200)]
	[InlineData("GetAvgTickets", 412)]
	[InlineData("GetCountdown", 200)]
	[InlineData("GetCountdown", 412)]
	[InlineData("GetProductInfo", 200)]
	[InlineData("GetProductInfo", 412)]
	[InlineData("GetProductInfo", 500)]
	[InlineData("GetUserAchievement", 200)]
	[InlineData("GetUserAchievement", 412)]
	[InlineData("GetUserInfo", 200)]
	[InlineData("GetUserInfo", 412)]
	[InlineData("GetUserInfoEnd", 200)]
	[InlineData("GetUserInfoEnd", 412)]
	[InlineData("GetUserInfoPot", 200)]
	[InlineData("GetUserInfoPot", 412)]
	[InlineData("GetUserInfoStart", 200)]
	[InlineData("GetUserInfoStart", 412)]
	[InlineData("GetUserScoreLB", 200)]
	[InlineData("GetUserScoreLB", 412)]
	[InlineData("GetWinners", 200)]
	[InlineData("GetWinners", 412)]
	[InlineData("LikeWinner", 200)]
	[InlineData("LikeWinner", 412)]
	[InlineData("Logout", 200)]
	[InlineData("Logout", 412)]
	[InlineData("RestBackup", 200)]
	[InlineData("RestBackup", 412)]
	[InlineData("SubmitPushNotification", 200)]
	[InlineData("SubmitPushNotification", 412)]
	[InlineData("TutorialSaw", 200)]
	[InlineData("TutorialSaw", 412)]
	public void Retry_exhausted_sends_the_same_form_4_times_then_fails(string call, int status)
	{
		// Run reports the count only when it is above one, so "sent 4" proves that exactly four
		// requests reached this path.
		Assert.Equal("sent 4; fail False", Run(call, status, 5));
		// All four forms join to the same text, so a retry resends the first form instead of
		// rebuilding fields such as the key.
		Assert.Single(Sent().Select(q => string.Join("&", q.Form)).Distinct());
	}
}
