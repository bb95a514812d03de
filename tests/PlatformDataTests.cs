/*
 * Exercises the platform's data classes in a hand-built scene while a local REST server collects
 * the requests. The constructor points NetworkCommunication at that server and empties the
 * ScoreManager credit queue and the dragon flags. Dispose closes the server and fails the test if
 * any script threw. The tests follow queued ticket events until game over sends them as one combo
 * credit. They also follow the draw reveal: the winner's name and prize texts, the picture crop,
 * the ticket drain and the taps. The last test covers the sponsored moment picked from the last
 * draw credit and the reward popup it can bring.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// The platform's data classes at work: the ticket queue sent at game over, the draw reveal, the
/// sponsored reward moment after it, and the rules they rest on (encryption, number texts).
/// </summary>
public class PlatformDataTests : TestBase, IDisposable
{
	/// <summary>
	/// DrawPoints are encrypted and read back with this pair in both tests that use it.
	/// </summary>
	const string kPassword = "<ENCRYPTION_PASSWORD>", kSalt = "<ENCRYPTION_SALT>";

	readonly RestServerStandIn server = new RestServerStandIn();

	public PlatformDataTests()
	{
		NetworkCommunication.BaseUrl = server.Url;
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_DRAGON = Constants.IS_CLICK_DRAGON = false;
	}

	public void Dispose()
	{
		server.Dispose();
		// No script may have thrown along the way.
		Assert.Empty(Engine.Exceptions);
	}

	#region helpers
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		// The parent is set before AddComponent, so the component is already in place in the
		// hierarchy when it is added.
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	static void Tap()
	{
		// Press and release each take a frame, so a script that polls the mouse sees both the down
		// and the up.
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	static bool IsPlaying(Animator animator, string state)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	List<RestServerStandIn.Request> Sent(string path)
	{
		// Filters the recorded requests by exact path, keeping their order.
		return server.Requests.Where(r => r.Path == path).ToList();
	}

	/// <summary>
	/// A local web server answering every GET with the header of a PNG of that size (all that
	/// WWW.texture reads); the winner's picture URL points at it.
	/// </summary>
	static HttpListener ServePng(int width, int height, out string url)
	{
		// Binding to port 0 lets the OS pick a free port; the probe is stopped so that
		// HttpListener can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// Sixteen fixed bytes come first, then width and height as big-endian 32-bit integers at
		// offsets 16 and 20; the remaining bytes stay zero.
		byte[] png = new byte[33];
		new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
		BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
		BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// The background loop answers each request with the same bytes until Close makes
		// GetContext throw, which ends the loop through the catch.
		Task.Run(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					context.Response.OutputStream.Write(png, 0, png.Length);
					context.Response.Close();
				}
			}
			catch (Exception) { }
		});
		url = "http://127.0.0.1:" + port + "/winner.png";
		return listener;
	}
	#endregion

	[Fact]
	public void Ticket_events_are_sent_as_one_combo_credit_at_game_over()
	{
		var score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		// Score 30 is handed to each game over.
		score.EncryptedVariable = "30";

		// Dropped: the game was left before its game over.
		TalnetroGameConnector.Instance.AddEventToScore("GameWackyWarp-ScoreEvent");
		// The reset empties the queue, so the dropped event never reaches the server.
		ScoreManager.Instance.ResetQueueCredit();

		TalnetroGameConnector.Instance.AddEventToScoreWithPosition("GameWackyWarp-TicketEvent", new Vector3(1, 2, 0));
		TalnetroGameConnector.Instance.AddEventToScore("GameWackyWarp-ScoreEvent");
		TalnetroGameConnector.Instance.AddEventToScoreWithPosition("GameWackyWarp-TicketEvent", Vector3.zero);
		// Two ticket events and one score event are queued, and nothing is sent before game over.
		Assert.Empty(Sent("/addCredit"));

		// No connection at this game over: the queue stays for the next one.
		NetworkCommunication.BaseUrl = NetworkTestBase.ClosedUrl;
		TalnetroGameConnector.Instance.TransitionToGameOver(score);
		Engine.Step();
		// Two frames let the request go out and its reply be handled.
		Engine.Step();
		NetworkCommunication.BaseUrl = server.Url;
		// One more score event makes two of each. The combo counts events by name, {TicketEvent:
		// 2, ScoreEvent: 2}, and is sent without a num field.
		TalnetroGameConnector.Instance.AddEventToScore("GameWackyWarp-ScoreEvent");
		TalnetroGameConnector.Instance.TransitionToGameOver(score);
		Engine.Step();
		Engine.Step();
		RestServerStandIn.Request credit = Assert.Single(Sent("/addCredit"));
		Assert.Equal("{\"GameWackyWarp-TicketEvent\":2,\"GameWackyWarp-ScoreEvent\":2}", credit.Form["combo"]);
		Assert.False(credit.Form.ContainsKey("num"));

		// The server accepted the queue: the next game over has nothing to send.
		TalnetroGameConnector.Instance.TransitionToGameOver(score);
		Engine.Step();
		Engine.Step();
		Assert.Single(Sent("/addCredit"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Draw_reveal_shows_the_winner_drains_the_tickets_and_ends_on_a_tap(bool charity)
	{
		// 1200 tickets to drain during the reveal.
		PlayerProfile.DrawPoints = Encryption.Encrypt(kPassword, kSalt, 1200L);
		PlayerPrefs.SetString("BigTimeUserID", "u1");
		// The shared app data holds user u1, so DrawViewed can be set on that entry at the end.
		PlayerPrefs.SetString("BigTimeSharedAppData", "[{\"UserId\":\"u1\"}]");
		PlayerPrefs.SetString("BigTimeWinnerFirstName", "jonathan");
		PlayerPrefs.SetString("BigTimeWinnerLastName", "christopherson-smithers");
		PlayerPrefs.SetString("BigTimeWinnerPrize", "25000");
		PlayerPrefs.SetInt("BigTimeWinnerCharityEnable", charity ? 1 : 0);
		PlayerPrefs.SetString("BigTimeWinnerCharityFirstName", "unicef");
		PlayerPrefs.SetString("BigTimeWinnerCharityPrize", "1000");
		string url;
		// The winner's picture is 200x100 and the charity's is 100x200, so the two crops differ.
		HttpListener pictures = ServePng(200, 100, out url);
		PlayerPrefs.SetString("BigTimeWinnerImageUrl", url);
		HttpListener charityPicture = ServePng(100, 200, out url);
		PlayerPrefs.SetString("BigTimeWinnerCharityImageUrl", url);
		Constants.IS_DRAWING = true;
		// The reply's lastDrawCredit of 12000 later selects the ticket_10K moment.
		server.Answer("getUserInfoPot", data: "{\"lastDrawCredit\": 12000, \"drawViewed\": true}");

		// The draw screen as the editor holds it: strip, bar and the vortex with its parts.
		var strip = ForegroundManager.Instance.stripPanel = new GameObject("Strip").AddComponent<StripPanel>();
		strip.ticketText = Child<UnityEngine.UI.Text>(strip.gameObject, "Tickets");
		strip.drawMessage = new GameObject("DrawMessage");
		strip.ShowDrawMessage();
		var barObject = new GameObject("Bar");
		// The bar is built inactive and activated once its fields are set, so its start-up code
		// already sees them; the vortex root below is built the same way.
		barObject.SetActive(false);
		var bar = barObject.AddComponent<TalnetroBarFade>();
		bar.animator = barObject.AddComponent<Animator>();
		bar.line1 = Child<TextMesh>(barObject, "Line1").gameObject.AddComponent<LocalizedTextMesh>();
		barObject.SetActive(true);
		var root = new GameObject("BigTalnetroVortex");
		root.SetActive(false);
		var stars = Child<Animator>(root, "Winrs_With_Stars");
		var prize = Child<Animator>(root, "NextPrize");
		var prizeText = Child<TextMesh>(prize.gameObject, "Prize");
		var ticket = Child<Animator>(root, "Big_Talnetro_Ticket");
		var name = Child<TextMesh>(ticket.gameObject, "BigWinnerName");
		var quote = Child<TextMesh>(ticket.gameObject, "BigWinnerQuote");
		var vortex = root.AddComponent<BigTalnetroVortex>();
		vortex.facebookImage = Child<MeshRenderer>(root, "Picture");
		vortex.facebookImage.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		vortex.defaultImage = new Texture2D(2, 2);
		root.SetActive(true);
		var ticketEvents = ticket.gameObject.AddComponent<WinnerTicketStart>();
		Engine.Step();
		// Two frames let both pictures download, after which the servers are closed.
		Engine.Step();
		pictures.Close();
		charityPicture.Close();

		// A full name of 25 or more characters keeps the last name's initial.
		Assert.Equal("Jonathan C.", name.text);
		// 25000 is shown with a dollar sign and a thousands separator.
		Assert.Equal("$25,000", quote.text);
		Assert.Equal("And the winner is...", bar.line1.GetComponent<TextMesh>().text);
		// The 200x100 picture is cropped to its centred square.
		Material material = vortex.facebookImage.sharedMaterial;
		Assert.Equal(200, ((Texture2D)material.mainTexture).width);
		// A 200x100 picture keeps half its width: scale x = 100/200 = 0.5, and offset x = (1 -
		// 0.5) / 2 = 0.25 centres the square.
		Assert.Equal(new Vector2(0.5f, 1f), material.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(0.25f, 0f), material.GetTextureOffset("_MainTex"));

		// Tickets drain from second 1 to 7: half are left at second 4.
		Engine.Run(4f - Time.time);
		// Half of 1200 is 600, and the range 570 to 630 allows for frame timing.
		Assert.InRange(long.Parse(strip.ticketText.text.Replace(",", "")), 570, 630);
		Engine.Run(4f);
		Assert.Equal("0", strip.ticketText.text);

		ticketEvents.HideMessage();
		Assert.False(strip.drawMessage.activeSelf);
		vortex.ShowNextPrize(25000);
		Engine.Step();
		// The next prize is shortened to $25K, but ShowNextPrize alone does not open the bubble.
		Assert.Equal("$25K", prizeText.text);
		Assert.False(prize.GetBool("Open"));
		ticketEvents.Ready();
		Engine.Step();
		// Ready sets the prize animator's Open bool, seen after one frame.
		Assert.True(prize.GetBool("Open"));

		// Taps before the ticket animation has finished do nothing.
		Tap();
		Assert.False(PlayerProfile.IsDrawViewed);
		// Playing FinishedWinner marks the winner part done, so the next tap counts.
		ticket.Play("FinishedWinner");
		Tap();
		if (charity)
		{
			Assert.True(IsPlaying(ticket, "Big_Talnetro_Ticket_Charity"));
			Assert.True(IsPlaying(bar.animator, "barFadeOut"));
			Assert.False(PlayerProfile.IsDrawViewed);
			ticketEvents.UpdateImage();
			Assert.Equal("Unicef", name.text);
			Assert.Equal("$1,000", quote.text);
			// The charity's 100x200 picture shows with its own crop.
			Assert.Equal(new Vector2(1f, 0.5f), material.GetTextureScale("_MainTex"));
			Assert.Equal(new Vector2(0f, 0.25f), material.GetTextureOffset("_MainTex"));
			Assert.True(IsPlaying(bar.animator, "barFadeInCharity"));
			Assert.Equal("And the charity is...", bar.line1.GetComponent<TextMesh>().text);
			ticket.Play("Finished");
			Tap();
		}
		// The final tap ends the reveal: the end animations play, the draw is marked viewed on the
		// profile and in the shared data, and getUserInfoPot is requested exactly once.
		Assert.True(IsPlaying(ticket, "Big_Talnetro_Ticket_End"));
		Assert.True(IsPlaying(stars, "WinrsDrawUp"));
		Assert.True(PlayerProfile.IsDrawViewed);
		Assert.True(PlatformSharedDataManager.Instance.GetUserWithUserID("u1").DrawViewed);
		Assert.Single(Sent("/getUserInfoPot"));

		// The prize bubble closes once it has stayed.
		prize.Play("PrizeStay");
		Engine.Step();
		Assert.False(prize.GetBool("Open"));

		// The other name rules: a long single name is cut, "no one" is no winner, no prize hides
		// the quote.
		vortex.SetName("", "abcdefghijklmnopqrstuvwxyz", 0);
		// The 26 letters are cut to 21 plus "...", and a prize of 0 hides the quote.
		Assert.Equal("Abcdefghijklmnopqrstu...", name.text);
		Assert.False(quote.gameObject.activeSelf);
		vortex.SetName("anna", "lee", 5);
		Assert.Equal("Anna Lee", name.text);
		vortex.SetName("No One", "lee", 5);
		Assert.Equal("No winner", name.text);

		// The server's last draw credit picks the next sponsored moment.
		Child<AnimationEvent>(new GameObject("Draw"), "Events").SwitchScene();
		Assert.Equal("ticket_10K", Kiip.savedMoments.Last());
	}

	[Fact]
	public void Sponsored_moment_follows_the_last_draw_and_grants_the_given_reward()
	{
		ForegroundManager foreground = ForegroundManager.Instance;
		foreground.stripPanel = new GameObject("Strip").AddComponent<StripPanel>();
		foreground.stripPanel.drawMessage = new GameObject("DrawMessage");
		foreground.stripPanel.drawMessage.SetActive(false);

		// Each last draw credit maps to its moment: 0 to ticket_0, 999 to ticket_1, 7500 to
		// ticket_5K, and 100000 to ticket_100K.
		foreach (var (credit, moment) in new[] { (0L, "ticket_0"), (999L, "ticket_1"), (7500L, "ticket_5K"), (100000L, "ticket_100K") })
		{
			PlayerPrefs.SetString("BigTimeWinnerFirstName", "anna");
			PlayerPrefs.SetInt("BigTimeWinnerCharityEnable", 1);
			Constants.IS_DRAWING = true;
			// LastDrawCredit is encrypted with its own key pair, not the DrawPoints pair.
			PlayerProfile.LastDrawCredit = Encryption.Encrypt("CONFIG_KEY_PLACEHOLDER", "CONFIG_VALUE_KEY_PLACEHOLDER", credit);
			var parent = new GameObject("Draw");
			Child<AnimationEvent>(parent, "Events").SwitchScene();
			Assert.Equal(moment, Kiip.savedMoments.Last());

			// No reward: the draw ends at once.
			Assert.False(Constants.IS_DRAWING);
			Assert.False(PlayerPrefs.HasKey("BigTimeWinnerFirstName"));
			Assert.False(PlayerPrefs.HasKey("BigTimeWinnerCharityEnable"));
			Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
			Assert.True(foreground.stripPanel.drawMessage.activeSelf);
			Engine.Step();
			// After a frame the Draw parent is destroyed; Unity's overloaded == reports a
			// destroyed object as null.
			Assert.True(parent == null);
		}
		// No credit was sent while no reward was granted.
		Assert.Empty(Sent("/addCredit"));

		// With content of 250 granted, the next SwitchScene shows TICKET_EARNED instead of ending
		// the draw, and leaves the START panel open.
		Kiip.GiveContent(new Kiip.Content { quantity = 250 });
		PanelManager.Instance.OpenPanel(PANEL.START);
		Child<AnimationEvent>(new GameObject("Draw"), "Events").SwitchScene();
		Assert.True(foreground.isPopupShow);
		Assert.Equal(POPUP.TICKET_EARNED, foreground.popupType);
		Assert.Same(Constants.GetSpecialInfo("watched_video"), foreground.popupInfo);
		Assert.Equal(new long[] { 250 }, foreground.popupValues);
		Assert.Equal(new[] { "250" }, foreground.popupTexts);
		Assert.Equal(PANEL.START, PanelManager.Instance.type);

		// Button 1 sends 250 as a Rewards credit and returns to game selection; two frames let the
		// request complete.
		foreground.PressButton(1);
		Engine.Step();
		Engine.Step();
		RestServerStandIn.Request sent = Assert.Single(Sent("/addCredit"));
		Assert.Equal(("Rewards", "rewards", "250"), (sent.Form["gameName"], sent.Form["eventName"], sent.Form["num"]));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
	}
}
