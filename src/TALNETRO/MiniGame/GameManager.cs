/*
 * Adapts the base mini-game manager to one game. It sets the score event name, turns off banner
 * ads, resets the score factor around enable, start and restart, and forwards start, quit, menu,
 * retry, next level and scene changes to WWGameManager after the base call. On game over it awards
 * tickets and score from LevelController and hands the star total and saved progress to End.
 * Progress is one digit of stars per unlocked level, kept in PlayerPrefs under a per-user key;
 * LoadData picks between it and _achievementDataStr and rebuilds the star totals.
 */
using UnityEngine;

namespace TALNETRO.MiniGame
{
	public class GameManager : TalnetroMiniGameManager
	{
		public WWGameManager WWGameManager;

        void Awake()
        {
			base.Awake();
            _pureScoreTicketEvent = "GameWackyWarp-ScoreEvent";
            _allowBannerAds = false;
        }

        void OnEnable()
        {
          _scoreEventFactor.EncryptedVariable = "1.0";
          base.OnEnable();
          // These are set again after base.OnEnable, so these values are the ones in force
          // whatever it assigns.
          _pureScoreTicketEvent = "GameWackyWarp-ScoreEvent";
          _allowBannerAds = false;
          _backgroundMusicPath = string.Empty;
        }
        void OnDisable()
        {
          _scoreEventFactor.EncryptedVariable = "1.0";
          base.OnDisable();
        }

        /// <summary>
        /// Only tutorial step 0 has a completion condition, taken from WWGameManager; every other
        /// step reports complete.
        /// </summary>
        public bool TutorialStepComplete()
        {
		  int current = _talnetroGameConnector.GetCurrentTutorialStep();
          if(current == 0) if(!WWGameManager.TutorialStepComplete) return false;
          return true;
        }
		public void MainMenuUpdateEffect()
        {
          
        }

        public void ForceGameFeaturesForTutorial()
        {

        }
        
        public void SetUpNextTutorialStep()
        {
			
        }

        public void StartTutorial()
        {
          
        }

        public void GameUpdate()
        {
          if (InteractionAllowed())
          {
            
          }
        }

        public void TutorialCompletedSuccessfully()
        {
        }

        public override void PauseGame(bool isPause)
        {
          base.PauseGame(isPause);
        }

        public override void StartGame()
        {
          _scoreEventFactor.EncryptedVariable = "1.0";
          base.StartGame();
          // Progress is loaded before WWGameManager starts, so levels and stars are in place for
          // either the tutorial or the game.
          LoadData();
          if (!PlatformPanelManager.Instance.IsTutorialComplete())
          {
              WWGameManager.StartTutorial();
          }
          else
          {
              WWGameManager.StartGame();   
          }         
        }

        public override void RestartGame()
        {
          _scoreEventFactor.EncryptedVariable = "1.0";
          base.RestartGame();
        }

        public override void QuitGame()
        {
          base.QuitGame();
            WWGameManager.QuitGame();
        }

        public override void ShowLevelMenu()
        {
          base.ShowLevelMenu();
            WWGameManager.ShowLevelMenu();
        }

        public override void RetryLevel()
        {
          base.RetryLevel();
            WWGameManager.ResetLevel();
        }

        public override void NextLevel()
        {
          base.NextLevel();
            WWGameManager.NextLevel();
        }

        public override void ForceGameSelectionScene()
        {
          base.ForceGameSelectionScene();
            WWGameManager.ForceGameSelectionScene();
        }

        public override void GameOver()
        {
            // Once _gameOver is set, a repeated GameOver skips the awards. The score added is
            // total stars plus platinum stars.
            if (!_gameOver)
            {
                AwardScoreTickets(LevelController.Score.GetDecryptedInt);
                IncreaseScore(LevelController.TotalStars.GetDecryptedInt + LevelController.PlatinumStars.GetDecryptedInt);
            }
            base.GameOver();
            // SaveData is evaluated as an argument, so progress is written before the End
            // coroutine starts.
            StartCoroutine (End (LevelController.TotalStars.GetDecryptedInt + LevelController.PlatinumStars.GetDecryptedInt, SaveData()));
        }

        public void GameOverCleanUp()
        {
          
        }

        public void IncreaseScore(int value = 1, Vector3 tilePosition = new Vector3())
        {
          base.IncreaseScore(value);
        }

        public void AwardTickets(int points = 0, Vector3 pos = new Vector3())
        {
          AwardTicketEvent("GameWackyWarp-TicketEvent",
            pos, true);
        }
        
        public void CharacterChanged()
        {
			_currentCharacterIndex = (int)PlayerProfile.currentCharacter;
			WWGameManager.CurrentCharacterIndex = _currentCharacterIndex;
        }

        public void AwardSpecialCurrency()
        {

        }

        public void ActionAfterInGameInterstitial()
        {
          
        }        

