/*
 * Builds a small platform scene by hand: the platform controller, panel manager, foreground and
 * game-over panel, plus, where needed, the WackyWarp mini game and the UI scene that holds it. The
 * tests then step the engine to check scene switching, popups, the finger tutorial, the blur on
 * the game camera and the play button. Objects are created inactive and activated once their
 * fields are set, so their start-up code sees a complete setup. The private scene and camera
 * fields of WWGameManager are filled by reflection. Dispose closes the REST server and fails the
 * test if any script threw.
 */
using System;
using System.Reflection;
using TALNETRO;
using TALNETRO.MiniGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The platform's scene classes in a small scene built like the editor's: the platform controller,
/// panels, foreground and game-over panel, the mini game (GameManager with its WWGameManager) and
/// the game UI scene that holds it.
/// </summary>
public class PlatformSceneTests : TestBase, IDisposable
{
	readonly RestServerStandIn server = new RestServerStandIn();

	PlatformPanelManager platform;
	PanelManager panels;
	ForegroundManager foreground;
	Gameover gameover;
	GameManager game;
	WWGameManager ww;
	GameObject gameUI;

	public PlatformSceneTests()
	{
		// The platform asks the server for the achievements when it starts.
		NetworkCommunication.BaseUrl = server.Url;
	}

	public void Dispose()
	{
		server.Dispose();
		// No script may have thrown along the way.
		Assert.Empty(Engine.Exceptions);
	}

	#region scene
	static GameObject Go(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		go.SetActive(active);
		return go;
	}

