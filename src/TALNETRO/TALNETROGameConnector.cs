/*
 * Serves as the persistent bridge between a mini game and the platform: games call it to report
 * game over, queue ticket events, query tutorial state and ask whether the game or the main menu
 * owns input. Static events hold the game's handlers for restart, pause, start, quit, level list,
 * retry and next level; SetDelegates adds them to the matching Scene events and RemoveDelegates
 * takes them off. The singleton is found or created on first access and survives scene loads.
 */
using UnityEngine;

namespace TALNETRO
{
    public class TalnetroGameConnector : MonoBehaviour
    {
        private TALNETRO.MiniGame.GameManager _miniGameManager;

        public TALNETRO.MiniGame.GameManager MiniGameManager
        {
            get
            {
                return _miniGameManager;
            }
            set
            {
                _miniGameManager = value;
            }
        }

        private static TalnetroGameConnector instance;

        // Expose this class in a static way
        public static TalnetroGameConnector Instance
        {
            get
            {
                // Reuses an instance already in the scene; otherwise creates one, whose Awake
                // marks it to survive scene loads.
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(TalnetroGameConnector)) as TalnetroGameConnector;
                    if (instance == null)
                    {
                        instance = new GameObject("TalnetroGameConnector").AddComponent<TalnetroGameConnector>();
                    }
                }
                return instance;
            }
        }

        void Awake()
        {
            // Make the game never to be destroy
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// SetDelegates copies the handlers these static events hold at the moment it runs, so
        /// handlers must be attached here before that call to reach Scene.
        /// </summary>
        public static event Scene.OnRestart _onRestart;
		public static event Scene.OnPause _onPause;
		public static event Scene.OnStartGame _onStartGame;
		public static event Scene.OnQuitGame _onQuitGame;
		public static event Scene.OnLevelList _onLevelList;
		public static event Scene.OnRetryLevel _onRetryLevel;
		public static event Scene.OnNextLevel _onNextLevel;

        /// <summary>
        /// Set the Arcade delegates.
        /// </summary>
        public void SetDelegates()
        {
			Scene.onRestart += _onRestart;
			Scene.onPause += _onPause;
			Scene.onStartGame += _onStartGame;
			Scene.onQuitGame += _onQuitGame;
			Scene.onLevelList += _onLevelList;
			Scene.onRetryLevel += _onRetryLevel;
			Scene.onNextLevel += _onNextLevel;
        }

        /// <summary>
        /// The four passed handlers are added directly, while level list, retry and next level
        /// still come from the static events.
        /// </summary>
        public void SetDelegates(Scene.OnStartGame onStartGame, Scene.OnRestart onRestart, Scene.OnPause onPause, Scene.OnQuitGame onQuitGame)
        {
			Scene.onRestart += onRestart;
			Scene.onPause += onPause;
			Scene.onStartGame += onStartGame;
			Scene.onQuitGame += onQuitGame;
			Scene.onLevelList += _onLevelList;
			Scene.onRetryLevel += _onRetryLevel;
			Scene.onNextLevel += _onNextLevel;
        }

        /// <summary>
        /// Removes the Arcade delegates.
        /// </summary>
        public void RemoveDelegates()
        {
			// Removal matches delegates by value, so it takes off exactly what SetDelegates added
			// only while the static events hold the same handlers as then.
			Scene.onRestart -= _onRestart;
			Scene.onPause -= _onPause;
			Scene.onStartGame -= _onStartGame;
			Scene.onQuitGame -= _onQuitGame;
			Scene.onLevelList -= _onLevelList;
			Scene.onRetryLevel -= _onRetryLevel;
			Scene.onNextLevel -= _onNextLevel;
        }


        #region Scene management
        // Switch between scenes
        // Game => TalnetroGameConnector
        public void TransitionToGameOver(EncryptedGameVariable encryptedScore, int challengeScore = 0)
        {
            PlatformPanelManager.Instance.GameOver(encryptedScore, challengeScore);
        }

        // Deal with the tutorial stuff
        public bool CheckForTutorial()
        {
            // A tutorial counts as in progress only past step 0; CheckForFirstTutorial covers step
            // 0 itself.
            if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep > 0)
            {
                return true;
            }
            return false;
        }

        public bool CheckForFirstTutorial() {
            if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep == 0) {
                return true;
            }
            return false;
        }

        public bool IsTutorialReady() {
            if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.IsTutorialReady()) {
                return true;
            }
            return false;
        }

        //Pause the game 
        public bool Paused = true;
        // Display a small tutorial
        public void ShowInGameTutorial()
        {
            PlatformPanelManager.Instance.ShowInGameTutorial(false);
        }

        // Is your tutorial step is done
        public void FinishedStepTutorial()
        {
            PlatformPanelManager.Instance.FinishedStepTutorial(true);
        }


        // Add event(s) to the score manager
        public void AddEventToScore(string eventId, bool addFakeTickets = false)
        {
            ScoreManager.Instance.QueueGameTickets(eventId, addFakeTickets, false);
        }
        public void AddEventToScoreWithPosition(string eventId, Vector3 startPos, bool addFakeTickets = false)
        {
            ScoreManager.Instance.QueueGameTickets(eventId, startPos, addFakeTickets, false);
        }

        // Interaction control with game
        public bool GameHasPriority()
        {
            // Some game stuff blocking it?
            if (ForegroundManager.Instance.isPopupShow)
                return false;

            // An open popup wins over the game even in the game scene, as checked just above.
            if (PlatformPanelManager.Instance.currentScene == SCENE.GAME)
            {
                return true;
            }
            return false;
        }

        public bool MainMenuHasPriority()
        {
            // Main menu input needs both the registered game UI object active in the hierarchy and
            // the main scene current.
            if (PlatformPanelManager.Instance.GameUIScene.activeInHierarchy &&
                PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
            {
                return true;
            }
            return false;
        }

        // No interaction with the user when showing tutorial
        public bool InteractionAllowed()
        {
            // Paused starts true, so input stays blocked until a caller clears it. Example: at
            // tutorial step 0 with the challenge or tutorial bar showing the result is false; at a
            // middle step with either shown it is true.
            if (Paused)
                return false;

            if (PlatformPanelManager.Instance.tutorialStep == 0)
            {
                if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
                {
                    return false;
                }
            }

            // No interaction with user when showing final tutorial text
            if (PlatformPanelManager.Instance.tutorialStep >= PlatformPanelManager.Instance.maxTutorialStep)
            {
                // Also blocks input at or past maxTutorialStep while the final tutorial text is
                // up.
                if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Returns -1 when neither the challenge nor the tutorial bar is shown, so callers can tell
		/// that no step is on screen.
		/// </summary>
		public int GetCurrentTutorialStep() {
			if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar) {
				return PlatformPanelManager.Instance.tutorialStep;
			}
			return -1;
		}
        #endregion
    }
}
