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

        public void Show(int score)
        {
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
            Hide();
            Scene.NextLevel();
        }

        public void RetryLevel()
        {
            Hide();
            Scene.RetryLevel();
        }

        public void LevelList()
        {
            Hide();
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
    }
}