	static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Go(parent, name, active).AddComponent<T>();
	}

	void BuildPlatform(params PANEL[] panelTypes)
	{
		// Only the panel types passed in exist, each as an inactive child named after its type;
		// the root is activated last.
		var root = new GameObject("Platform");
		root.SetActive(false);
		platform = root.AddComponent<PlatformPanelManager>();
		panels = root.AddComponent<PanelManager>();
		foreground = root.AddComponent<ForegroundManager>();
		foreground.ingameUI = Child<InGameUI>(root, "InGameUI", false);
		panels.panels = Array.ConvertAll(panelTypes, t =>
		{
			var panel = Child<Panel>(root, t.ToString(), false);
			panel.type = t;
			return panel;
		});

		var canvas = new GameObject("MidgroundCanvas");
		canvas.transform.SetParent(root.transform);
		// The game-over panel sits under a MidgroundCanvas child, with its header and score text
		// already attached.
		gameover = Child<Gameover>(canvas, "Gameover", false);
		gameover.header = Go(gameover.gameObject, "Header").transform;
		gameover.scoreText = Child<Text>(gameover.gameObject, "Score");
		platform.gameover = gameover;
		root.SetActive(true);
	}

	// The mini game's root (inactive): GameManager, WWGameManager with its three scene roots.
	GameObject MiniGameRoot()
	{
		var title = new GameObject("Title");
		title.AddComponent<GameOverHeader>();
		// Registered under Prefab/Title so that a resource lookup by that path finds the header
		// object.
		Resources.Register("Prefab/Title", title);

		var root = new GameObject("WackyWarp");
		root.SetActive(false);
		ww = root.AddComponent<WWGameManager>();
		// The three scene roots start inactive, and all three camera fields share one camera.
		foreach (string scene in new[] { "sceneHome", "sceneLevelSelect", "sceneMain" })
			typeof(WWGameManager).GetField(scene, BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(ww, Go(root, scene, false));
		var camera = Child<Camera>(root, "Camera");
		foreach (string field in new[] { "cameraHome", "cameraLevelSelect", "cameraMain" })
			typeof(WWGameManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ww, camera);
		game = root.AddComponent<GameManager>();
		game._camera = camera;
		game.WWGameManager = ww;
		ww.gameManager = game;
		return root;
	}

	void BuildMiniGame()
	{
		MiniGameRoot().SetActive(true);

		var ui = new GameObject("GameUIScene");
		ui.SetActive(false);
		ui.AddComponent<GameParentController>();
		ui.SetActive(true);
		gameUI = ui;
	}

	// The whole scene, one frame in, for a player who has done the in-game tutorial.
	void BuildScene()
	{
		// The slot flag marks the in-game tutorial as done for this player.
		PlayerPrefs.SetInt("BigTimeInGameTutorialSlot001", 1);
		BuildPlatform(PANEL.GAME_SELECTION, PANEL.LOGIN_CHOICE);
		BuildMiniGame();
		Engine.Step();
	}
	#endregion

	[Fact]
	public void PlatformStartsInLoadThenOpensGameSelectionAndAsksAchievements()
	{
		BuildPlatform(PANEL.GAME_SELECTION, PANEL.LOGIN_CHOICE);
		// Before any frame the controller is in LOAD; the first step opens GAME_SELECTION and
		// requests the achievements.
		Assert.Equal(SCENE.LOAD, platform.currentScene);
		Engine.Step();
		Assert.Equal(SCENE.MAIN, platform.currentScene);
		Assert.Equal(PANEL.GAME_SELECTION, panels.type);
		Assert.True(panels.currentPanel.gameObject.activeSelf);
		Assert.Contains(server.Requests, r => r.Path == "/getUserAchievement");
	}

	[Fact]
	public void PopupButtonRunsItsCallbackAndClosesWhileThePopupHoldsTheGame()
	{
		BuildScene();
		platform.SwitchScene(SCENE.GAME, GameId.Slot001);
		// Entering SCENE.GAME gives the mini game priority, and an open popup takes it away until
		// the popup closes.
		Assert.True(game.GameHasPriority());

		string pressed = null;
		// Each callback gets the pressed button's text, so pressing button 2 yields "2:Check".
		foreground.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, "msg", "Info", "Ok", "Check", b => pressed = "1:" + b, b => pressed = "2:" + b, TextAnchor.UpperCenter);
		Assert.True(foreground.isPopupShow);
		Assert.False(game.GameHasPriority());

		foreground.PressButton(2);
		Assert.Equal("2:Check", pressed);
		Assert.False(foreground.isPopupShow);
		Assert.True(game.GameHasPriority());

		foreground.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"), null, null, b => pressed = "simple");
		Assert.Equal(Constants.GetSimpleInfo("err_problem").message, foreground.popupInfo.message);
		foreground.PressButton(1);
		Assert.Equal("simple", pressed);

		// A one-button popup ignores button 2 and passes its button's text.
		foreground.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "msg", "Info", "Ok", b => pressed = b, TextAnchor.UpperCenter);
		// Button 2 on a one-button popup is ignored, and the popup stays open.
		foreground.PressButton(2);
		Assert.True(foreground.isPopupShow);
		foreground.PressButton(1);
		Assert.Equal("Ok", pressed);
	}

	[Fact]
	public void TutorialShowsStepZeroAndFinishingItStoresTheKey()
	{
		BuildPlatform();
		var root = new GameObject("FingerTutorial");
		root.SetActive(false);
		root.AddComponent<CanvasGroup>();
		var text = Child<Text>(root, "Text");
		var finger = new GameObject("Finger");
		finger.AddComponent<FingerContainer>();
		var tutorial = root.AddComponent<FingerTutorial>();
		tutorial.FingerPrefab = Engine.Prefab(finger);
		platform.fingerTutorial = tutorial;
		root.SetActive(true);
		Engine.Step();
		bool? finished = null;
		PlatformPanelManager.onFinishedTutorial += c => finished = c;

		var connector = TalnetroGameConnector.Instance;
		// No slot key is stored yet, so the first tutorial is due, with step 0 of a maximum of 1.
		Assert.True(connector.CheckForFirstTutorial());
		Assert.Equal(0, platform.tutorialStep);
		Assert.Equal(1, platform.maxTutorialStep);

		Application.systemLanguage = SystemLanguage.German;
		connector.ShowInGameTutorial();
		// The text follows Application.systemLanguage when set: German gives the German line, and
		// after a FadeIn, French yields the English one.
		Assert.Equal("Wische über das Seil, um es zu schneiden!", text.text);
		Application.systemLanguage = SystemLanguage.French;
		tutorial.FadeIn();
		Assert.Equal("Swipe across the rope to cut it!", text.text);
		Assert.False(connector.IsTutorialReady());
		// The fade takes 0.25 s, and the tutorial counts as ready only at full alpha.
		Engine.Run(0.25f);
		Assert.Equal(1f, root.GetComponent<CanvasGroup>().alpha);
		Assert.True(connector.IsTutorialReady());

		// The finger waits StopFor seconds at the path's start, then moves along it.
		var clone = root.GetComponentInChildren<FingerContainer>();
		// The finger's path runs from 35% to 65% of the screen width.
		Assert.Equal(0.35f * Screen.width, clone.transform.position.x, 2);
		Engine.Run(tutorial.StopFor + clone.moveTime);
		Assert.Equal(0.65f * Screen.width, clone.transform.position.x, 2);

		tutorial.FadeOut();
		// Fading out makes the tutorial not ready again and takes alpha back to 0 within 0.25 s;
		// the finger stays at the end of its path.
		Assert.False(connector.IsTutorialReady());
		Engine.Run(0.25f);
		Assert.Equal(0f, root.GetComponent<CanvasGroup>().alpha);
		Engine.Run(tutorial.StopFor + clone.moveTime);
		Assert.Equal(0.65f * Screen.width, clone.transform.position.x, 2);

		// Finishing stores 1 under the slot key, fires onFinishedTutorial with true, and sets the
		// step to its maximum.
		connector.FinishedStepTutorial();
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeInGameTutorialSlot001"));
		Assert.True(finished);
		Assert.Equal(platform.maxTutorialStep, platform.tutorialStep);
		Assert.False(platform.CheckTutorial());
		// The finger tutorial hands over to the challenge bar, which hides itself.
		Assert.True(platform.isShowChallenge);
		// The challenge bar hides after challengeBarTime, and by then the tutorial object is
		// destroyed.
		Engine.Run(platform.challengeBarTime + 0.1f);
		Assert.False(platform.isShowChallenge);
		Assert.True(tutorial == null);
	}

	[Fact]
	public void GameParentControllerFindsTheMiniGameBlursItAndHidesOnSignIn()
	{
		BuildScene();
		// GameParentController puts a BlurOptimizedCamera on the mini game's camera, blurred in
		// the main scene, and registers its own object as GameUIScene.
		var blur = game._camera.GetComponent<BlurOptimizedCamera>();
		Assert.NotNull(blur);
		Assert.True(blur.IsBlurred);
		Assert.Same(gameUI, platform.GameUIScene);

		platform.SwitchScene(SCENE.GAME, GameId.Slot001);
		// Entering the game removes the blur.
		Assert.False(blur.IsBlurred);

		// The first frame the panel is still opening; the next one finds it settled.
		platform.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
		Engine.Step();
		Assert.True(gameUI.activeSelf);
		Engine.Step();
		Assert.False(gameUI.activeSelf);
		Assert.False(game.gameObject.activeSelf);
	}

	[Fact]
	public void GameParentControllerSpawnsTheMiniGameWithoutAGameScene()
	{
		// An empty gameScene makes the controller spawn Prefab/MiniGame under itself, with the
		// blur added there too.
		Resources.Register("MiniGameData", new TextAsset("{\"hasLevels\":true,\"maxLevel\":100,\"gameScene\":\"\"}"));
		BuildPlatform();
		Resources.Register("Prefab/MiniGame", MiniGameRoot());

		var ui = new GameObject("GameUIScene2");
		ui.AddComponent<GameParentController>();
		var spawned = ui.GetComponentInChildren<GameManager>();
		Assert.NotNull(spawned);
		Assert.NotNull(spawned._camera.GetComponent<BlurOptimizedCamera>());
	}

	[Fact]
	public void PlayGameButtonHidesInFirstTutorialAndClicksOnlyInMain()
	{
		BuildPlatform();
		// While FIRST_TUTORIAL is open, the button turns its object off as soon as it is enabled.
		panels.OpenPanel(PANEL.FIRST_TUTORIAL);
		var go = new GameObject("Play");
		go.SetActive(false);
		var button = go.AddComponent<PlayGameButton>();
		button.GameName = GameId.Slot001;
		go.SetActive(true);
		Assert.False(go.activeSelf);

		panels.OpenPanel(PANEL.GAME_SELECTION);
		go.SetActive(true);
		Assert.True(go.activeSelf);

		int started = 0, handed = 0;
		// _onStartGame counts the connector's own start handler; handed counts the handler passed
		// in.
		TalnetroGameConnector._onStartGame += () => started++;
		TalnetroGameConnector.Instance.SetDelegates();
		// Handlers handed in are attached; the connector's own are not added a second time.
		TalnetroGameConnector.Instance.SetDelegates(() => handed++, null, null, null);
		// Still loading: the click does nothing.
		button.ClickButton();
		Assert.Equal(SCENE.LOAD, platform.currentScene);
		Assert.Equal(0, started);

		Engine.Step();
		button.ClickButton();
		Assert.Equal(SCENE.GAME, platform.currentScene);
		// One frame later the platform is in MAIN, and the click switches to GAME, running each
		// handler exactly once.
		Assert.Equal((1, 1), (started, handed));
	}
}
