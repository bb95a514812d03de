// The host's part (what Unity and its editor do): builds the objects of the main scene with their fields wired as the
// editor would, registers the level prefabs, and acts as the engine does: it sends the physics contacts and the taps
// and drags that a player and physics would cause. Used by the example and by the tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TALNETRO;
using TALNETRO.MiniGame;

namespace Example
{
	public class SceneBuilder
	{
		#region The scene's objects
		public PlatformPanelManager platform;
		public ForegroundManager foreground;
		public Gameover gameover;
		public FingerTutorial fingerTutorial;
		public Button playButton, nextButton, retryButton, levelListButton, quitButton;

		public GameManager gameManager;
		public WWGameManager ww;
		public MainController main;
		public GameObject home, levelSelect, play;
		public Camera mainCamera, starCamera;
		public SelectLevelController select;
		public SnapScrollRect scroll;
		public UnlockLevel unlock;
		public Button prevButton, nextPageButton, homeButton;
		public readonly LevelButton[] levelButtons = new LevelButton[100];
		public HomeController homeController;
		public RotatingStars rotatingStars;
		public Cover cover;
		public Sprite[] backgrounds;
		#endregion

		static readonly Sprite gold = Sprite.Create("StarGold"), platinum = Sprite.Create("StarPlatinum");
		static readonly Sprite on = Sprite.Create("ButtonOn"), off = Sprite.Create("ButtonOff");

		/// <summary>
		/// Builds the main scene, activates it root by root as a scene load does (platform, the mini game's scene,
		/// the game UI that finds the mini game), and registers the prefabs. The first frame has not run yet.
		/// </summary>
		public static SceneBuilder Build()
		{
			var s = new SceneBuilder();
			GameObject pf = s.BuildPlatform(), mg = s.BuildMiniGame(), ui = Root("GameUIScene");
			Add<GameParentController>(ui);
			s.RegisterLevels();
			Resources.Register("Prefab/Title", Asset("Title", typeof(GameOverHeader)));
			pf.SetActive(true);
			mg.SetActive(true);
			ui.SetActive(true);
			return s;
		}

		GameObject BuildPlatform()
		{
			GameObject pf = Root("Platform");
			platform = Add<PlatformPanelManager>(pf);
			var panels = Add<PanelManager>(pf);
			foreground = Add<ForegroundManager>(pf);
			GameObject mainUI = Go("MainUI", pf), selection = Go("GameSelection", mainUI);
			platform.MainUIScene = mainUI;
			panels.panels = new[] { Add<Panel>(selection) };
			panels.panels[0].type = PANEL.GAME_SELECTION;
			var pg = Add<PlayGameButton>(Go("PlayButton", selection));
			pg.GameName = GameId.Slot001;
			playButton = Btn(pg.gameObject, pg.ClickButton);

			GameObject panel = Go("Gameover", Go("MidgroundCanvas", pf), active: false);
			platform.gameover = gameover = Add<Gameover>(panel);
			gameover.header = Go("Header", panel).transform;
			gameover.scoreText = Add<Text>(Go("Score", panel));
			nextButton = Btn(Go("Next", panel), gameover.NextLevel);
			retryButton = Btn(Go("Retry", panel), gameover.RetryLevel);
			levelListButton = Btn(Go("LevelList", panel), gameover.LevelList);
			quitButton = Btn(Go("Quit", panel), gameover.QuitGame);

			GameObject fg = Go("Foreground", pf), finger = Go("FingerTutorial", fg);
			foreground.ingameUI = Add<InGameUI>(Go("InGameUI", fg, active: false));
			foreground.stripPanel = Add<StripPanel>(Go("Strip", fg));
			Add<Text>(Go("Text", finger));
			platform.fingerTutorial = fingerTutorial = Add<FingerTutorial>(finger);
			fingerTutorial.FingerPrefab = Asset("Finger", typeof(FingerContainer));
			platform.tutorialBar = Add<InGameTutorialBar>(Go("TutorialBar", fg, active: false));
			platform.challengeBar = Go("ChallengeBar", fg, active: false);
			return pf;
		}

