using System;
using System.Collections.Generic;
using TALNETRO;
using TALNETRO.MiniGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game's own helpers (knife, rope, timer, path mover, paging) through the game code that uses
/// them: a level set up by MainController with circle suspensions that build their ropes with
/// Rope2D when the candy enters them.
/// </summary>
public class GameClassesTests : TestBase, IDisposable
{
	readonly RestServerStandIn server = new RestServerStandIn();
	Camera cam;
	MainController main;
	RopeCutter knife;
	Candy candy;

	public GameClassesTests()
	{
		// The platform asks the server for the achievements when it starts.
		NetworkCommunication.BaseUrl = server.Url;
	}

	public void Dispose()
	{
		server.Dispose();
		Assert.Empty(Engine.Exceptions);
	}

	#region scene
	/// <summary>
	/// The platform in the game scene with input allowed, MainController with its knife, a candy at
	/// the origin and a circle suspension at each point, then the level set up.
	/// </summary>
	CircleSuspension[] BuildLevel(params Vector3[] suspensionPoints)
	{
		PlatformPanelManager platform = PlatformPanelManager.Instance;
		Engine.Step();
		platform.SwitchScene(SCENE.GAME, GameId.Slot001);
		var miniGame = new GameObject("MiniGame");
		miniGame.SetActive(false);
		TalnetroGameConnector.Instance.MiniGameManager = miniGame.AddComponent<GameManager>();
		TalnetroGameConnector.Instance.Paused = false;

		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 0, -10);
		cam = camera.AddComponent<Camera>();
		cam.orthographic = true;

		var root = new GameObject("Main");
		root.SetActive(false);
		knife = root.AddComponent<RopeCutter>();
		main = root.AddComponent<MainController>();
		main.knife = knife;
		main.mainCamera = camera;
		main.background = new GameObject("Background");
		main.levelText = new GameObject("LevelText").AddComponent<Text>();
		main.activeLevelRoot = new GameObject("Level_1").transform;
		main.WWGameManager = miniGame.AddComponent<WWGameManager>();
		main.WWGameManager.characterSprites = new Sprite[1];
		root.SetActive(true);

		var candyObject = new GameObject("Candy") { tag = "Candy" };
		candyObject.AddComponent<Rigidbody2D>();
		candyObject.AddComponent<CircleCollider2D>();
		var skin = new GameObject("Skin");
		skin.transform.SetParent(candyObject.transform);
		skin.AddComponent<SpriteRenderer>();
		skin.AddComponent<CircleCollider2D>();
		candy = candyObject.AddComponent<Candy>();

