using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
    /// <summary>
    /// The game-over panel: shows the round's score and sends its four buttons to the mini game
    /// through Scene's events.
    /// </summary>
    public class Gameover : MonoBehaviour
    {
        // Parent of the game's title prefab (TalnetroMiniGameManager places it here).
        public Transform header;
        public Text scoreText;

        private int _score;
        private int _challengeScore;

        public int score
        {
            get { return _score; }
        }

        public int challengeScore
        {
            get { return _challengeScore; }
        }

        public void Show(int score, int challengeScore)
        {
            _score = score;
            _challengeScore = challengeScore;
            if (scoreText != null)
                scoreText.text = Conversion.AddCommas(score);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #region Buttons
        public void NextLevel()
        {
            CloseForNextRound();
            Scene.NextLevel();
        }

        public void RetryLevel()
        {
            CloseForNextRound();
            Scene.RetryLevel();
        }

        public void LevelList()
        {
            CloseForNextRound();
            Scene.LevelList();
        }

        /// <summary>
        /// Ends the game: the mini game quits, then the platform goes back to the game selection.
        /// </summary>
        public void QuitGame()
        {
            Hide();
            Scene.QuitGame();
            PlatformPanelManager.Instance.QuitGame();
            PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
        }
        #endregion

        private void CloseForNextRound()
        {
            Hide();
            PlatformPanelManager.Instance.GameIsAlreadyOver = false;
        }
    }
}