		GameObject BuildMiniGame()
		{
			GameObject mg = Root("WackyWarp"), managers = Go("GameManager", mg);
			gameManager = Add<GameManager>(managers);
			ww = Add<WWGameManager>(managers);
			gameManager.WWGameManager = ww;
			ww.gameManager = gameManager;
			ww.characterSprites = new[] { Sprite.Create("Candy0"), Sprite.Create("Candy1") };
			ww.characterMaterials = new[] { new Material(Shader.Find("Sprites/Default")), new Material(Shader.Find("Sprites/Default")) };

			// Home: the character's lights and the rotating stars.
			home = Go("Home", mg, active: false);
			Camera homeCamera = Add<Camera>(Go("HomeCamera", home, 0, 0, -10));
			homeController = Add<HomeController>(Go("HomeUI", home));
			homeController.lightPivot = Go("Lights", homeController.gameObject);
			GameObject rs = Go("RotatingStars", Go("StarsPivot", home));
			rotatingStars = Add<RotatingStars>(rs);
			Set(rotatingStars, "particles", new List<ParticleSystem> { Particle(Go("Near", rs, 1, 0, -1)), Particle(Go("Far", rs, -1, 0, 1)) });

			// Level select: 5 pages of 20 level buttons in a snapping scroll view, and the locked-page panel.
			levelSelect = Go("LevelSelect", mg, active: false);
			Camera selectCamera = Add<Camera>(Go("LevelSelectCamera", levelSelect, 0, 0, -10));
			GameObject view = Go("Scroll", levelSelect);
			var scrollRect = Add<ScrollRect>(view);
			scrollRect.content = Add<RectTransform>(Go("Content", view));
			scroll = Add<SnapScrollRect>(view);
			scroll.scrollRect = scrollRect;
			for (int p = 0; p < 5; p++)
			{
				GameObject page = Go("Page" + p, scrollRect.content.gameObject);
				for (int i = 0; i < 20; i++) levelButtons[p * 20 + i] = LevelButton(Go("Level" + (p * 20 + i + 1), page));
			}
			select = Add<SelectLevelController>(Go("SelectLevel", levelSelect));
			select.scrollRect = scroll;
			select.numStarText = Add<TextMeshProUGUI>(Go("TotalStars", levelSelect));
			select.prev = Go("Prev", levelSelect);
			select.next = Go("Next", levelSelect);
			prevButton = Btn(select.prev, scroll.PreviousPage);
			nextPageButton = Btn(select.next, scroll.NextPage);
			homeButton = Btn(Go("Home", levelSelect), gameManager.ForceGameSelectionScene);
			unlock = Add<UnlockLevel>(Go("LockedPage", levelSelect));
			unlock.snapScrollRect = scroll;
			unlock.content = Go("Locked", unlock.gameObject, active: false);
			unlock.neededStarsValue = Add<TextMeshProUGUI>(Go("StarsNeeded", unlock.content));
			unlock.selectLevelSign = Go("SelectLevelSign", unlock.gameObject);
			unlock.bubbleAnimator = Add<Animator>(Go("Bubble", Go("BubblePivot", unlock.content)));

			// Play: the main camera, the star camera copying its size, the knife, the stars bar, the effects.
			play = Go("Play", mg, active: false);
			GameObject cam = Go("MainCamera", play, 0, 0, -10, "MainCamera");
			mainCamera = Add<Camera>(cam);
			mainCamera.orthographic = true;
			starCamera = Add<Camera>(Go("StarCamera", play, 0, 0, -10));
			Add<CopyCamera>(starCamera.gameObject).copySize = true;
			main = Add<MainController>(Go("MainController", play));
			main.mainCamera = cam;
			main.background = Go("Background", play);
			main.levelsRoot = Go("Levels", play).transform;
			main.WWGameManager = ww;
			main.levelText = Add<Text>(Go("LevelText", play));
			main.knife = Add<RopeCutter>(Go("Knife", play));
			main.StarCamera = starCamera;
			var stars = Add<Stars>(Go("Stars", play));
			stars.starObjects = new GameObject[3];
			for (int i = 0; i < 3; i++) Add<Animator>(stars.starObjects[i] = Go("StarSlot" + i, stars.gameObject, active: false));
			var fx = Add<MonoUtils>(Go("MonoUtils", play));
			fx.starEffect = Asset("StarEffect");
			fx.portalEffect = Asset("PortalEffect");
			fx.bubbleEffect = Asset("BubbleEffect");
			fx.ticketBubbleEffect = Asset("TicketBubbleEffect");
			fx.blowerEffect = Asset("BlowerEffect");
			fx.explodeEffects = new[] { Asset("Explode0"), Asset("Explode1") };

			Set(ww, "sceneHome", home);
			Set(ww, "sceneLevelSelect", levelSelect);
			Set(ww, "sceneMain", play);
			Set(ww, "cameraHome", homeCamera);
			Set(ww, "cameraLevelSelect", selectCamera);
			Set(ww, "cameraMain", mainCamera);
			Set(ww, "mainController", main);
			gameManager._camera = homeCamera;

			// The UI camera and the cover panels around the layout.
			GameObject ui = Go("UICamera", mg);
			Add<Camera>(ui).orthographicSize = 4.8f;
			Add<UICamera>(ui);
			cover = Add<Cover>(Go("Cover", mg));
			cover.left = Add<RectTransform>(Go("Left", cover.gameObject));
			cover.right = Add<RectTransform>(Go("Right", cover.gameObject));
			cover.above = Add<RectTransform>(Go("Above", cover.gameObject));
			cover.below = Add<RectTransform>(Go("Below", cover.gameObject));
			return mg;
		}

