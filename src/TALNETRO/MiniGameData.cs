namespace TALNETRO
{
    /// <summary>
    /// This mini game's settings, read from Resources/MiniGameData (JSON).
    /// </summary>
    public class MiniGameData
    {
        public bool hasLevels;
        public int maxLevel;
        public bool hasAchievements;
        public bool leaderboardAchievements;
        public bool uniqueAchievements;
        public bool interstitialOnly;
        public int adInterval;
        public string challengeType;
        public string challengeItem;
        public int[] specialChallengeNums;
        // The name of the scene holding the game's GameManager; empty spawns Prefab/MiniGame.
        public string gameScene;
    }
}
