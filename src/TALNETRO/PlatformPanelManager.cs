using System;
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    /// <summary>
    /// This game's id and name as the platform knows it.
    /// </summary>
    public class GameInfo
    {
        private GameId _id;
        private string _gameName;

        public GameInfo(GameId id, string gameName)
        {
            _id = id;
            _gameName = gameName;
        }

        public GameId Id
        {
            get { return _id; }
        }

        // Part of the game's PlayerPrefs keys, e.g. "BigTimeInGameTutorialSlot001".
        public string IdAsString
        {
            get { return _id.ToString(); }
        }

        public string GameName
        {
            get { return _gameName; }
        }
    }

    /// <summary>
    /// The single-game platform controller: moves between the LOAD, MAIN and GAME scenes, hands
    /// the game over to the game-over panel and keeps the in-game tutorial's progress and bars.
    /// </summary>
    public class PlatformPanelManager : MonoBehaviour
    {
        private const string kTutorialKey = "BigTimeInGameTutorial";

        // Raised when a tutorial step other than the last is finished.
        public static Action<bool> onFinishedStepTutorial;
        // Raised when the last tutorial step is finished and the tutorial is complete.
        public static Action<bool> onFinishedTutorial;

        #region Scene objects (wired like the editor does)
        // The game UI scene holding the mini game (GameParentController registers itself here).
        public GameObject GameUIScene;
        // The platform's main UI, shown in the MAIN scene (optional).
        public GameObject MainUIScene;
        public Gameover gameover;
        public FingerTutorial fingerTutorial;
        public InGameTutorialBar tutorialBar;
        public GameObject challengeBar;
        #endregion

        // This game.
        public GameId gameId = GameId.Slot001;
        public string gameName = "GameWackyWarp";

        // Seconds the challenge bar shows unless tapped away.
        public float challengeBarTime = 3f;

        private static PlatformPanelManager _instance;

        private SCENE _currentScene = SCENE.LOAD;
        private GameInfo _gameInfo;
        private string _gameHelpData;
        private int _maxTutorialStep = -1;
        private int _tutorialStep = -1;
        private bool _isShowChallenge;
        private bool _isShowTutBar;
        private float _challengeShownAt;
        private bool _isSetChallenge;

        public static PlatformPanelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(PlatformPanelManager)) as PlatformPanelManager;
                    if (_instance == null)
                    {
                        _instance = new GameObject("PlatformPanelManager").AddComponent<PlatformPanelManager>();
                    }
                }
                return _instance;
            }
        }

        #region State
        public SCENE currentScene
        {
            get { return _currentScene; }
        }

        public GameInfo gameInfo
        {
            get
            {
                if (_gameInfo == null)
                    _gameInfo = new GameInfo(gameId, gameName);
                return _gameInfo;
            }
        }

        // The JSON text of this game's tutorial steps (Resources/GameHelpData).
        public string gameHelpData
        {
            get
            {
                if (_gameHelpData == null)
                {
                    _gameHelpData = Resources.Load<TextAsset>("GameHelpData").text;
                }
                return _gameHelpData;
            }
        }

        // True once the platform has set the challenge the play button waits for.
        public bool isSetChallenge
        {
            get { return _isSetChallenge; }
        }

        public bool isShowChallenge
        {
            get { return _isShowChallenge; }
        }

        public bool isShowTutBar
        {
            get { return _isShowTutBar; }
        }

        // The current tutorial step: 0 for a new player, maxTutorialStep once the tutorial is
        // complete.
        public int tutorialStep
        {
            get
            {
                if (_tutorialStep < 0)
                    _tutorialStep = IsTutorialComplete() ? maxTutorialStep : 0;
                return _tutorialStep;
            }
        }

        // The steps in the help data.
        public int maxTutorialStep
        {
            get
            {
                if (_maxTutorialStep < 0)
                    _maxTutorialStep = JsonConvert.DeserializeObject<GameHelpData[]>(gameHelpData).Length;
                return _maxTutorialStep;
            }
        }

        // Set by the mini game once it has reported its end.
        public bool GameIsAlreadyOver { get; set; }

        // Set by the mini game while its play layer (not its menus) is showing.
        public bool GameIsTheFocus { get; set; }
        #endregion

        protected virtual void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        protected virtual void Start()
        {
            // The app has loaded: open the game selection and fetch the game's achievements, so
            // StartGame finds the server's star string, and load the app bonuses already claimed.
            SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
            _isSetChallenge = true;
            MiniGameProperties.Instance.GetGameAchievements();
            PlatformOfferRewardsManager.Instance.loadReceivedTicketsForGames();
        }

        protected virtual void Update()
        {
            // The challenge bar hides itself after a few seconds or a tap (one made after it
            // showed).
            if (_isShowChallenge && (Time.time - _challengeShownAt >= challengeBarTime || (Time.time > _challengeShownAt && Input.GetMouseButtonDown(0))))
            {
                HideInGameChallenge();
            }
        }

        #region Scenes
        /// <summary>
        /// Starts the game: the game UI scene shows, unblurred, and Scene.onStartGame is raised.
        /// This build holds one game, so the id picks nothing.
        /// </summary>
        public void SwitchScene(SCENE scene, GameId game)
        {
            if (scene != SCENE.GAME)
                return;

            _currentScene = SCENE.GAME;

            if (MainUIScene != null)
                MainUIScene.SetActive(false);
            if (GameUIScene != null)
            {
                GameUIScene.SetActive(true);
                GameParentController parent = GameUIScene.GetComponent<GameParentController>();
                if (parent != null)
                    parent.UnBlur(0.5f);
            }

            Scene.StartGame();
        }

        /// <summary>
        /// Goes back to the main scene (the game blurred behind it) and opens the panel.
        /// </summary>
        public void SwitchScene(SCENE scene, PANEL panel)
        {
            if (scene != SCENE.MAIN)
                return;

            _currentScene = SCENE.MAIN;

            if (gameover != null)
                gameover.Hide();
            HideInGameChallenge();
            if (ForegroundManager.Instance.ingameUI != null)
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
            if (MainUIScene != null)
                MainUIScene.SetActive(true);
            if (GameUIScene != null)
            {
                GameParentController parent = GameUIScene.GetComponent<GameParentController>();
                if (parent != null)
                    parent.Blur(0.5f);
            }

            PanelManager.Instance.OpenPanel(panel);
        }

        /// <summary>
        /// The round is over: the queued tickets go to the server and the game-over panel shows
        /// the score (this game sets no challenges, so challengeScore is not shown).
        /// </summary>
        public void GameOver(EncryptedGameVariable encryptedScore, int challengeScore)
        {
            ScoreManager.Instance.SendQueuedCredits();

            if (ForegroundManager.Instance.ingameUI != null)
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
            if (gameover != null)
                gameover.Show(encryptedScore.GetDecryptedInt);
        }

        /// <summary>
        /// Leaves the game's session: the game-over panel, the in-game UI and the bars close.
        /// </summary>
        public void QuitGame()
        {
            GameIsTheFocus = false;
            if (gameover != null)
                gameover.Hide();
            HideInGameChallenge();
            HideInGameTutBar();
            if (ForegroundManager.Instance.ingameUI != null)
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
        }

        /// <summary>
        /// After the player agreed to the terms: the platform's first-time tutorial panel, or the
        /// game selection.
        /// </summary>
        public void CheckFirstTimeTutorial()
        {
            if (Constants.IS_FIRST_TIME_TUTORIAL)
                PanelManager.Instance.OpenPanel(PANEL.FIRST_TUTORIAL);
            else
                PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
        }
        #endregion

        #region Tutorial
        // True while the in-game tutorial is not complete.
        public bool CheckTutorial()
        {
            return PlayerPrefs.GetInt(kTutorialKey + gameInfo.IdAsString, 0) == 0;
        }

        public bool IsTutorialComplete()
        {
            return PlayerPrefs.GetInt(kTutorialKey + gameInfo.IdAsString, 0) == 1;
        }

        // True once the finger tutorial has faded in and plays.
        public bool IsTutorialReady()
        {
            return fingerTutorial != null && fingerTutorial.IsReady;
        }

        /// <summary>
        /// Shows the finger tutorial's current step (flag is false from every caller).
        /// </summary>
        public void ShowInGameTutorial(bool flag)
        {
            if (fingerTutorial != null)
                fingerTutorial.FadeIn(tutorialStep);
        }

        /// <summary>
        /// Moves to the next step. Past the last one the tutorial is stored as complete, its bar
        /// hides and onFinishedTutorial is raised; otherwise onFinishedStepTutorial.
        /// </summary>
        public void FinishedStepTutorial(bool showChallenge)
        {
            if (tutorialStep < maxTutorialStep)
                _tutorialStep = tutorialStep + 1;

            if (_tutorialStep >= maxTutorialStep)
            {
                PlayerPrefs.SetInt(kTutorialKey + gameInfo.IdAsString, 1);
                HideInGameTutBar();
                if (onFinishedTutorial != null)
                    onFinishedTutorial(showChallenge);
            }
            else
            {
                if (onFinishedStepTutorial != null)
                    onFinishedStepTutorial(showChallenge);
            }
        }
        #endregion

        #region Bars
        /// <summary>
        /// Shows the challenge bar; it hides itself after challengeBarTime seconds or a tap.
        /// </summary>
        public void ShowInGameChallenge()
        {
            _isShowChallenge = true;
            _challengeShownAt = Time.time;
            if (challengeBar != null)
                challengeBar.SetActive(true);
        }

        /// <summary>
        /// Shows the tutorial bar; it stays until the tutorial ends.
        /// </summary>
        public void ShowInGameTutBar()
        {
            _isShowTutBar = true;
            if (tutorialBar != null)
                tutorialBar.gameObject.SetActive(true);
        }

        private void HideInGameChallenge()
        {
            if (!_isShowChallenge)
                return;
            _isShowChallenge = false;
            if (challengeBar != null)
                challengeBar.SetActive(false);
            // Play goes on with the in-game UI.
            if (_currentScene == SCENE.GAME && GameIsTheFocus && ForegroundManager.Instance.ingameUI != null)
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
        }

        private void HideInGameTutBar()
        {
            _isShowTutBar = false;
            // The mini game destroys the bar once the tutorial is complete.
            if (tutorialBar != null)
                tutorialBar.gameObject.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// The multi-game platform controller. This build is the single-game platform, so it is the
    /// same controller: its branches run PlatformPanelManager's code (Instance included).
    /// </summary>
    public class SceneManager : PlatformPanelManager
    {
    }
}
