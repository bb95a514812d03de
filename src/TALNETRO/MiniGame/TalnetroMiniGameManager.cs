/*
 * Base MonoBehaviour for a mini game. Awake hooks its virtual start, quit, pause, restart and
 * level handlers to the connector's static events, and each of those handlers resets score, flags,
 * music and banner state. Update runs every frame and checks, in order, which layer has priority,
 * then the tutorial state, then the failed flag. Only after those checks does it forward
 * GameUpdate to a sibling GameManager component, which every call here looks up and null-checks
 * first. Score is kept as a string inside an EncryptedGameVariable and decoded on each read. The
 * structs that follow hold user, referral, daily, charity and event records, with defaults that
 * their IsAvaliable checks compare against.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace TALNETRO.MiniGame
{
	//Class//  This is the class gets inherited everytime a game is created for the platform

	public class TalnetroMiniGameManager : MonoBehaviour
	{

		protected string _KEY_1 = "winrgames-bigtime";
		protected string _KEY_2 = "minigame";


		/// <summary>
		/// Backs InTutorialMode. Update sets it when the connector reports tutorial step 0, and it
		/// is cleared again on start, restart and on each level change.
		/// </summary>
		bool _inTutorialMode;

		// Tickets
		protected string _pureScoreTicketEvent = "GameWackyWarp-ScoreEvent";

		// Tickets
		protected EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		/// <summary>
		/// Cached in OnEnable. GetTutorialStep reads this field rather than the singleton, so it
		/// depends on OnEnable having run first.
		/// </summary>
		protected TalnetroGameConnector _talnetroGameConnector;

		// Game events
		protected EncryptedGameVariable _scoreEventFactor = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);

	

		/// <summary>
		/// Set by End and QuitGame. While it is true, Update returns before banner ads, the
		/// playing-time counter and GameUpdate.
		/// </summary>
		protected bool failed;
		/// <summary>
		/// Counts the seconds spent waiting before the first tutorial is shown, and goes back to 0
		/// once it reaches 1.
		/// </summary>
		protected float _delta;
		/// <summary>
		/// While it is true, InteractionAllowed returns false before checking anything else.
		/// </summary>
		protected bool _gameOver;

		protected bool _showingGameBannerAd;

		/// <summary>
		/// Compared against PlayerProfile.currentCharacter to decide when to call CharacterChanged.
		/// OnEnable resets it to -1, so the next check fires unless the current character is also
		/// -1.
		/// </summary>
		protected int _currentCharacterIndex = -1;
		protected bool _allowBannerAds;
		/// <summary>
		/// Update tries to show a banner only while this is below 2. For example, a failed first
		/// try makes it 1, a failed second try makes it 2, and then it stops. A successful show
		/// stops the tries earlier.
		/// </summary>
		protected int _bannerAttempts;
		/// <summary>
		/// End waits 0 seconds while this is true and GameOverDelay otherwise. It starts true, and
		/// every start, restart and level handler sets it false.
		/// </summary>
		protected bool _instantGameOver = true;
		protected bool _isPaused;

		public Camera _camera;

		public UnityEngine.UI.Text ScoreText;

		/// <summary>
		/// Seconds End waits before ending the session, unless _instantGameOver is set.
		/// </summary>
		public float GameOverDelay;

		/// <summary>
		/// The start, restart and level handlers play this looped music only when the path is not
		/// empty.
		/// </summary>
		protected string _backgroundMusicPath = string.Empty;

		//mini game json serialized string
		protected string _achievementDataStr = string.Empty;

		public bool InTutorialMode { get { return _inTutorialMode; } set { _inTutorialMode = value; } }

		public bool InstantGameOver { get { return _instantGameOver; } set { _instantGameOver = value; } }

		// Score
		public int GameScore { get { return _score.GetDecryptedInt; } }

		bool _TutorialComplete;
		/// <summary>
		/// True only after the per-game PlayerPrefs flag has been read as 1. It gates in-game
		/// banner ads, and once set Update destroys the tutorial bar.
		/// </summary>
		public bool TutorialComplete { get { return _TutorialComplete; } }
		public bool IsPaused { get { return _isPaused; } }
		/// <summary>
		/// Looked up by StartGame when it is null, and destroyed by Update once the tutorial is
		/// complete.
		/// </summary>
		protected InGameTutorialBar _inGameTutorialBar;

		/// <summary>
		/// Subscribes the virtual handlers to the connector's static events, so a subclass that
		/// overrides them changes what each event does. It also registers a sibling GameManager, if
		/// there is one, as the connector's MiniGameManager.
		/// </summary>
		protected void Awake()
		{		
			
			TalnetroGameConnector._onStartGame += StartGame;
			TalnetroGameConnector._onQuitGame += QuitGame;
			TalnetroGameConnector._onPause += PauseGame;
			TalnetroGameConnector._onRestart += RestartGame;

			TalnetroGameConnector._onLevelList += ShowLevelMenu;
			TalnetroGameConnector._onNextLevel += NextLevel;
			TalnetroGameConnector._onRetryLevel += RetryLevel;

			if (GetComponent<GameManager>() != null)
			{
				TalnetroGameConnector.Instance.MiniGameManager = GetComponent<GameManager>();
			}



			// The canvas and title are looked up only once. Later Awake calls skip this block
			// because _middleCanvas is already set.
			if (_middleCanvas == null)
			{
				_middleCanvas = GameObject.Find("MidgroundCanvas");
				// Passing true includes inactive children, and [0] takes the first Gameover found
				// under the canvas.
				_gameover = _middleCanvas.GetComponentsInChildren<Gameover>(true)[0];

				if (_title == null)
				{
					_title = (GameObject)GameObject.Instantiate((GameObject)Resources.Load<GameObject>("Prefab/Title"));
					if (_title != null)
					{
						_title.name = "Title";
						// The title is parented to the game-over header, and its local position,
						// rotation and scale are reset so it sits at the header's origin with no
						// offset.
						_title.transform.SetParent(_gameover.header);
						_title.transform.localPosition = Vector3.zero;
						_title.transform.localRotation = Quaternion.identity;
						_title.transform.localScale = Vector3.one;
					}
				}
			}

			// The level count is stored as a string and decoded later by MaxLevels and
			// SendLevelAttemptsForCompletedLevel.
			_maxLevels.EncryptedVariable = string.Empty + MiniGameProperties.Instance.MaxLevel();

		}

		/// <summary>
		/// Resets the score to 0 and the score factor to 1.0, then replaces the factor with
		/// ScoreManager's value unless that value is -1. For example, a ScoreManager factor of 1.5
		/// is stored as "1.5".
		/// </summary>
		protected void OnEnable()
		{
			_scoreEventFactor.EncryptedVariable = "1.0";
			_score.EncryptedVariable = "0";
			if (ScoreManager.Instance.ScoreEventFactor != -1)
				_scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
			if (ScoreText != null)
			{

				ScoreText.text = "0";
			}
			_maxLevels.EncryptedVariable = string.Empty + MiniGameProperties.Instance.MaxLevel();


			_talnetroGameConnector = TalnetroGameConnector.Instance;
			// Paired with RemoveDelegates in OnDisable, so the delegates follow this component's
			// enabled state.
			TalnetroGameConnector.Instance.SetDelegates();

			_currentCharacterIndex = -1;

			// The per-game flag is read only when the tutorial is not already marked complete and
			// game info exists. A value of 1 means the tutorial is complete.
			if (!_TutorialComplete && PlatformPanelManager.Instance.gameInfo != null)
				_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			// The literal is not empty, so the music path is set to GameSounds/menu_music on every
			// enable.
			if ("menu_music".Length != 0)
			{
				_backgroundMusicPath = "GameSounds/menu_music";
			}


			// OnDisable removes this subscription, so a disabled manager is not called when an
			// interstitial finishes.
			AdMediator.onInGameInterstitialFinished += OnInGameInterstitialFinished;
		}

		protected void OnDisable()
		{

			TalnetroGameConnector.Instance.RemoveDelegates();
			_scoreEventFactor.EncryptedVariable = "1.0";
			_score.EncryptedVariable = "0";
			if (ScoreManager.Instance.ScoreEventFactor != -1)
				_scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
			if (ScoreText != null)
			{
				ScoreText.text = "0";
			}


			if ("menu_music".Length != 0)
			{
				_backgroundMusicPath = "GameSounds/menu_music";
			}


			AdMediator.onInGameInterstitialFinished -= OnInGameInterstitialFinished;
		}

		/// <summary>
		/// The main-menu branch only refreshes the character and effects. The game-canvas branch
		/// can return early for priority, pause or tutorial reasons, and only then do the banner,
		/// the timer and GameUpdate run.
		/// </summary>
		private void Update()
		{
			// check for delegates for updating the character if changed via theme
			// coded for mainmenu & ingame here; 
			// --> please include your own checks when your characters appear in onther parts of the game
			if (MainMenuHasPriority())
			{

				if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
					GetComponent<GameManager>().CharacterChanged();

				if (GetComponent<GameManager>() != null)
					GetComponent<GameManager>().MainMenuUpdateEffect();

			}

			if (_showingGameCanvasLayer)
			{
				if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
					GetComponent<GameManager>().CharacterChanged();

				// If the game does not have priority, the whole frame is skipped while the game
				// canvas is showing.
				if (GameHasPriority())
				{
					if (InTutorialMode)
					{
						if (GetComponent<GameManager>() != null)
							GetComponent<GameManager>().ForceGameFeaturesForTutorial();
					}

					// While paused, the frame ends here unless a tutorial step is ready. A ready
					// step is advanced only once GameManager reports it complete.
					if (TalnetroGameConnector.Instance.Paused)
					{



						if (TalnetroGameConnector.Instance.IsTutorialReady())
						{	
							if (IsTutorialStepComplete())
							{
								TalnetroGameConnector.Instance.Paused = false;
								TalnetroGameConnector.Instance.FinishedStepTutorial();
								// After the step is finished, the flag is read again. A 0 means
								// the tutorial is not done, so the game pauses once more and the
								// next step is shown.
								bool isThereAnotherStep = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 0;
								if (!isThereAnotherStep)
								{
									InTutorialMode = false;
									CompletedTutorial ();
									if (GetComponent<GameManager>() != null)
										GetComponent<GameManager>().TutorialCompletedSuccessfully();
								}
								else
								{
									TalnetroGameConnector.Instance.Paused = true;
									TalnetroGameConnector.Instance.ShowInGameTutorial(); 
									if (GetComponent<GameManager>() != null)
										GetComponent<GameManager>().SetUpNextTutorialStep(); 


								}


							}


						}
						else { return; }





					}
					else if (TalnetroGameConnector.Instance.CheckForFirstTutorial())
					{
						// This waits one second before pausing for the first tutorial. At 60 fps
						// that is about 60 frames, and each of them returns early so gameplay does
						// not advance.
						if (_delta >= 1.0f)
						{

							_delta = 0;
							TalnetroGameConnector.Instance.Paused = true;
							TalnetroGameConnector.Instance.ShowInGameTutorial();
						}
						else
							_delta += Time.deltaTime;
						return;	//add this to stop game updating until tutorial set up
					}
					
					// Step 0 turns tutorial mode on once and calls StartTutorial. Every frame at
					// step 0 then returns before GameUpdate.
					int i = TalnetroGameConnector.Instance.GetCurrentTutorialStep();

					if (i == 0)
					{
						if (!InTutorialMode)
						{
							InTutorialMode = true;
							if (GetComponent<GameManager>() != null)
								GetComponent<GameManager>().StartTutorial();
						}

						return;
					}
				}
				else { return; }

			}

			// Once the session has failed or been quit, the rest of the per-frame work is skipped.
			if (failed)
				return;

			//perform extra functions during game play
			if (TutorialComplete && _allowBannerAds && !_showingGameBannerAd && _bannerAttempts < 2)
			{
				// A true result marks the banner as showing, which stops further tries this
				// session.
				_showingGameBannerAd = AdMediator.Instance.ShowInGameBanner();
				_bannerAttempts++;
			}

			// Playing time accumulates only on frames that get past the tutorial and failed checks
			// above.
			MiniGameProperties.Instance.PlayingTimeSinceLastAd += Time.deltaTime;

			if (GetComponent<GameManager>() != null)
				GetComponent<GameManager>().GameUpdate();

			// get rid of the tutorial bar once completed
			if (_TutorialComplete && _inGameTutorialBar != null)
			{
				// The field is cleared after Destroy so this branch runs only once.
				Destroy(_inGameTutorialBar.gameObject);
				_inGameTutorialBar = null;
			}
		}

		/// <summary>
		/// The pause state is written both to the connector and locally. On resume the score text
		/// comes back unless cross-promo capture mode is on, and a character change made while
		/// paused is applied.
		/// </summary>
		public virtual void PauseGame(bool isPause)
		{
			TalnetroGameConnector.Instance.Paused = isPause;
			_isPaused = isPause;

			if (isPause)
			{

				if (ScoreText != null)
				{
					ScoreText.gameObject.SetActive(false);
				}

			}
			else
			{

				if (ScoreText != null)
				{

					if (!ExclusiveConstants.CAPTURE_CROSS_PROMO_MODE)
						ScoreText.gameObject.SetActive(true);
				}

				if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
					GetComponent<GameManager>().CharacterChanged();
			}
		}

		/// <summary>
		/// Fully resets a session. Unlike the other handlers, it always reads the tutorial flag
		/// again, it sets _firstSessionSinceHome, and it snapshots the achievement data.
		/// </summary>
		public virtual void StartGame()
		{

			TalnetroGameConnector.Instance.Paused = false;
			failed = false;
			_gameOver = false;
			InTutorialMode = false;

			_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			_score.EncryptedVariable = "0";
			if (ScoreManager.Instance.ScoreEventFactor != -1)
				_scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
			if (ScoreText != null)
			{
				ScoreText.text = "0";
				if (!ExclusiveConstants.CAPTURE_CROSS_PROMO_MODE)
					ScoreText.gameObject.SetActive(true);
			}

			// Any current music is stopped before the background loop is started again, so two
			// music tracks do not overlap.
			AudioManager.StopSoundOfType(SoundType.MUSIC);

			if (_backgroundMusicPath != string.Empty)
				AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);



			if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
				GetComponent<GameManager>().CharacterChanged();

			if (_inGameTutorialBar == null)
				_inGameTutorialBar = FindObjectOfType<InGameTutorialBar>();

			_showingGameBannerAd = false;
			_bannerAttempts = 0;
			_instantGameOver = false;
			// This is the only place that sets this to true, so ShowTutorialOrChallenge shows the
			// challenge or tutorial bar only on the first play after StartGame.
			_firstSessionSinceHome = true;

			// Games with levels leave the game canvas hidden at this point, while games without
			// levels start playing right away.
			if (MiniGameProperties.Instance.HasLevels())
				ShowingGameCanvasLayer = false;
			else
				PlayGame();

			//save achievements for this session only
			_achievementDataStr = MiniGameProperties.Instance.AchievementData;
		}

		/// <summary>
		/// Resets like StartGame but always goes straight into PlayGame. The tutorial flag is read
		/// again only if it is not already complete.
		/// </summary>
		public virtual void RestartGame()
		{
			_firstSessionSinceHome = false;

			failed = false;
			_gameOver = false;
			InTutorialMode = false;

			if (!_TutorialComplete)
				_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			_score.EncryptedVariable = "0";
			if (ScoreManager.Instance.ScoreEventFactor != -1)
				_scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
			if (ScoreText != null)
			{
				ScoreText.text = "0";
			}

			TalnetroGameConnector.Instance.Paused = false;

			AudioManager.StopSoundOfType(SoundType.MUSIC);

			if (_backgroundMusicPath != string.Empty)
				AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);

			if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
				GetComponent<GameManager>().CharacterChanged();

			_showingGameBannerAd = false;
			_bannerAttempts = 0;
			_instantGameOver = false;

			PlayGame();
		}

		/// <summary>
		/// Marks the session as both failed and over, which stops Update's gameplay work and blocks
		/// interaction, then removes the banner.
		/// </summary>
		public virtual void QuitGame()
		{
			_firstSessionSinceHome = false;
			ShowingGameCanvasLayer = false;

			failed = true;
			_gameOver = true;

			AudioManager.StopSoundOfType(SoundType.MUSIC);
			AdMediator.Instance.DestroyBanner();
		}

		/// <summary>
		/// Resets the session state like RestartGame but does not start play. It also leaves the
		/// score factor unchanged.
		/// </summary>
		public virtual void ShowLevelMenu()
		{
			if (MiniGameProperties.Instance.HasLevels())
				ShowingGameCanvasLayer = false;

			_firstSessionSinceHome = false;

			failed = false;
			_gameOver = false;
			InTutorialMode = false;

			if (!_TutorialComplete)
				_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			_score.EncryptedVariable = "0";
			if (ScoreText != null)
			{
				ScoreText.text = "0";
			}

			TalnetroGameConnector.Instance.Paused = false;

			AudioManager.StopSoundOfType(SoundType.MUSIC);

			if (_backgroundMusicPath != string.Empty)
				AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);

			if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
				GetComponent<GameManager>().CharacterChanged();

			_showingGameBannerAd = false;
			_bannerAttempts = 0;
			_instantGameOver = false;
		}

		/// <summary>
		/// Same reset as NextLevel. Neither handler calls PlayGame or changes
		/// ShowingGameCanvasLayer.
		/// </summary>
		public virtual void RetryLevel()
		{
			_firstSessionSinceHome = false;

			failed = false;
			_gameOver = false;
			InTutorialMode = false;

			if (!_TutorialComplete)
				_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			_score.EncryptedVariable = "0";
			if (ScoreText != null)
			{
				ScoreText.text = "0";
			}

			TalnetroGameConnector.Instance.Paused = false;

			AudioManager.StopSoundOfType(SoundType.MUSIC);

			if (_backgroundMusicPath != string.Empty)
				AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);

			if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
				GetComponent<GameManager>().CharacterChanged();

			_showingGameBannerAd = false;
			_bannerAttempts = 0;
			_instantGameOver = false;
		}

		/// <summary>
		/// Resets score, flags and music for the next level, and leaves the choice of when play
		/// resumes to the caller or a subclass.
		/// </summary>
		public virtual void NextLevel()
		{
			_firstSessionSinceHome = false;

			failed = false;
			_gameOver = false;
			InTutorialMode = false;

			if (!_TutorialComplete)
				_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;

			_score.EncryptedVariable = "0";
			if (ScoreText != null)
			{
				ScoreText.text = "0";
			}

			TalnetroGameConnector.Instance.Paused = false;

			AudioManager.StopSoundOfType(SoundType.MUSIC);

			if (_backgroundMusicPath != string.Empty)
				AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);

			if (_currentCharacterIndex != PlayerProfile.currentCharacter && GetComponent<GameManager>() != null)
				GetComponent<GameManager>().CharacterChanged();

			_showingGameBannerAd = false;
			_bannerAttempts = 0;
			_instantGameOver = false;
		}

		/// <summary>
		/// On a single-game platform, the panel manager quits the game before switching to game
		/// selection. Otherwise the scene manager switches directly.
		/// </summary>
		public virtual void ForceGameSelectionScene()
		{
			ForegroundManager.Instance.PlayTouchEffectForwardSound();
			ScoreManager.Instance.ResetQueueCredit();
			ForegroundManager.Instance.ingameUI.ToggleBoosterParticle(false);
			ForegroundManager.Instance.ingameUI.RemoveBooseterParticle();

			if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
			{
				PlatformPanelManager.Instance.QuitGame();
				PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
			}
			else
				SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}

		/// <summary>
		/// Marks the game as over but leaves failed unchanged. End is what sets failed after its
		/// delay.
		/// </summary>
		public virtual void GameOver()
		{
			if (MiniGameProperties.Instance.HasLevels())
				ShowingGameCanvasLayer = false;

			_firstSessionSinceHome = false;
			AdMediator.Instance.DestroyBanner();
			_gameOver = true;

			PlatformPanelManager.Instance.GameIsAlreadyOver = true;
		}

		/// <summary>
		/// Updates the header only when the mini game has achievements and the title has a
		/// GameOverHeader.
		/// </summary>
		public void UpdateGameOverHeader(bool complete = false, float completionPercent = 0)
		{
			if (MiniGameProperties.Instance.HasAchievements() && _title.GetComponent<GameOverHeader>() != null)
				_title.GetComponent<GameOverHeader>().UpdateHeader(complete, completionPercent);
		}

		/// <summary>
		/// Coroutine, so it has to be run with StartCoroutine. After the delay it freezes updates,
		/// hides the score, runs cleanup and saves any non-empty achievement data. It then passes
		/// the score variable itself, not a decoded int, to the connector.
		/// </summary>
		protected IEnumerator End(int challengeScore = 0, string achievementData="")
		{
			yield return new WaitForSeconds(_instantGameOver ? 0 : GameOverDelay);

			failed = true;

			if (ScoreText != null)
				ScoreText.gameObject.SetActive(false);

			if (GetComponent<GameManager>() != null)
				GetComponent<GameManager>().GameOverCleanUp();

			//save achievements for this session only
			if (MiniGameProperties.Instance.HasAchievements() && !string.IsNullOrEmpty(achievementData))
				MiniGameProperties.Instance.SaveGameAchievements(achievementData);

			TalnetroGameConnector.Instance.TransitionToGameOver(_score, challengeScore);
		}

		public virtual bool GameHasPriority()
		{
			return TalnetroGameConnector.Instance.GameHasPriority();
		}

		public virtual bool MainMenuHasPriority()
		{
			return TalnetroGameConnector.Instance.MainMenuHasPriority();
		}

		/// <summary>
		/// Game over always blocks input. An active tutorial at any step of 0 or more always allows
		/// it, even where the connector would not, and otherwise the connector decides.
		/// </summary>
		public virtual bool InteractionAllowed()
		{
			if (_gameOver)
				return false;
			if (TalnetroGameConnector.Instance.GetCurrentTutorialStep() >= 0 && _inTutorialMode)
				return true;

			return TalnetroGameConnector.Instance.InteractionAllowed();
		}

		// Tickets
		protected void IncreaseScore(int value = 1)
		{
			// A tutorial trigger pauses the game and shows the tutorial, but the score below is
			// still added in the same call.
			if (TalnetroGameConnector.Instance.CheckForTutorial())
			{
				TalnetroGameConnector.Instance.Paused = true;
				TalnetroGameConnector.Instance.ShowInGameTutorial();

			}
			// Decodes, adds, then stores the result as a string again. For example, 7 plus a value
			// of 3 is stored as "10".
			int decryptScore = _score.GetDecryptedInt;
			decryptScore += value;
			_score.EncryptedVariable = "" + decryptScore;

			if (ScoreText != null)
			{
				ScoreText.text = _score.GetDecryptedInt.ToString();
			}
		}

		// GameEvents
		private void AwardScoreTicketEvent()
		{
			TalnetroGameConnector.Instance.AddEventToScore(_pureScoreTicketEvent);
		}

		// Tickets
		protected void AwardScoreTickets(int scoreEventTickets = 0)
		{
			// Zero or negative ticket counts award nothing. With 3 tickets and a factor of 1.5,
			// floor(4.5) gives 4 events. With a factor of 0.2, floor(0.6) gives 0 events.
			if (scoreEventTickets > 0)
			{
				int factor = Mathf.FloorToInt(scoreEventTickets * _scoreEventFactor.GetDecryptedFloat);

				if (factor > 0)
				{
					for (int ii = 0; ii < factor; ii++)
						AwardScoreTicketEvent();	//'Pure' Score tickets
				}
			}
		}

		// MiniGame Events
		protected void AwardTicketEvent(string eventName, bool showTickets = false)
		{
			// Forwards a named event to the connector without a position.
			TalnetroGameConnector.Instance.AddEventToScore(eventName, showTickets);
		}

		// MiniGame Events
		protected void AwardTicketEvent(string eventName, Vector3 tilePosition = default(Vector3), bool showTickets = false)
		{
			// Same as above, but also passes a world position to the connector.
			TalnetroGameConnector.Instance.AddEventToScoreWithPosition(eventName, tilePosition, showTickets);
		}

		public void CompletedTutorial()
		{
			// Reads the flag again rather than setting it, so the tutorial counts as complete only
			// if the PlayerPrefs value is already 1.
			_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1;
		}

		/// <summary>
		/// Returns true when there is no GameManager, so a pending tutorial step counts as complete
		/// and advances.
		/// </summary>
		public bool IsTutorialStepComplete()
		{
			if (GetComponent<GameManager>() != null)
				return GetComponent<GameManager>().TutorialStepComplete();
			return true;
		}

		public int GetTutorialStep()
		{
			return _talnetroGameConnector.GetCurrentTutorialStep();
		}

		/// <summary>
		/// Shows the game canvas, which also gives the game focus, and then decides which intro UI
		/// to show.
		/// </summary>
		public void PlayGame()
		{
			ShowingGameCanvasLayer = true;
			ShowTutorialOrChallenge();
		}

		/// <summary>
		/// Later sessions just show the in-game UI. On the first session, the challenge is shown
		/// when CheckTutorial is false and the tutorial bar when it is true.
		/// </summary>
		public void ShowTutorialOrChallenge()
		{
			if (!_firstSessionSinceHome)
				ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);

			else if(!PlatformPanelManager.Instance.CheckTutorial())			
				PlatformPanelManager.Instance.ShowInGameChallenge();
			else			
				PlatformPanelManager.Instance.ShowInGameTutBar();
				
		}


		/// <summary>
		/// Shows the tutorial bar only when the panel manager's CheckTutorial returns true.
		/// </summary>
		public void LaunchGameTutorialBar()
		{
			if (PlatformPanelManager.Instance.CheckTutorial())
				PlatformPanelManager.Instance.ShowInGameTutBar();
		}

		public void LaunchGameChallenge()
		{
			PlatformPanelManager.Instance.ShowInGameChallenge();
		}

		/// <summary>
		/// Logs an analytics event with the game name before asking the ad mediator for the
		/// currency video.
		/// </summary>
		public void ShowVideoForGameCurrency()
		{
			Analytics.CustomEvent(
			  "WatchVideoForSpecialCurrency",
			  new Dictionary<string, object> {
				{ "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }
			});
			AdMediator.Instance.ShowSpecialGameCurrencyVideo();
		}

		/// <summary>
		/// Keeps one counter per level. For example, level 3 increments MiniGameLevel3Attempt,
		/// starting from 0.
		/// </summary>
		public void AddLevelAttempt(int currentLevel)
		{
			var levelKey = "MiniGameLevel" + currentLevel + "Attempt";
			PlayerPrefs.SetInt(levelKey, PlayerPrefs.GetInt(levelKey, 0) + 1);
		}

		/// <summary>
		/// Reports the attempt count for the completed level, then deletes the counters for levels
		/// 1 to MaxLevels. With a maximum of 5, all five counters restart, not only the completed
		/// one.
		/// </summary>
		public void SendLevelAttemptsForCompletedLevel(int completedLevel)
		{
			var levelKey = "MiniGameLevel" + completedLevel + "Attempt";
			var attempts = PlayerPrefs.GetInt(levelKey, 0);

			Analytics.CustomEvent("MiniGame_LevelComplete",
			new Dictionary<string, object> {						
			{ "Level", completedLevel },
			{ "Attempts", attempts }
			});

			for (int ii = 0; ii < _maxLevels.GetDecryptedInt; ii++)
			{
				if (PlayerPrefs.HasKey("MiniGameLevel" + (ii + 1) + "Attempt"))
					PlayerPrefs.DeleteKey("MiniGameLevel" + (ii + 1) + "Attempt");
			}
		}

		public void ShowInGameInterstitial()
		{
			AdMediator.Instance.ShowInGameInterstitial();
		}

		/// <summary>
		/// Runs when the ad mediator reports that the in-game interstitial has finished, and hands
		/// control back to GameManager.
		/// </summary>
		public void OnInGameInterstitialFinished()
		{
			if (GetComponent<GameManager>() != null)
				GetComponent<GameManager>().ActionAfterInGameInterstitial();
		}



		/// <summary>
		/// Set from MiniGameProperties in both Awake and OnEnable.
		/// </summary>
		protected EncryptedGameVariable _maxLevels = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		/// <summary>
		/// True only between StartGame and the next restart, quit, level change or game over.
		/// </summary>
		protected bool _firstSessionSinceHome ;
		protected bool _showingGameCanvasLayer;

		/// <summary>
		/// Write-only. Each assignment is also pushed to the panel manager as GameIsTheFocus, so
		/// the two values stay in step.
		/// </summary>
		public bool ShowingGameCanvasLayer
		{
			set
			{
				_showingGameCanvasLayer = value;

				PlatformPanelManager.Instance.GameIsTheFocus = _showingGameCanvasLayer;
			}
		}

		public int MaxLevels { get { return _maxLevels.GetDecryptedInt;
			} }

		protected GameObject _middleCanvas;
		protected Gameover _gameover;
		protected GameObject _title;
	}
}


/// <summary>
/// helper classes
/// </summary>

namespace LanlaTix
{
	/// <summary>
	/// Plain record. The constructor defaults are empty strings, 0 flags and a group of -1.
	/// </summary>
	public struct User
	{		
		public string guestId;
		public string userId;
		public int policyAccepted;
		public int tutorialviewed;
		public string token;
		public int group;

		public User(string guestId = "", string userId = "", int policyAccepted = 0, int tutorialviewed = 0, string token = "", int group = -1)
		{
			this.guestId = guestId;
			this.userId = userId;
			this.policyAccepted = policyAccepted;
			this.tutorialviewed = tutorialviewed;
			this.token = token;
			this.group = group;
		}
	}

	/// <summary>
	/// Plain record filled field by field from the constructor parameters.
	/// </summary>
	public struct UserInfo
	{
		public string charity;
		public string level;
		public string userId;
		public string lastName;
		public bool gender;
		public string city;
		public string province;
		public string profileImage;
		public string birthDate;
		public string birthDateType;
		public string fbId;
		public string email;
		public string alternativeEmail;
		public int currentBooster;
		public long lifetimeCredit;
		public string dailyDealResetTime;
		public bool tutorialViewed;
		public bool dailyDealViewed;
		public long minLevel;
		public long maxLevel;
		public string lastLogin;
		public string nameLastName;
		public bool drawViewed;
		public bool refUsed;
		public long lastDrawCredit;
		public long currentCredit;
		public long bankCredit;
		public string created;
		public string lastUpdate;
		public string refCode;
		public int status;
		public string name;
		public string country;
		public string cashEmail;
		public float cashBalance;
		public float cashConAmt;
		public long cashConTkt;
		public float cashedoutBalance;
		public float pendingBalance;

		/// <summary>
		/// The defaults include -1 for the booster and lifetime credit, long.MaxValue for maxLevel,
		/// 0.1 for cashConAmt and 10000 for cashConTkt.
		/// </summary>
		public UserInfo (string charity = "", string level = "", string userId = "", string lastName = "", bool gender = false, string city = "", string province = "", string profileImage = "", string birthDate = "", string birthDateType = "", string fbId = "", string email = "", string alternativeEmail = "", int currentBooster = -1, long lifetimeCredit = -1, string dailyDealResetTime = "", bool tutorialViewed = true, bool dailyDealViewed = true, long minLevel = 0, long maxLevel = long.MaxValue, string lastLogin = "", string nameLastName = "", bool drawViewed = true, bool refUsed = true, long lastDrawCredit = 0, long currentCredit = 0, long bankCredit = 0, string created = "", string lastUpdate = "", string refCode = "", int status = -1, string name = "", string country = "", string cashEmail = "", float cashBalance = 0f, float cashConAmt = 0.1f, long cashConTkt = 10000, float cashedoutBalance = 0f, float pendingBalance = 0f) {
			this.charity = charity;
			this.level = level;
			this.userId = userId;
			this.lastName = lastName;
			this.gender = gender;
			this.city = city;
			this.province = province;
			this.profileImage = profileImage;
			this.birthDate = birthDate;
			this.birthDateType = birthDateType;
			this.fbId = fbId;
			this.email = email;
			this.alternativeEmail = alternativeEmail;
			this.currentBooster = currentBooster;
			this.lifetimeCredit = lifetimeCredit;
			this.dailyDealResetTime = dailyDealResetTime;
			this.tutorialViewed = tutorialViewed;
			this.dailyDealViewed = dailyDealViewed;
			this.minLevel = minLevel;
			this.maxLevel = maxLevel;
			this.lastLogin = lastLogin;
			this.nameLastName = nameLastName;
			this.drawViewed = drawViewed;
			this.refUsed = refUsed;
			this.lastDrawCredit = lastDrawCredit;
			this.currentCredit = currentCredit;
			this.bankCredit = bankCredit;
			this.created = created;
			this.lastUpdate = lastUpdate;
			this.refCode = refCode;
			this.status = status;
			this.name = name;
			this.country = country;
			this.cashEmail = cashEmail;
			this.cashBalance = cashBalance;
			this.cashConAmt = cashConAmt;
			this.cashConTkt = cashConTkt;
			this.cashedoutBalance = cashedoutBalance;
			this.pendingBalance = pendingBalance;
		}

		/// <summary>
		/// True when userId is not empty. A value made with default or with new UserInfo() has a
		/// null userId, which also passes this check.
		/// </summary>
		public bool IsAvaliable() {
			return userId != string.Empty;
		}
	}

	public struct UserRefInfo
	{
		public string created;
		public string lastUpdate;
		public string userId;
		public string refCode;
		public string personalRefCode;
		public long howManyTickets;
		public long howManyPeople;

		public UserRefInfo(string created = "", string lastUpdate = "", string userId = "", string refCode = "", string personalRefCode = "", long howManyTickets = -1, long howManyPeople = -1) {
			this.created = created;
			this.lastUpdate = lastUpdate;
			this.userId = userId;
			this.refCode = refCode;
			this.personalRefCode = personalRefCode;
			this.howManyTickets = howManyTickets;
			this.howManyPeople = howManyPeople;
		}

		/// <summary>
		/// Both referral codes must be non-empty. The constructor defaults leave both empty, so a
		/// default-built record returns false.
		/// </summary>
		public bool IsAvaliable() {
			return refCode != string.Empty && personalRefCode != string.Empty;
		}
	}

	public struct UserDailyInfo
	{
		public string created;
		public string lastUpdate;
		public string userId;
		public bool dailyUsed;
		public int weeklyMultiplier;
		public int daysFromPreviousBonusUse;

		public UserDailyInfo(string created = "", string lastUpdate = "", string userId = "", bool dailyUsed = true, int weeklyMultiplier = -1, int daysFromPreviousBonusUse = -1) {
			this.created = created;
			this.lastUpdate = lastUpdate;
			this.userId = userId;
			this.dailyUsed = dailyUsed;
			this.weeklyMultiplier = weeklyMultiplier;
			this.daysFromPreviousBonusUse = daysFromPreviousBonusUse;
		}

		public bool IsAvaliable() {
			// Requires a user id and both numeric fields changed from their -1 constructor
			// defaults.
			return userId != string.Empty && weeklyMultiplier != -1 && daysFromPreviousBonusUse != -1;
		}
	}

	/// <summary>
	/// The constructor defaults are false and -1 for both totals.
	/// </summary>
	public struct CharityStatus
	{
		public bool status;
		public int totalP;
		public int totalR;

		public CharityStatus(bool status = false, int totalP = -1, int totalR = -1) {
			this.status = status;
			this.totalP = totalP;
			this.totalR = totalR;
		}
	}

	public struct GameEvent 
	{
		public string description;
		public long credit;
		public string created;
		public string lastUpdate;
		public string name;

		private string _eventId;
		/// <summary>
		/// The setter replaces null with "-1". The constructor writes the backing field directly,
		/// so a null passed there is kept as null.
		/// </summary>
		public string eventId { get { return _eventId; } set { if (value != null) _eventId = value; else _eventId = "-1"; } }

		public GameEvent (string description = "", long credit = -1, string created = "", string lastUpdate = "", string eventId = "-1", string name = "") {
			this.description = description;
			this.credit = credit;
			this.created = created;
			this.lastUpdate = lastUpdate;
			this.name = name;
			_eventId = eventId;
		}
	}

}
