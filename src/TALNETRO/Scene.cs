namespace TALNETRO
{
    /// <summary>
    /// The events the platform raises at the mini game. TalnetroGameConnector copies the game's
    /// handlers into them; the platform's own classes raise them.
    /// </summary>
    public class Scene
    {
        public delegate void OnRestart();
        public delegate void OnPause(bool isPause);
        public delegate void OnStartGame();
        public delegate void OnQuitGame();
        public delegate void OnLevelList();
        public delegate void OnRetryLevel();
        public delegate void OnNextLevel();

        public static event OnRestart onRestart;
        public static event OnPause onPause;
        public static event OnStartGame onStartGame;
        public static event OnQuitGame onQuitGame;
        public static event OnLevelList onLevelList;
        public static event OnRetryLevel onRetryLevel;
        public static event OnNextLevel onNextLevel;

        // Raised by the in-game UI's restart button.
        internal static void Restart()
        {
            if (onRestart != null)
                onRestart();
        }

        // Raised by the in-game UI's pause (true) and resume (false) buttons.
        internal static void Pause(bool isPause)
        {
            if (onPause != null)
                onPause(isPause);
        }

        // Raised when the platform switches to the game scene.
        internal static void StartGame()
        {
            if (onStartGame != null)
                onStartGame();
        }

        // Raised by the game-over panel's buttons.
        internal static void QuitGame()
        {
            if (onQuitGame != null)
                onQuitGame();
        }

        internal static void LevelList()
        {
            if (onLevelList != null)
                onLevelList();
        }

        internal static void RetryLevel()
        {
            if (onRetryLevel != null)
                onRetryLevel();
        }

        internal static void NextLevel()
        {
            if (onNextLevel != null)
                onNextLevel();
        }
    }
}