        /// <summary>
        /// Each user id gets its own key; for example, id 42 reads and writes wwsd_42.
        /// </summary>
        public string GetSaveKey()
        {
			string userid = PlayerPrefs.GetString("BigTimeUserID");
			return string.Format("wwsd_{0}", userid);
        }

		/// <summary>
		/// Writes one character per unlocked level, the NumStars digit for that level. With
		/// UnlockLevel 3 and stars 3, 4 and 1, the string is 341.
		/// </summary>
		private string SaveData()
		{
			string saveddata = string.Empty;
			for (int i = 0; i < LevelController.UnlockLevel; i++) {
				saveddata += LevelController.NumStars [i].ToString ();
			}
			PlayerPrefs.SetString (GetSaveKey(), saveddata);
			return saveddata;
		}

		/// <summary>
		/// Chooses a source by the sum of its star digits: the achievement string wins only if its
		/// sum is larger, and ties keep the local data. Each branch sets UnlockLevel to the string
		/// length and fills 100 NumStars slots, zeroing the rest. TotalStars caps each level at 3
		/// and PlatinumStars counts levels above 3, so 341 gives 7 and 1.
		/// </summary>
		private void LoadData()
		{
			string datastr = PlayerPrefs.GetString (GetSaveKey(), string.Empty);
			LevelController.NumStars = new int[100];
			if (!string.IsNullOrEmpty(_achievementDataStr) && !string.IsNullOrEmpty(datastr)) {
				int achievementsum = 0;
				int datastrsum = 0;
				for (int i = 0; i < _achievementDataStr.Length; i++) {
					achievementsum += int.Parse (_achievementDataStr.Substring (i, 1));
				}
				for (int i = 0; i < datastr.Length; i++) {
					datastrsum += int.Parse (datastr.Substring (i, 1));
				}
				// When the achievement data wins, it is also saved locally, so the next load
				// compares against it.
				if (datastrsum < achievementsum) {
					LevelController.UnlockLevel = _achievementDataStr.Length;
					int totalstar = 0;
					int platinumstars = 0;
					for (int i = 0; i < 100; i++) {
						if (i < _achievementDataStr.Length) {
							int star = int.Parse (_achievementDataStr.Substring (i, 1));
							LevelController.NumStars [i] = star;
							totalstar += Mathf.Min (star, 3);
							if (star > 3)
								platinumstars++;
						} else {
							LevelController.NumStars [i] = 0;
						}
					}
					LevelController.TotalStars.EncryptedVariable = totalstar.ToString ();
					LevelController.PlatinumStars.EncryptedVariable = platinumstars.ToString ();
					SaveData ();
				} else {
					LevelController.UnlockLevel = datastr.Length;
					int totalstar = 0;
					int platinumstars = 0;
					for (int i = 0; i < 100; i++) {
						if (i < datastr.Length) {
							int star = int.Parse (datastr.Substring (i, 1));
							LevelController.NumStars [i] = star;
							totalstar += Mathf.Min (star, 3);
							if (star > 3)
								platinumstars++;
						} else {
							LevelController.NumStars [i] = 0;
						}
					}
					LevelController.TotalStars.EncryptedVariable = totalstar.ToString ();
					LevelController.PlatinumStars.EncryptedVariable = platinumstars.ToString ();
				}
			} else if (!string.IsNullOrEmpty(_achievementDataStr)) {
				LevelController.UnlockLevel = _achievementDataStr.Length;
				int totalstar = 0;
				int platinumstars = 0;
				for (int i = 0; i < 100; i++) {
					if (i < _achievementDataStr.Length) {
						int star = int.Parse (_achievementDataStr.Substring (i, 1));
						LevelController.NumStars [i] = star;
						totalstar += Mathf.Min (star, 3);
						if (star > 3)
							platinumstars++;
					} else {
						LevelController.NumStars [i] = 0;
					}
				}
				LevelController.TotalStars.EncryptedVariable = totalstar.ToString ();
				LevelController.PlatinumStars.EncryptedVariable = platinumstars.ToString ();
				SaveData ();
			} else if (!string.IsNullOrEmpty(datastr)) {
				LevelController.UnlockLevel = datastr.Length;
				int totalstar = 0;
				int platinumstars = 0;
				for (int i = 0; i < 100; i++) {
					if (i < datastr.Length) {
						int star = int.Parse (datastr.Substring (i, 1));
						LevelController.NumStars [i] = star;
						totalstar += Mathf.Min (star, 3);
						if (star > 3)
							platinumstars++;
					} else {
						LevelController.NumStars [i] = 0;
					}
				}
				LevelController.TotalStars.EncryptedVariable = totalstar.ToString ();
				LevelController.PlatinumStars.EncryptedVariable = platinumstars.ToString ();
			} else {
				LevelController.UnlockLevel = 1;
				LevelController.TotalStars.EncryptedVariable = "0";
				LevelController.PlatinumStars.EncryptedVariable = "0";
				for (int i = 0; i < 100; i++) {
					LevelController.NumStars [i] = 0;
				}
				SaveData ();
			}
		}
	}
}