		LevelButton LevelButton(GameObject go)
		{
			Add<Image>(go);
			Button button = Add<Button>(go);
			var c = Add<CButton>(go);
			c.activeSprite = on;
			c.inactiveSprite = off;
			c.button = button;
			Add<TextMeshProUGUI>(c.buttonText = Go("Text", go));
			GameObject root = Go("Stars", go);
			var stars = new GameObject[3];
			for (int i = 0; i < 3; i++) Add<Image>(stars[i] = Go("Star" + i, root)).sprite = gold;
			var b = Add<LevelButton>(go);
			b.starRoot = root;
			b.stars = stars;
			b.cButton = c;
			b.platinumStar = platinum;
			button.onClick.AddListener(b.OnClick);
			return b;
		}

		#region Levels
		/// <summary>
		/// Level_1 is a candy on a rope over three stars, a ticket and the character; Level_2 adds the gadgets.
		/// The 100 levels of the game alternate between these two layouts.
		/// </summary>
		void RegisterLevels()
		{
			GameObject chain = Asset("Chain", typeof(Rigidbody2D), typeof(CircleCollider2D));
			chain.GetComponent<CircleCollider2D>().radius = 0.05f;
			var rope = new Material(Shader.Find("Rope"));
			backgrounds = new Sprite[5];
			for (int i = 0; i < 5; i++) backgrounds[i] = Sprite.Create("Background" + i);
			GameObject simple = Level("Level_1", chain, rope, false), gadgets = Level("Level_2", chain, rope, true);
			for (int n = 1; n <= 100; n++) Resources.Register("Level_" + n, n % 2 == 1 ? simple : gadgets);
		}

		GameObject Level(string name, GameObject chain, Material ropeMaterial, bool gadgets)
		{
			GameObject lv = Root(name);
			GameObject hook = Go("Hook", lv, 0, 4), candy = Go("Candy", lv, 0, 2, 0, "Candy"), body = Go("Body", candy, 0, 0, 0, "Candy2");
			Add<Rigidbody2D>(hook).isKinematic = true;
			Add<Candy>(candy).rb = Add<Rigidbody2D>(candy);
			Add<CircleCollider2D>(candy).radius = 0.3f;
			Add<CircleCollider2D>(body).radius = 0.25f;
			Add<SpriteRenderer>(body);
			GameObject rope = Go("Rope", lv, 0, 0, 0, "ChainHolder");
			new Rope2D().CreateRope(rope, chain, hook.transform, candy.transform, false, false, true, true, true, true, ropeMaterial, 0.06f, 2f);

			float[] xs = gadgets ? new[] { -1f, 1f, -1f, 1f } : new[] { 0f, 0f, 0f }, ys = gadgets ? new[] { 0f, 0f, -1f, -1f } : new[] { 1f, 0f, -1f };
			for (int i = 0; i < xs.Length; i++) Trigger<Star>(Go("Star" + i, lv, xs[i], ys[i]), 0.3f);
			GameObject ticket = Go("Ticket", lv, 0, -2);
			Trigger<PortalTicket>(ticket, 0.3f);

			GameObject ch = Go("Character", lv, 0, -3.6f);
			var c = Trigger<Character>(ch, 1.5f);
			c.ct = Trigger<CollisionTrigger>(Go("Mouth", ch, 0, 0.3f), 0.3f);
			c.swirl = Particle(Go("Swirl", ch));
			c.lightPivot = Go("LightPivot", ch);
			c.lights = new ParticleSystem[8];
			for (int i = 0; i < 8; i++) c.lights[i] = Particle(Go("Light" + i, c.lightPivot, Mathf.Cos(i * Mathf.PI / 4), 0, Mathf.Sin(i * Mathf.PI / 4)));
			c.circlePlane = Go("CirclePlane", ch);
			c.ticketPlane = Go("TicketPlane", ch);
			c.ticketModel = Go("TicketModel", ticket);
			Add<Animator>(c.ticketBubble = Go("TicketBubble", ch));

			GameObject backdrop = Go("Backdrop", lv);
			var bg = Add<BackgroundChanger>(backdrop);
			bg.image = Add<Image>(backdrop);
			bg.sprites = backgrounds;
			bg.levelIndexes = new[] { 1, 21, 41, 61, 81 };
			if (gadgets) Gadgets(lv, rope, chain, ropeMaterial);
			return lv;
		}