		var link = new GameObject("Chain");
		link.SetActive(false);
		link.AddComponent<Rigidbody2D>();
		link.AddComponent<CircleCollider2D>().radius = 0.05f;
		Engine.Prefab(link);
		var suspensions = Array.ConvertAll(suspensionPoints, p =>
		{
			var s = new GameObject("CircleSuspension") { tag = "CircleSuspension" };
			s.SetActive(false);
			s.transform.position = p;
			s.AddComponent<Rigidbody2D>().isKinematic = true;
			s.AddComponent<Animator>();
			var circle = new GameObject("Circle");
			circle.transform.SetParent(s.transform);
			circle.AddComponent<CircleCollider2D>().radius = 3;
			circle.AddComponent<CollisionTrigger>();
			var suspension = s.AddComponent<CircleSuspension>();
			suspension.chainObject = link;
			suspension.ropeLength = 3;
			s.SetActive(true);
			return suspension;
		});
		Engine.Step();
		main.SetupLevel();
		return suspensions;
	}

	/// <summary>
	/// The candy enters the suspension's circle, which ropes it; returns the new chain holder.
	/// </summary>
	Transform Rope(CircleSuspension suspension)
	{
		suspension.transform.Find("Circle").SendMessage("OnTriggerEnter2D", candy.GetComponent<CircleCollider2D>());
		return main.chainHolders[main.chainHolders.Count - 1];
	}

	/// <summary>
	/// Presses the mouse at one world point, moves it to the other in the next frame, releases it.
	/// </summary>
	void Drag(Vector2 from, Vector2 to)
	{
		Input.SetMousePosition(cam.WorldToScreenPoint(from));
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMousePosition(cam.WorldToScreenPoint(to));
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}
	#endregion

	[Fact]
	public void ADragAcrossOneRopeCutsOnlyThatRopeAndReportsItOnce()
	{
		var suspensions = BuildLevel(new Vector3(-2, 2, 0), new Vector3(2, 2, 0));
		Transform left = Rope(suspensions[0]);
		Transform right = Rope(suspensions[1]);
		var cuts = new List<Transform>();
		knife.onCutRope += cuts.Add;

		// Across the left rope halfway down, far from the right one.
		Drag(new Vector2(-1.5f, 1), new Vector2(-0.5f, 1));

		Assert.Equal(new[] { left }, cuts);
		Assert.Equal(new[] { right }, main.chainHolders);
		Assert.Equal(new[] { right }, candy.GetConnectedChainHolders());
		Assert.Equal(0, left.childCount);
		Assert.True(right.childCount > 2);
	}

	[Fact]
	public void NothingIsCutWhileTheKnifeIsDisabledOrTheGameIsHeld()
	{
		var suspensions = BuildLevel(new Vector3(0, 2, 0));
		Transform rope = Rope(suspensions[0]);
		var cuts = new List<Transform>();
		knife.onCutRope += cuts.Add;

		// A bubble pop stops the knife for 0.2 s.
		knife.Disable(0.2f);
		Drag(new Vector2(-0.5f, 1), new Vector2(0.5f, 1));
		Assert.Empty(cuts);

		Engine.Run(0.2f);
		TalnetroGameConnector.Instance.MiniGameManager.PauseGame(true);
		Drag(new Vector2(-0.5f, 1), new Vector2(0.5f, 1));
		Assert.Empty(cuts);

		TalnetroGameConnector.Instance.Paused = false;
		Drag(new Vector2(-0.5f, 1), new Vector2(0.5f, 1));
		Assert.Equal(new[] { rope }, cuts);
	}

	[Fact]
	public void TheRopeFromRope2DIsReadByMainControllerCandyAndTheSpider()
	{
		var suspensions = BuildLevel(new Vector3(0, 2, 0));
		var spiderObject = new GameObject("Spider");
		spiderObject.transform.position = new Vector3(0, 2, 0);
		spiderObject.AddComponent<Rigidbody2D>();
		new GameObject("Body").AddComponent<Animator>().transform.SetParent(spiderObject.transform);
		var spider = spiderObject.AddComponent<Spider>();
		spider.suspension = suspensions[0];
		spider.speed = 3;
		Engine.Step();

		Transform rope = Rope(suspensions[0]);
		// MainController took the suspension from the first link's second hinge.
		Assert.Equal(new[] { suspensions[0].transform }, main.suspensions);
		Assert.Equal(new[] { rope }, candy.GetConnectedChainHolders());

		// The spider climbs link by link to the candy the last link holds and takes it; the
		// candy's distance joint then leads MainController back to the rope, which is dropped.
		Engine.Run(2);
		Assert.Equal(candy.transform, spiderObject.transform.parent);
		Assert.Empty(main.chainHolders);
		Assert.Empty(candy.GetComponents<DistanceJoint2D>());
	}

	[Fact]
	public void TimerRunsOnceAfterItsDelayAndNotOnceItsOwnerIsDestroyed()
	{
		var owner = new GameObject("Owner").AddComponent<UIEvent>();
		var doomed = new GameObject("Doomed").AddComponent<UIEvent>();
		int runs = 0, doomedRuns = 0;
		Timer.Schedule(owner, 0.5f, () => runs++);
		Timer.Schedule(doomed, 0.5f, () => doomedRuns++);

		Engine.Run(0.2f);
		Object.Destroy(doomed);
		Engine.Run(0.25f);
		Assert.Equal(0, runs);
		Engine.Run(0.1f);
		Assert.Equal(1, runs);
		Engine.Run(1);
		Assert.Equal(1, runs);
		Assert.Equal(0, doomedRuns);
	}

	[Fact]
	public void MoveOnPathPingPongTurnsBackAtBothEnds()
	{
		// A star bobs 0.07 below and above its start at 0.1 units a second, 1.4 s a way.
		var star = new GameObject("Star").AddComponent<Star>();
		var turns = new List<double>();
		var turnTimes = new List<float>();
		float last = 0;
		int direction = 0;
		for (int i = 0; i < 6 * 60; i++)
		{
			Engine.Step();
			float y = star.transform.position.y;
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
		Assert.InRange(turnTimes[2] - turnTimes[1], 1.35f, 1.45f);
	}

	[Fact]
	public void SnapScrollRectReportsThePageItSnapsTo()
	{
		var pagesObject = new GameObject("Pages");
		var scroll = pagesObject.AddComponent<ScrollRect>();
		scroll.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
		for (int i = 0; i < 5; i++)
			new GameObject("Page" + i).transform.SetParent(scroll.content);
		var snap = pagesObject.AddComponent<SnapScrollRect>();
		snap.scrollRect = scroll;
		var pages = new List<int>();
		snap.onPageChanged += pages.Add;

		// Level select opens on the page of the highest unlocked level, 45: page 2.
		LevelController.UnlockLevel = 45;
		LevelController.TotalStars.EncryptedVariable = "120";
		var select = new GameObject("LevelSelect");
		select.SetActive(false);
		var controller = select.AddComponent<SelectLevelController>();
		controller.scrollRect = snap;
		controller.numStarText = select.AddComponent<TextMeshProUGUI>();
		select.SetActive(true);
		Engine.Run(0.1f);
		snap.NextPage();

		Assert.Equal(new[] { 2, 3 }, pages);
		Assert.Equal(0.75f, scroll.horizontalNormalizedPosition);
	}
}
