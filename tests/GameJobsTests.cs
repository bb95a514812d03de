/*
 * Plays the game's jobs end to end through the scene SceneBuilder builds. It drives the game with
 * taps, swipes, contacts and Engine steps, then checks scene objects, saved PlayerPrefs, queued
 * credits, analytics events and the requests RestServerStandIn records. xUnit makes a new instance
 * per test, so the constructor's Fresh and Dispose bracket each one; a test that needs a second
 * run inside one method calls Engine.Reset and then Fresh itself. Start loads the scene and taps
 * play, and Play also picks a level and dismisses the challenge bar. Progress strings hold one
 * digit per open level: 4 reads as three platinum stars, and a trailing 0 is the newest open
 * level, with no stars yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TALNETRO;
using Example;
using Xunit;

/// <summary>
/// The game's jobs, each played through the scene the example builds: the host taps, swipes and sends the contacts
/// that a player and physics would cause, and the game's own code does the rest.
/// </summary>
public class GameJobsTests : TestBase, IDisposable
{
	/// <summary>
	/// PlayerPrefs keys the game uses for the finished-tutorial flag and for the progress string.
	/// </summary>
	const string TutorialKey = "BigTimeInGameTutorialSlot001", SaveKey = "wwsd_u1";
	/// <summary>
	/// Keys of the credit queue: the score event carries the level's score (30 for a win and 6 for
	/// a loss in these tests), and the ticket event carries a count.
	/// </summary>
	const string ScoreEvent = "GameWackyWarp-ScoreEvent", TicketEvent = "GameWackyWarp-TicketEvent";

	/// <summary>
	/// One server per test instance; Fresh points NetworkCommunication at it, and Dispose releases
	/// it.
	/// </summary>
	readonly RestServerStandIn server = new RestServerStandIn();

	public GameJobsTests()
	{
		Fresh();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	/// <summary>
	/// What a new process starts with: an empty ticket queue, the server stand-in as the platform's server and a
	/// signed-in user.
	/// </summary>
	void Fresh()
	{
		// Clears queued credits so Queue starts empty, clears the forced locked page and sets the
		// user id, all before any scene is built.
		ScoreManager.Instance.ResetQueueCredit();
		LevelController.forceLockedPage = false;
		// Sending requests here is what lets the Win test find /addCredit and /addUserAchievement
		// in server.Requests.
		NetworkCommunication.BaseUrl = server.Url;
		PlayerPrefs.SetString("BigTimeUserID", "u1");
	}

	/// <summary>The scene loaded and the play button tapped; saved is the progress stored on this device.</summary>
	SceneBuilder Start(string saved = null, bool tutorialDone = true)
	{
		// With the tutorial marked done, the play button opens level select; without it, a new
		// player goes straight into level 1 with the tutorial bar, as the first test checks.
		if (tutorialDone) PlayerPrefs.SetInt(TutorialKey, 1);
		// Written before Build so the game reads it on load; the Progress test shows it is then
		// merged with the server's string.
		if (saved != null) PlayerPrefs.SetString(SaveKey, saved);
		SceneBuilder s = SceneBuilder.Build();
		// Runs the scene's first 0.2 s of frames before the play button is tapped.
		Engine.Run(0.2f);
		s.StartGame();
		return s;
	}

	/// <summary>Level N picked in the level select, the challenge bar tapped away and the candy going again.</summary>
	SceneBuilder Play(int level, string saved = null)
	{
		SceneBuilder s = Start(saved);
		s.PlayLevel(level);
		// Dismisses the challenge bar shown when a level starts; the 0.3 s run afterwards lets
		// play carry on.
		SceneBuilder.TapScreen();
		Engine.Run(0.3f);
		return s;
	}

	/// <summary>
	/// The queue is null until a credit is queued, so an empty dictionary is returned instead and
	/// Assert.Empty and lookups don't fail.
	/// </summary>
	static Dictionary<string, int> Queue { get { return OfflineCache.Instance.Data.QueueCredits ?? new Dictionary<string, int>(); } }

	static void RunUntil(Func<bool> done)
	{
		// Stops after 600 steps even if the condition is never met, so the next assert fails
		// instead of the test hanging.
		for (int i = 0; i < 600 && !done(); i++) Engine.Step();
	}

	static void Spike(SceneBuilder s)
	{
		// The spike touching the candy's body loses the level. The 1.1 s run covers the game-over
		// delay the Lose test measures (between 0.9 and 1.1 s), so the panel's buttons can be
		// tapped next.
		SceneBuilder.Contact(s.Find<Collider2D>("Spike"), s.candyBody);
		Engine.Run(1.1f);
	}

	[Fact]
	public void PlayButton_NewPlayerGetsTheTutorialOnLevel1_OthersGetLevelSelect_WithOnlyLevel1OpenWhenNothingIsSaved()
	{
		// Without the tutorial flag, the play button goes straight to level 1 in the game scene
		// and shows the tutorial bar.
		SceneBuilder s = Start(tutorialDone: false);
		Assert.Equal(SCENE.GAME, s.platform.currentScene);
		Assert.True(s.play.activeSelf);
		Assert.False(s.levelSelect.activeSelf);
		Assert.Equal("Level: 1", s.main.levelText.text);
		Assert.True(s.platform.isShowTutBar);

		// Reset and Fresh act as a new process. With the flag set and nothing saved, level select
		// shows with only level 1 open, and the progress string "0" is saved.
		Engine.Reset();
		Fresh();
		s = Start();
		Assert.True(s.levelSelect.activeSelf);
		Assert.False(s.play.activeSelf);
		Assert.Equal(1, LevelController.UnlockLevel);
		Assert.True(s.levelButtons[0].cButton.buttonText.activeSelf);
		Assert.False(s.levelButtons[1].cButton.buttonText.activeSelf);
		Assert.Equal("0", PlayerPrefs.GetString(SaveKey));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelSelect_ShowsThePageOfTheHighestUnlockedLevel_StarsLocksAndTheLockedPagePanel()
	{
		// Twenty 4s, then 3, 1 and 0: 20×3 + 3 + 1 = 64 stars, with levels 1 to 23 open; level 23
		// is on the page at horizontal position 0.25.
		SceneBuilder s = Start(new string('4', 20) + "310");
		Assert.Equal("64", s.select.numStarText.text);
		Assert.Equal(0.25f, s.scroll.scrollRect.horizontalNormalizedPosition, 3);
		Assert.True(s.select.prev.activeSelf);
		Assert.True(s.select.next.activeSelf);
		Assert.False(s.unlock.content.activeSelf);

		// Buttons 0, 20, 21, 22 and 23 are levels 1, 21, 22, 23 and 24. A 4 shows platinum
		// sprites, a 3 three plain stars and a 1 one star; the 0 of the newest level shows no
		// stars, and level 24 has the locked sprite and no number.
		LevelButton perfect = s.levelButtons[0], three = s.levelButtons[20], one = s.levelButtons[21], newest = s.levelButtons[22], locked = s.levelButtons[23];
		Assert.Equal("1", perfect.cButton.buttonText.GetComponent<TextMeshProUGUI>().text);
		Assert.All(perfect.stars, star => Assert.Same(perfect.platinumStar, star.GetComponent<Image>().sprite));
		Assert.Equal("21", three.cButton.buttonText.GetComponent<TextMeshProUGUI>().text);
		Assert.All(three.stars, star => Assert.True(star.activeSelf));
		Assert.NotSame(three.platinumStar, three.stars[0].GetComponent<Image>().sprite);
		Assert.Equal(new[] { true, false, false }, one.stars.Select(star => star.activeSelf));
		Assert.Equal("23", newest.cButton.buttonText.GetComponent<TextMeshProUGUI>().text);
		Assert.False(newest.starRoot.activeSelf);
		Assert.False(locked.cButton.buttonText.activeSelf);
		Assert.False(locked.starRoot.activeSelf);
		Assert.Same(locked.cButton.inactiveSprite, locked.GetComponent<Image>().sprite);

		// The next page is locked, so the unlock panel shows 48 stars still needed and no
		// select-level sign. Two more taps reach the last page, where next hides; four prev taps
		// from there reach the first page, where prev hides, which makes five pages at positions 0
		// to 1 in steps of 0.25.
		SceneBuilder.Tap(s.nextPageButton);
		Assert.True(s.unlock.content.activeSelf);
		Assert.False(s.unlock.selectLevelSign.activeSelf);
		Assert.Equal("48", s.unlock.neededStarsValue.text);
		SceneBuilder.Tap(s.nextPageButton);
		SceneBuilder.Tap(s.nextPageButton);
		Assert.False(s.select.next.activeSelf);
		SceneBuilder.Tap(s.prevButton);
		Assert.True(s.select.next.activeSelf);
		for (int i = 0; i < 3; i++) SceneBuilder.Tap(s.prevButton);
		Assert.False(s.select.prev.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayingALevel_LoadsItCountsTheAttempt_AndASwipeCutsTheRopeAndLetsTheCandyGo()
	{
		SceneBuilder s = Start();
		// Gravity is turned up and the score set to 12 beforehand, so the assertions show that
		// PlayLevel puts gravity back to -9.81 and the score back to 0.
		Physics2D.gravity = new Vector2(0, 9.81f);
		LevelController.Score.EncryptedVariable = "12";
		s.PlayLevel(1);
		// The level prefab is instantiated under levelsRoot, its one rope and its Hook are
		// registered, and level 1's attempt counter becomes 1.
		Assert.Equal("Level_1(Clone)", s.main.activeLevelRoot.name);
		Assert.Same(s.main.levelsRoot, s.main.activeLevelRoot.parent);
		Assert.Equal("Level: 1", s.main.levelText.text);
		Assert.Equal(0, LevelController.Score.GetDecryptedInt);
		Assert.Equal(-9.81f, Physics2D.gravity.y, 3);
		Transform rope = Assert.Single(s.main.chainHolders);
		Assert.Same(s.main.activeLevelRoot.Find("Hook"), Assert.Single(s.main.suspensions));
		Assert.Equal(1, PlayerPrefs.GetInt("MiniGameLevel1Attempt"));
		Candy candy = s.candy;
		Assert.Equal(rope, Assert.Single(candy.GetConnectedChainHolders()));

		// After the challenge bar is dismissed, the swipe cuts the only rope, which removes it
		// from chainHolders and removes the candy's DistanceJoint2D.
		SceneBuilder.TapScreen();
		s.CutRope();
		Assert.Empty(s.main.chainHolders);
		Assert.Empty(candy.GetComponents<DistanceJoint2D>());
		Transform last = rope.GetChild(rope.childCount - 1);
		// With the candy moved to (2, -1), one step leaves the rope's last link within 0.2 of it.
		s.MoveCandy(new Vector3(2, -1, 0));
		Engine.Step();
		Assert.True(Vector3.Distance(candy.transform.position, last.position) < 0.2f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Stars_EachStarTouchedCountsOnce_UpToThree()
	{
		// Saved "30" opens level 2. Touching Star0 and then sending its contact again still counts
		// 1 and lights only the first star object. The level's four stars stop the count at 3, and
		// Star3 is gone from the level 0.2 s after it is touched.
		SceneBuilder s = Play(2, "30");
		Collider2D first = s.Find<Collider2D>("Star0");
		s.Touch("Star0");
		SceneBuilder.Contact(first, s.candyCollider);
		Assert.Equal(1, Stars.instance.numStars.GetDecryptedInt);
		Assert.True(Stars.instance.starObjects[0].activeSelf);
		Assert.False(Stars.instance.starObjects[1].activeSelf);
		foreach (string star in new[] { "Star1", "Star2", "Star3" }) s.Touch(star);
		Assert.Equal(3, Stars.instance.numStars.GetDecryptedInt);
		Engine.Run(0.2f);
		Assert.Null(s.main.activeLevelRoot.Find("Star3"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Stars_BobUpAndDownTheirPath_TurningBackAtBothEnds()
	{
		// A star bobs 0.07 below and above its start at 0.1 units a second, 1.4 s a way.
		var star = new GameObject("Star").AddComponent<Star>();
		var turns = new List<double>();
		var turnTimes = new List<float>();
		float last = 0;
		int direction = 0;
		// Six seconds' worth of steps at 60 a second, which covers more than the three turns
		// asserted.
		for (int i = 0; i < 6 * 60; i++)
		{
			Engine.Step();
			float y = star.transform.position.y;
			// The direction of this step is 0 when y moved less than 1e-6, otherwise the sign of
			// the move. A turn is a change between two nonzero directions, recorded at the
			// previous y (the end point), rounded to 3 places.
			int d = Math.Abs(y - last) < 1e-6f ? 0 : Math.Sign(y - last);
			if (d != 0 && direction != 0 && d != direction)
			{
				turns.Add(Math.Round(last, 3));
				turnTimes.Add(Time.time);
			}
			if (d != 0)
				direction = d;
			last = y;
		}

		// From the lower end (where it starts) up, then back down the whole way, and up again.
		Assert.Equal(new[] { -0.07, 0.07, -0.07 }, turns.GetRange(0, 3));
		// From the second turn to the third is one full way, top to bottom: 0.14 units at 0.1
		// units a second takes 1.4 s, with ±0.05 allowed.
		Assert.InRange(turnTimes[2] - turnTimes[1], 1.35f, 1.45f);
	}

	[Fact]
	public void Win_StoresStarsUnlocksScoresQueuesTicketsSavesAndShowsTheGameOverPanel()
	{
		// Winning level 1 sets status Complete and stores a 4 (TotalStars 3, PlatinumStars 1). It
		// also unlocks level 2, sets the score to 30, reports one MiniGame_LevelComplete with
		// attempt 1, and queues a score of 30 and one ticket.
		SceneBuilder s = Play(1);
		s.Win();
		Assert.Equal(MainController.Status.Complete, MainController.instance.status);
		Assert.Equal(4, LevelController.GetNumStar(1));
		Assert.Equal(3, LevelController.TotalStars.GetDecryptedInt);
		Assert.Equal(1, LevelController.PlatinumStars.GetDecryptedInt);
		Assert.Equal(2, LevelController.UnlockLevel);
		Assert.Equal(30, LevelController.Score.GetDecryptedInt);
		AnalyticsEvent report = Assert.Single(Analytics.events, e => e.Name == "MiniGame_LevelComplete");
		Assert.Equal(1, report.Data["Level"]);
		Assert.Equal(1, report.Data["Attempts"]);
		Assert.Equal(30, Queue[ScoreEvent]);
		Assert.Equal(1, Queue[TicketEvent]);
		Assert.False(s.gameover.gameObject.activeSelf);

		// The game-over panel shows only after this 3.1 s run. By then "40" is saved and sent as
		// achievements, the single /addCredit request carries the score of 30, and the queue is
		// empty.
		Engine.Run(3.1f);
		Assert.True(s.gameover.gameObject.activeSelf);
		Assert.Equal("4", s.gameover.scoreText.text);
		Assert.Equal("40", PlayerPrefs.GetString(SaveKey));
		Assert.Contains(server.Requests, r => r.Path == "/addUserAchievement" && r.Form["achievements"] == "40");
		RestServerStandIn.Request credit = Assert.Single(server.Requests, r => r.Path == "/addCredit");
		Assert.Contains("\"" + ScoreEvent + "\":30", credit.Form["combo"]);
		Assert.Empty(Queue);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Lose_TheCandyLeavingTheViewAfterItWasSeen_Adds6AndEndsTheGameAfterItsDelay()
	{
		SceneBuilder s = Play(1);
		s.CutRope();
		// After a cut the candy is moved far below; because seenCamera is false, leaving the view
		// does not lose, and the game is still playing 0.4 s later.
		s.candy.seenCamera = false;
		s.MoveCandy(new Vector3(0, -9, 0));
		Engine.Run(0.4f);
		Assert.Equal(MainController.Status.Playing, MainController.instance.status);

		// Back at the origin for 0.4 s and then moved out again, the candy now ends the game with
		// a score of 6.
		s.MoveCandy(Vector3.zero);
		Engine.Run(0.4f);
		s.MoveCandy(new Vector3(0, -9, 0));
		RunUntil(() => MainController.instance.status != MainController.Status.Playing);
		Assert.Equal(MainController.Status.GameOver, MainController.instance.status);
		Assert.Equal(6, LevelController.Score.GetDecryptedInt);
		// The panel is still hidden 0.9 s after the game ends and shows 0.2 s later, so the delay
		// lies between 0.9 and 1.1 s.
		Engine.Run(0.9f);
		Assert.False(s.gameover.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.True(s.gameover.gameObject.activeSelf);
		Assert.Contains("\"" + ScoreEvent + "\":6", Assert.Single(server.Requests, r => r.Path == "/addCredit").Form["combo"]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AfterGameOver_NextLevel_LevelSelectWhenTheNextPageIsLocked_Retry_LevelList_Quit()
	{
		// Eighteen 1s and a 0 open levels 1 to 19; winning 19 and tapping next loads level 20.
		SceneBuilder s = Play(19, new string('1', 18) + "0");
		s.Win();
		Engine.Run(3.1f);
		SceneBuilder.Tap(s.nextButton);
		Engine.Run(0.1f);
		Assert.False(s.gameover.gameObject.activeSelf);
		Assert.Equal("Level: 20", s.main.levelText.text);

		// A loss on level 20 followed by retry plays it again, with its attempt counter at 2.
		Spike(s);
		SceneBuilder.Tap(s.retryButton);
		Engine.Run(0.1f);
		Assert.Equal(MainController.Status.Playing, MainController.instance.status);
		Assert.Equal(2, PlayerPrefs.GetInt("MiniGameLevel20Attempt"));

		// Winning level 20 brings the total to 18 + 3 + 3 = 24 stars. Next then opens level
		// select, because the page with level 21 is locked, and the panel asks for 56 − 24 more.
		s.Win();
		Engine.Run(3.1f);
		SceneBuilder.Tap(s.nextButton);
		Engine.Run(0.1f);
		Assert.True(s.levelSelect.activeSelf);
		Assert.Equal(0.25f, s.scroll.scrollRect.horizontalNormalizedPosition, 3);
		Assert.True(s.unlock.content.activeSelf);
		Assert.Equal((56 - 24).ToString(), s.unlock.neededStarsValue.text);

		s.PlayLevel(20);
		Spike(s);
		// After another loss, the level list button goes back to level select, not to play.
		SceneBuilder.Tap(s.levelListButton);
		Engine.Run(0.1f);
		Assert.True(s.levelSelect.activeSelf);
		Assert.False(s.play.activeSelf);

		s.PlayLevel(20);
		Spike(s);
		// Quit returns to the main scene's game selection with the home screen shown, and the game
		// no longer has priority.
		SceneBuilder.Tap(s.quitButton);
		Engine.Run(0.1f);
		Assert.Equal(SCENE.MAIN, s.platform.currentScene);
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.True(s.home.activeSelf);
		Assert.False(s.gameover.gameObject.activeSelf);
		Assert.False(TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FirstTimeTutorial_HoldsLevel1UntilTheStepShows_AndIsDoneWhenNoRopeHoldsTheCandy()
	{
		// A new player's first cut, made before the finger tutorial is ready, leaves the rope.
		// After 1.5 s the step is ready, and the next cut completes it: the flag is saved, the bar
		// hides and the finger tutorial is destroyed.
		SceneBuilder s = Start(tutorialDone: false);
		s.CutRope();
		Assert.Single(s.main.chainHolders);

		Engine.Run(1.5f);
		Assert.True(s.fingerTutorial.IsReady);
		Assert.False(s.ww.TutorialStepComplete);
		s.CutRope();
		Engine.Run(0.1f);
		Assert.True(s.ww.TutorialStepComplete);
		Assert.Equal(1, PlayerPrefs.GetInt(TutorialKey));
		Assert.False(s.platform.isShowTutBar);
		Assert.True(s.gameManager.TutorialComplete);
		Assert.True(s.fingerTutorial == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Progress_IsLoadedAndMergedWithTheServersString_TheHigherSumWins_ATieKeepsTheLocalOne()
	{
		// Local "31" sums to 4 and the server's "333" to 9, so the server's string wins: 3 levels
		// open, 9 stars, and "333" saved locally.
		server.Answer("/getUserAchievement", data: "333");
		Start("31");
		Assert.Equal(3, LevelController.UnlockLevel);
		Assert.Equal(9, LevelController.TotalStars.GetDecryptedInt);
		Assert.Equal("333", PlayerPrefs.GetString(SaveKey));

		Engine.Reset();
		Fresh();
		// Local "4" and the server's "22" both sum to 4, and the tie keeps "4": 1 level, 3 stars
		// of which 1 is platinum.
		server.Answer("/getUserAchievement", data: "22");
		SceneBuilder s = Start("4");
		Assert.Equal(1, LevelController.UnlockLevel);
		Assert.Equal(3, LevelController.TotalStars.GetDecryptedInt);
		Assert.Equal(1, LevelController.PlatinumStars.GetDecryptedInt);
		Assert.Equal("4", PlayerPrefs.GetString(SaveKey));
		Assert.Equal("3", s.select.numStarText.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Pause_WhileThePlatformHoldsTheGame_TweensStopTheCandyFreezesAndTheLightningHoldsItsTimer()
	{
		// The candy gets a velocity, the level runs 1.1 s, and then a popup holds the game. Over
		// the next 4 s the star does not move, the candy is kinematic at zero velocity, the bolt
		// stays on past its 3.5 s toggle, and a cut is refused.
		SceneBuilder s = Play(2, "30");
		Candy candy = s.candy;
		candy.rb.velocity = new Vector2(1, -3);
		Transform star = s.main.activeLevelRoot.Find("Star0");
		GameObject bolt = s.main.activeLevelRoot.Find("Lightning/Bolt").gameObject;
		Engine.Run(1.1f);
		s.foreground.OpenPopupSimple(POPUP.SIMPLE_DIALOG, new Info { title = "Hold on" }, null, null, null);
		Engine.Run(0.4f);
		Vector3 held = star.position;
		Engine.Run(4f);
		Assert.True(s.ww.Paused);
		Assert.Equal(held, star.position);
		Assert.True(candy.rb.isKinematic);
		Assert.Equal(Vector2.zero, candy.rb.velocity);
		Assert.True(bolt.activeSelf);
		s.CutRope();
		Assert.Single(s.main.chainHolders);

		// Closing the popup resumes play: the candy's velocity (1, -3) returns, cuts work and the
		// star moves. The 1.1 s before the popup plus 3.7 s after it pass 3.5 s, so the bolt is
		// off.
		s.foreground.PressButton(1);
		Engine.Run(0.4f);
		Assert.False(s.ww.Paused);
		Assert.False(candy.rb.isKinematic);
		Assert.Equal(new Vector2(1, -3), candy.rb.velocity);
		s.CutRope();
		Assert.Empty(s.main.chainHolders);
		Assert.NotEqual(held, star.position);
		Engine.Run(3.3f);
		Assert.False(bolt.activeSelf);

		// The in-game pause and resume buttons hold and release the game in the same way.
		s.foreground.ingameUI.Pause();
		Engine.Run(0.4f);
		Assert.True(s.ww.Paused);
		Assert.True(candy.rb.isKinematic);
		s.foreground.ingameUI.Resume();
		Engine.Run(0.4f);
		Assert.False(s.ww.Paused);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CharacterChange_TheCandyShowsTheChosenCharactersSprite()
	{
		SceneBuilder s = Play(1);
		// The candy's child sprite follows PlayerProfile.currentCharacter within one step.
		SpriteRenderer look = s.candy.GetComponentInChildren<SpriteRenderer>();
		Assert.Same(s.ww.characterSprites[0], look.sprite);
		PlayerProfile.currentCharacter = 1;
		Engine.Step();
		Assert.Same(s.ww.characterSprites[1], look.sprite);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Bubble_PicksUpTheCandy_RisesAgainstGravity_ATapPopsItAndBlocksCuttingFor02s()
	{
		SceneBuilder s = Play(2, "30");
		Bubble bubble = s.Find<Bubble>("Bubble");
		// Touching the bubble joins it to the candy with a FixedJoint2D and sends it upward; with
		// gravity flipped to +9.81, its y velocity turns negative after one step.
		s.Touch("Bubble");
		Engine.Run(0.2f);
		Assert.Same(bubble, s.candy.bubble);
		Assert.True(bubble.isFlying);
		Assert.Same(s.candy.rb, bubble.GetComponent<FixedJoint2D>().connectedBody);
		Assert.True(bubble.GetComponent<Rigidbody2D>().velocity.y > 0);
		Physics2D.gravity = new Vector2(0, 9.81f);
		Engine.Step();
		Assert.True(bubble.GetComponent<Rigidbody2D>().velocity.y < 0);

		// Tapping the bubble's Touch child pops it and blocks a cut made at once; 0.2 s later the
		// cut works.
		SceneBuilder.Tap(bubble.transform.Find("Touch"));
		s.CutRope();
		Assert.True(bubble == null);
		Assert.Null(s.candy.bubble);
		Assert.Single(s.main.chainHolders);
		Engine.Run(0.2f);
		s.CutRope();
		Assert.Empty(s.main.chainHolders);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Blower_ATapSetsThePushAndClearsItAfter02s()
	{
		SceneBuilder s = Play(2, "30");
		Blower blower = s.Find<Blower>("Blower");
		// A tap sets the effector's force to forceMagnitude and fires the Blow trigger; the force
		// still holds at 0.15 s and is 0 by 0.25 s.
		SceneBuilder.Tap(blower.transform.Find("Touch"));
		Assert.Equal(blower.forceMagnitude, blower.effector.forceMagnitude);
		Assert.Contains("Blow", blower.GetComponent<Animator>().triggers);
		Engine.Run(0.15f);
		Assert.Equal(blower.forceMagnitude, blower.effector.forceMagnitude);
		Engine.Run(0.1f);
		Assert.Equal(0, blower.effector.forceMagnitude);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Portal_ACandyEnteringAgainstItsUp_ComesOutOfTheOtherPortal13sLaterAtItsEntrySpeedLessDrag()
	{
		SceneBuilder s = Play(2, "30");
		s.CutRope();
		Candy candy = s.candy;
		Collider2D collider = s.candyCollider;
		Portal a = s.Find<Portal>("PortalA"), b = s.Find<Portal>("PortalB");
		// At PortalA with velocity (0, 10) the candy is not taken. With (0, -10) it goes inactive,
		// is still hidden at 1.2 s and is back by 1.35 s at PortalB's Spawnpoint, moving at (0,
		// 8).
		candy.rb.position = a.transform.position;
		candy.rb.velocity = new Vector2(0, 10);
		SceneBuilder.Contact(a.GetComponent<Collider2D>(), collider);
		Engine.Run(0.1f);
		Assert.True(candy.gameObject.activeSelf);

		candy.rb.velocity = new Vector2(0, -10);
		SceneBuilder.Contact(a.GetComponent<Collider2D>(), collider);
		Engine.Run(0.1f);
		Assert.False(candy.gameObject.activeSelf);
		Engine.Run(1.1f);
		Assert.False(candy.gameObject.activeSelf);
		Engine.Run(0.15f);
		Assert.True(candy.gameObject.activeSelf);
		Assert.Equal(b.transform.Find("Spawnpoint").position, candy.transform.position);
		Assert.Equal(0, candy.rb.velocity.x, 3);
		Assert.Equal(8, candy.rb.velocity.y, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Spider_ClimbsTheRopeLinkByLinkAndStealsTheCandy_ACutDropsIt()
	{
		SceneBuilder s = Play(2, "30");
		Spider spider = UnityEngine.Object.FindObjectOfType<Spider>();
		Transform rope = s.main.chainHolders[0];
		// Within 1 s the spider is on a link of the rope, and it moves to higher-indexed links. By
		// 8 s it sits on the candy, the rope is gone and the candy's CircleCollider2D is off.
		Engine.Run(1f);
		Assert.Same(rope, spider.transform.parent.parent);
		int link = spider.transform.parent.GetSiblingIndex();
		Engine.Run(1f);
		Assert.True(spider.transform.parent.GetSiblingIndex() > link);
		Engine.Run(6f);
		Assert.Same(s.candy.transform, spider.transform.parent);
		Assert.Empty(s.main.chainHolders);
		Assert.False(s.candy.GetComponent<CircleCollider2D>().enabled);

		// In a second run, a cut after 1 s drops the spider to the level root as a non-kinematic
		// body with an upward force, and its position stays the same over the next second.
		Engine.Reset();
		Fresh();
		s = Play(2, "30");
		spider = UnityEngine.Object.FindObjectOfType<Spider>();
		Engine.Run(1f);
		s.CutRope();
		Assert.Same(s.main.activeLevelRoot, spider.transform.parent);
		Assert.False(spider.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(spider.GetComponent<Rigidbody2D>().totalForce.y > 0);
		Vector3 dropped = spider.transform.position;
		Engine.Run(1f);
		Assert.Equal(dropped, spider.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Spike_PopsTheBubbleAndBreaksTheCandyItCarries()
	{
		SceneBuilder s = Play(2, "30");
		Bubble bubble = s.Find<Bubble>("Bubble");
		s.Touch("Bubble");
		Engine.Run(0.2f);
		// The spike touching the carried bubble's Touch collider destroys the bubble and the
		// candy, spawns the Explode0 effect and loses the level with a score of 6.
		SceneBuilder.Contact(s.Find<Collider2D>("Spike"), bubble.transform.Find("Touch").GetComponent<Collider2D>());
		Engine.Step();
		Assert.True(bubble == null);
		Assert.Null(s.candy);
		Assert.NotNull(GameObject.Find("Explode0(Clone)"));
		Assert.Equal(MainController.Status.GameOver, MainController.instance.status);
		Assert.Equal(6, LevelController.Score.GetDecryptedInt);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GravityButton_FlipsGravityAndBack()
	{
		SceneBuilder s = Play(2, "30");
		CButton button = s.Find<CButton>("GravityButton");
		// Each OnClick flips Physics2D.gravity's y between -9.81 and 9.81 and switches the button
		// between its inactive and active sprites.
		SceneBuilder.Tap(button, "OnClick");
		Assert.Equal(new Vector2(0, 9.81f), Physics2D.gravity);
		Assert.Same(button.inactiveSprite, button.GetComponent<Image>().sprite);
		SceneBuilder.Tap(button, "OnClick");
		Assert.Equal(new Vector2(0, -9.81f), Physics2D.gravity);
		Assert.Same(button.activeSprite, button.GetComponent<Image>().sprite);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Slider_DragsWithinItsLength_AtACappedSpeed()
	{
		SceneBuilder s = Play(2, "30");
		Slide slider = s.Find<Slide>("Track/Slider");
		// Tapping the slider makes its body dynamic. Dragging toward world x 5 moves it 20/60
		// units in one drag, which is 20 units a second over a 1/60 s step. Ten more steps bring
		// it to sliderLength and hold it there with y at 0. A cut during the drag is refused, and
		// mouse-up makes the body kinematic again.
		SceneBuilder.Tap(slider);
		Assert.False(slider.rb.isKinematic);
		Input.SetMousePosition(s.mainCamera.WorldToScreenPoint(new Vector3(5, -2.6f, 0)));
		slider.SendMessage("OnMouseDrag");
		Assert.Equal(20f / 60, slider.transform.localPosition.x, 3);
		for (int i = 0; i < 10; i++)
		{
			Engine.Step();
			slider.SendMessage("OnMouseDrag");
		}
		Assert.Equal(slider.sliderLength, slider.transform.localPosition.x, 3);
		Assert.Equal(0, slider.transform.localPosition.y, 3);
		s.CutRope();
		Assert.Single(s.main.chainHolders);
		slider.SendMessage("OnMouseUp");
		Assert.True(slider.rb.isKinematic);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CircleSuspension_ACandyEnteringMakesARopeToIt()
	{
		SceneBuilder s = Play(2, "30");
		Transform hookRope = s.main.chainHolders[0];
		CircleSuspension hold = s.Find<CircleSuspension>("Suspension");
		Collider2D circle = hold.transform.Find("Circle").GetComponent<Collider2D>();
		// Two contacts with the suspension's Circle add only one rope. Cutting the hook's rope
		// leaves the new rope joining the candy to the suspension's body, and the suspension fires
		// its disappear trigger.
		s.MoveCandy(hold.transform.position + Vector3.left);
		SceneBuilder.Contact(circle, s.candyCollider);
		SceneBuilder.Contact(circle, s.candyCollider);
		Assert.Equal(2, s.main.chainHolders.Count);
		s.CutRope(hookRope);
		Transform rope = Assert.Single(s.main.chainHolders);
		Assert.NotSame(hookRope, rope);
		Assert.Equal(rope, Assert.Single(s.candy.GetConnectedChainHolders()));
		Assert.Same(hold.transform, Assert.Single(s.main.suspensions));
		Assert.Same(hold.GetComponent<Rigidbody2D>(), Assert.Single(s.candy.GetComponents<DistanceJoint2D>()).connectedBody);
		Assert.Contains("disappear", hold.GetComponent<Animator>().triggers);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LightningRegion_TogglesWhileTheLevelPlays_AndIsOffAfterItEnds()
	{
		SceneBuilder s = Play(2, "30");
		GameObject bolt = s.main.activeLevelRoot.Find("Lightning/Bolt").gameObject;
		// The bolt starts on, is off at 3.5 s and on again at 7 s; once the candy falls out and
		// the game ends, it stays off.
		Assert.True(bolt.activeSelf);
		Engine.Run(3.5f);
		Assert.False(bolt.activeSelf);
		Engine.Run(3.5f);
		Assert.True(bolt.activeSelf);

		s.MoveCandy(new Vector3(0, -9, 0));
		RunUntil(() => MainController.instance.status != MainController.Status.Playing);
		Engine.Run(3.5f);
		Assert.False(bolt.activeSelf);
		Engine.Run(3.5f);
		Assert.False(bolt.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TicketPickup_QueuesOneTicketEventAndIsGone()
	{
		SceneBuilder s = Play(1);
		// Touching the ticket queues one ticket event and nothing else; the ticket leaves the
		// level and the character's ticket model is destroyed.
		s.Touch("Ticket");
		Engine.Step();
		Assert.Equal(1, Assert.Single(Queue, q => q.Key == TicketEvent).Value);
		Assert.Single(Queue);
		Assert.Null(s.main.activeLevelRoot.Find("Ticket"));
		Assert.True(Character.instance.ticketModel == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Cover_PanelsAreShownAndSizedWhenTheScreenSizeChanges()
	{
		// Built without tapping play, the cover panels start hidden, with the left one 400 wide
		// and the top one 800 tall.
		SceneBuilder s = SceneBuilder.Build();
		Engine.Run(0.1f);
		Assert.False(s.cover.left.gameObject.activeSelf);
		Assert.Equal(400, s.cover.left.sizeDelta.x);
		Assert.Equal(800, s.cover.above.sizeDelta.y);

		// After a scene load it still updates once: a gap wider than the panel widens it to the gap.
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Screen.SetSize(200, 1600);
		Engine.Step();
		Assert.Equal(420, s.cover.left.sizeDelta.x);

		// At 720×1600 the left and right panels show and the top one hides; the right becomes 800
		// wide and the bottom 400 tall.
		Screen.SetSize(720, 1600);
		Engine.Step();
		Assert.True(s.cover.left.gameObject.activeSelf);
		Assert.True(s.cover.right.gameObject.activeSelf);
		Assert.False(s.cover.above.gameObject.activeSelf);
		Assert.Equal(800, s.cover.right.sizeDelta.x);
		Assert.Equal(400, s.cover.below.sizeDelta.y);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Background_IsChosenByLevel()
	{
		// Twenty 3s and a 0 open level 21, whose backdrop is the second background sprite.
		SceneBuilder s = Play(21, new string('3', 20) + "0");
		Assert.Same(s.backgrounds[1], s.Find<Image>("Backdrop").sprite);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StarCamera_CopiesTheMainCamerasSize()
	{
		SceneBuilder s = Play(1);
		// A size set on the main camera reaches the star camera after one step.
		s.mainCamera.orthographicSize = 7;
		Engine.Step();
		Assert.Equal(7, s.starCamera.orthographicSize);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Decorations_HomeLightsTurn_StarsRotate_TheCharactersLightsOpenAndClose()
	{
		PlayerPrefs.SetInt(TutorialKey, 1);
		// On the home screen the light pivot is expected to turn 0.3 × 30 = 9 degrees over the 0.5
		// s run, and the rotating stars change rotation every step.
		SceneBuilder s = SceneBuilder.Build();
		Engine.Run(0.1f);
		float turned = s.homeController.lightPivot.transform.localEulerAngles.y;
		Engine.Run(0.5f);
		Assert.Equal(turned + 0.3f * 30, s.homeController.lightPivot.transform.localEulerAngles.y, 1);
		Quaternion spin = s.rotatingStars.transform.rotation;
		Engine.Step();
		Assert.NotEqual(spin, s.rotatingStars.transform.rotation);
		float pivotZ = s.rotatingStars.transform.parent.position.z;
		// Particles with z beyond the pivot's z get sorting order 3, and the others get 5.
		Assert.All(s.rotatingStars.GetComponentsInChildren<ParticleSystem>(), p =>
			Assert.Equal(p.transform.position.z > pivotZ ? 3 : 5, p.GetComponent<ParticleSystemRenderer>().sortingOrder));

		s.StartGame();
		s.PlayLevel(1);
		Character character = Character.instance;
		// Touching the character starts its lights and swirl and turns its light pivot; the
		// trigger exit stops the lights and the swirl.
		s.Touch("Character");
		Assert.All(character.lights, l => Assert.True(l.isPlaying));
		Assert.True(character.swirl.isPlaying);
		Quaternion lights = character.lightPivot.transform.rotation;
		Engine.Run(0.2f);
		Assert.NotEqual(lights, character.lightPivot.transform.rotation);
		SceneBuilder.Contact(character.GetComponent<Collider2D>(), s.candyCollider, "OnTriggerExit2D");
		Assert.All(character.lights, l => Assert.False(l.isPlaying));
		Assert.False(character.swirl.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CameraOrbit_TurnsTheCameraAroundItsTargetOnlyWhileTheMouseIsHeld()
	{
		GameObject target = new GameObject("Target"), camera = new GameObject("Camera");
		// The component is added and its target set while the camera is inactive; then the camera
		// is activated, so the component's start-up runs with the target already assigned.
		camera.SetActive(false);
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<CameraOrbit>().target = target.transform;
		camera.SetActive(true);
		Engine.Step();
		// Moving the mouse with no button held leaves the camera at z −10. With button 0 held, a
		// move orbits it past x 0.5 at a distance of 10 from the target, and after release it
		// stays where it is.
		Input.SetMousePosition(new Vector3(300, 0, 0));
		Engine.Step();
		Assert.Equal(-10, camera.transform.position.z, 3);

		Input.SetMouseButton(0, true);
		Input.SetMousePosition(new Vector3(600, 0, 0));
		Engine.Step();
		Vector3 orbited = camera.transform.position;
		Assert.True(Mathf.Abs(orbited.x) > 0.5f);
		Assert.Equal(10, Vector3.Distance(orbited, target.transform.position), 3);
		Input.SetMouseButton(0, false);
		Input.SetMousePosition(new Vector3(900, 0, 0));
		Engine.Step();
		Assert.Equal(orbited, camera.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ParticleSelector_ShowsOnlyTheChosenEffect()
	{
		GameObject sparks = new GameObject("Sparks", typeof(ParticleSystem)), smoke = new GameObject("Smoke", typeof(ParticleSystem));
		new GameObject("Selector").AddComponent<ParticleSelector>().splineParticleSystems = new[] { sparks, smoke };
		// Clicking the button labelled with an effect's name shows that effect and hides the
		// other.
		GUILayout.Click("Smoke");
		Engine.Step();
		Assert.False(sparks.activeSelf);
		Assert.True(smoke.activeSelf);
		GUILayout.Click("Sparks");
		Engine.Step();
		Assert.True(sparks.activeSelf);
		Assert.False(smoke.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