		void Gadgets(GameObject lv, GameObject rope, GameObject chain, Material ropeMaterial)
		{
			GameObject spider = Go("Spider", lv, 0, 4);
			Add<Rigidbody2D>(spider).isKinematic = true;
			Add<Animator>(Go("Legs", spider));
			Add<Spider>(spider).chainHolder = rope.transform;

			GameObject hold = Go("Suspension", lv, 3, 1, 0, "CircleSuspension");
			Add<Rigidbody2D>(hold).isKinematic = true;
			Add<Animator>(hold);
			Trigger<CollisionTrigger>(Go("Circle", hold), 1f);
			var cs = Add<CircleSuspension>(hold);
			cs.chainObject = chain;
			cs.ropeMaterial = ropeMaterial;
			cs.ropeLength = 2;

			GameObject bubble = Go("Bubble", lv, -3, 0, 0, "Bubble");
			Add<Rigidbody2D>(bubble).isKinematic = true;
			Add<FixedJoint2D>(bubble).enabled = false;
			Add<Animator>(bubble);
			Go("Background", bubble);
			Trigger<UIEvent>(Go("Touch", bubble, 0, 0, 0, "Bubble2"), 0.5f);
			Trigger<Bubble>(bubble, 0.5f);

			GameObject blower = Go("Blower", lv, -3, -2);
			Add<Animator>(blower);
			Trigger<UIEvent>(Go("Touch", blower), 0.5f);
			Add<Blower>(blower).effector = Add<AreaEffector2D>(Go("Wind", blower, 1, 0));

			Portal a = Portal(lv, "PortalA", -6), b = Portal(lv, "PortalB", 6);
			a.other = b;
			b.other = a;
			Trigger<Spike>(Go("Spike", lv, 3, -3), 0.5f);

			// Its button's OnClick is wired to GravityButton.OnClick on the same object: a tap sends "OnClick".
			GameObject gravity = Go("GravityButton", lv, 6, -4);
			Add<Image>(gravity);
			var c = Add<CButton>(gravity);
			c.activeSprite = on;
			c.inactiveSprite = off;
			Add<GravityButton>(gravity);

			GameObject slider = Go("Slider", Go("Track", lv, 0, -2.6f));
			Trigger<Slide>(slider, 0.3f).rb = Add<Rigidbody2D>(slider);

			GameObject zone = Go("Lightning", lv, -6, -2);
			Add<AudioSource>(Go("Bolt", zone));
			Add<LightningRegion>(zone);
		}

		static Portal Portal(GameObject lv, string name, float x)
		{
			GameObject go = Go(name, lv, x, 2);
			Add<Animator>(go);
			Go("Spawnpoint", go, 0, 0.6f);
			var p = Trigger<Portal>(go, 0.5f);
			p.drag = 0.2f;
			p.pushMagnitude = 5;
			p.WarpIn = Particle(Go("WarpIn", go));
			p.WarpOut = Particle(Go("WarpOut", go));
			p.WarpInBubble = Particle(Go("WarpInBubble", go));
			p.WarpOutBubble = Particle(Go("WarpOutBubble", go));
			return p;
		}
		#endregion

		#region What the player and the engine do
		/// <summary>A tap on a UI button: its onClick listeners run.</summary>
		public static void Tap(Button button) { button.onClick.Invoke(); }

		/// <summary>A tap on a collider object (Unity sends it OnMouseDown), or on a level's button wired to a method of its object.</summary>
		public static void Tap(Component target, string message = "OnMouseDown") { target.SendMessage(message, SendMessageOptions.DontRequireReceiver); }

		/// <summary>A tap on the screen where nothing is (e.g. on the challenge bar): down one frame, up the next.</summary>
		public static void TapScreen()
		{
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		/// <summary>
		/// Two colliders start touching: as the physics engine does, both objects get OnTriggerEnter2D with the other's
		/// collider, and only while both colliders are enabled and active.
		/// </summary>
		public static void Contact(Collider2D a, Collider2D b, string message = "OnTriggerEnter2D")
		{
			if (!a.isActiveAndEnabled || !b.isActiveAndEnabled) return;
			a.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			b.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>A finger held down at one world point and dragged to another over two frames, then lifted.</summary>
		public static void Swipe(Vector3 from, Vector3 to)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(from));
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(to));
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		/// <summary>A swipe across the middle link of the given rope (the first one by default).</summary>
		public void CutRope(Transform rope = null)
		{
			rope = rope ?? main.chainHolders[0];
			Vector3 link = rope.GetChild(rope.childCount / 2).position;
			Swipe(link + Vector3.left, link + Vector3.right);
		}

		/// <summary>The game's play button, then a few frames.</summary>
		public void StartGame()
		{
			Tap(playButton);
			Engine.Run(0.1f);
		}

		/// <summary>Level N's button in the level select, then the frames the level needs to load and start.</summary>
		public void PlayLevel(int level)
		{
			Tap(levelButtons[level - 1].GetComponent<Button>());
			Engine.Run(0.1f);
		}

		public Candy candy { get { return UnityEngine.Object.FindObjectOfType<Candy>(); } }
		public Collider2D candyCollider { get { return candy.GetComponent<Collider2D>(); } }
		public Collider2D candyBody { get { return candy.transform.GetChild(0).GetComponent<Collider2D>(); } }

		/// <summary>A component of the loaded level's object at the path, e.g. Find&lt;Star&gt;("Star0").</summary>
		public T Find<T>(string path) { return main.activeLevelRoot.Find(path).GetComponent<T>(); }

		/// <summary>Where physics would carry the candy: its body moves there and keeps falling.</summary>
		public void MoveCandy(Vector3 position)
		{
			candy.rb.position = position;
			candy.rb.velocity = new Vector2(0, -4);
			Engine.Step();
		}

		/// <summary>The candy falls onto the object at the path and touches it.</summary>
		public void Touch(string path)
		{
			Transform t = main.activeLevelRoot.Find(path);
			MoveCandy(t.position);
			Contact(t.GetComponent<Collider2D>(), candyCollider);
		}

		/// <summary>A won level 1: the rope cut, the candy falls through the stars and the ticket into the mouth.</summary>
		public void Win()
		{
			CutRope();
			foreach (string star in new[] { "Star0", "Star1", "Star2" }) Touch(star);
			Touch("Ticket");
			Touch("Character");
			Contact(Find<Collider2D>("Character/Mouth"), candyBody);
			Engine.Step();
		}
		#endregion

		#region Building helpers
		static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Go(string name, GameObject parent, float x = 0, float y = 0, float z = 0, string tag = null, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(x, y, z);
			if (tag != null) go.tag = tag;
			go.SetActive(active);
			return go;
		}

		/// <summary>A blank prefab (placeholder art) with the given components.</summary>
		static GameObject Asset(string name, params Type[] components)
		{
			GameObject go = Root(name);
			foreach (Type t in components) go.AddComponent(t);
			return Engine.Prefab(go);
		}

		static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		static T Trigger<T>(GameObject go, float radius) where T : Component
		{
			Add<CircleCollider2D>(go).radius = radius;
			return Add<T>(go);
		}

		static ParticleSystem Particle(GameObject go)
		{
			Add<ParticleSystemRenderer>(go);
			return Add<ParticleSystem>(go);
		}

		static Button Btn(GameObject go, UnityAction onClick)
		{
			Button b = Add<Button>(go);
			b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>A private [SerializeField] the editor sets.</summary>
		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
		#endregion
	}
}
