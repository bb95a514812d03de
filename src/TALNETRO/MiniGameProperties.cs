/*
 * Keeps the mini game's configuration and achievement state as one persistent object for the whole
 * app. On Awake it restores a save counter from PlayerPrefs, reads the MiniGameData JSON text
 * asset from Resources with Json.NET, and subscribes to the network's high score or achievement
 * callbacks depending on the config flags. The accessor methods return config fields or fixed
 * defaults. GetGameAchievements requests stored achievements, whose reply lands in
 * _achievementOnDB through those callbacks, and SaveGameAchievements compares new data with that
 * cached string before deciding to upload.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    public class MiniGameProperties : MonoBehaviour
    {
        // Static reference
        private static MiniGameProperties _instance;

        // Resource data in Json format
        private MiniGameData _exclusiveMiniGameData;

        // Mini game achievements
        private string _achievementOnDB = string.Empty;
        /// <summary>
        /// Counts non-empty SaveGameAchievements calls since the last counter reset; written to
        /// PlayerPrefs so the count survives restarts.
        /// </summary>
        private int _saveCount = 0;
        /// <summary>
        /// With a limit of 2, an upload that isn't forced by an empty cache happens on every second
        /// qualifying call.
        /// </summary>
        private int MAX_SAVECOUNT = 2;

        //has game data been loaded yet
        private bool _dataLoaded;
        /// <summary>
        /// Kept here with a public setter so the value lives as long as this persistent object.
        /// </summary>
        private float _playingTimeSinceLastAd;

        // Static reference to this class
        public static MiniGameProperties Instance
        {
            get
            {
                // Lazily resolves the singleton: an instance already in the scene is reused,
                // otherwise a new GameObject with this component is created, and its Awake loads
                // the data.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(MiniGameProperties)) as MiniGameProperties;
                    if (_instance == null)
                    {
                        _instance = new GameObject("MiniGameProperties").AddComponent<MiniGameProperties>();
                    }
                }
                return _instance;
            }
        }


        // Expose the json data to outside world
        public MiniGameData ExclusiveMiniGameData
        {
            get
            {
                return _exclusiveMiniGameData;
            }
        }

        // Expose the serialized data
        public string AchievementData
        {
            get
            {
                return _achievementOnDB;
            }
        }

        public bool DataLoaded
        {
            get
            {
                return _dataLoaded;
            }
        }

        public float PlayingTimeSinceLastAd
        {
            get
            {
                return _playingTimeSinceLastAd;
            }
            set
            {
                _playingTimeSinceLastAd = value;
            }
        }

        private void Awake()
        {
            _achievementOnDB = string.Empty;
            // Restores the counter before any save so the every-second-save rhythm continues
            // across sessions.
            _saveCount = PlayerPrefs.GetInt("asck", 0);
            // Load json data from Resource
            LoadExclusiveGameData();
            if (_exclusiveMiniGameData.ToString() != string.Empty && _exclusiveMiniGameData.hasAchievements)
            {
                // Leaderboard achievements take precedence: when both flags are set only the high
                // score callbacks are hooked, matching GetGameAchievements, which also tries the
                // leaderboard request first.
                if (_exclusiveMiniGameData.leaderboardAchievements)
                {
                    NetworkCommunication.OnGetHighScoreSucceed += OnGetGameAchievementsSucceed;
                    NetworkCommunication.OnGetHighScoreFailed += OnGetGameAchievementsFailed;
                }
                else if (_exclusiveMiniGameData.uniqueAchievements)
                {
                    NetworkCommunication.OnGetAchievementSucceed += OnGetGameAchievementsSucceed;
                    NetworkCommunication.OnGetAchievementFailed += OnGetGameAchievementsFailed;
                }
            }

            // Mark this game object can't be destroyed across any scene
            DontDestroyOnLoad(this.gameObject);
        }

        // Load mini game data
        private void LoadExclusiveGameData()
        {
            TextAsset exclusiveGameData = Resources.Load<TextAsset>("MiniGameData");
            // When the asset is missing the data field keeps its default value, yet _dataLoaded is
            // still set, so DataLoaded means the load was attempted, not that data exists.
            if (exclusiveGameData != null)
            {
                _exclusiveMiniGameData = JsonConvert.DeserializeObject<MiniGameData>(exclusiveGameData.text);
            }
            _dataLoaded = true;
        }

        // IS THIS A CHALLENGE ONLY GAME?
        public bool HasLevels()
        {
            // The accessors below share one pattern: return the config field when the data's
            // string form is non-empty, else a fixed default of false, 0, an empty string or an
            // empty array.
            if (_exclusiveMiniGameData.ToString() != string.Empty)
            {
                return _exclusiveMiniGameData.hasLevels;
            }
            return false;
        }

        public bool HasAchievements()
        {
            if (_exclusiveMiniGameData.ToString() != string.Empty)
            {
                return _exclusiveMiniGameData.hasAchievements;
            }
            return false;
        }

        public string ChallengeType()
        {
            // Also returns empty when the field itself is null or empty, so this method never
            // hands back null.
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()) && !string.IsNullOrEmpty(_exclusiveMiniGameData.challengeType))
            {
                return _exclusiveMiniGameData.challengeType;
            }
            return string.Empty;
        }

        public string ChallengeItem()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()) && !string.IsNullOrEmpty(_exclusiveMiniGameData.challengeItem))
            {
                return _exclusiveMiniGameData.challengeItem;
            }
            return string.Empty;
        }

        public bool ChallengeIsAchievement()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.hasAchievements;
            }
            return false;
        }

        public int[] SpecialChallengeNums()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.specialChallengeNums;
            }
            return new int[0];
        }

        // USED BY LEVEL CONTROLLED GAMES ONLY
        public int MaxLevel()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.maxLevel;
            }
            return 0;
        }

        public string GameScene()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.gameScene;
            }
            return string.Empty;
        }

        public bool ShowOnlyInterstitials()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.interstitialOnly;
            }
            return false;
        }

        public int GetAdInterval()
        {
            if (!string.IsNullOrEmpty(_exclusiveMiniGameData.ToString()))
            {
                return _exclusiveMiniGameData.adInterval;
            }
            return 0;
        }

        // Deal with on achievements
        // Request achievements
        public void GetGameAchievements()
        {
            // The reply arrives later through the callbacks hooked in Awake; until then
            // AchievementData keeps its previous value.
            if (_exclusiveMiniGameData.ToString() != string.Empty && _exclusiveMiniGameData.hasAchievements)
            {
                if (_exclusiveMiniGameData.leaderboardAchievements)
                {
                    NetworkCommunication.Instance.GetUserScoreLB("GameWackyWarp");
                }
                else
                {
                    NetworkCommunication.Instance.GetUserAchievement("GameWackyWarp");
                }
            }
        }

        // Request achievements succeed
        public void OnGetGameAchievementsSucceed(string data)
        {
            _achievementOnDB = data;
        }

        public void OnGetGameAchievementsFailed()
        {
            // A failed fetch clears the cache, so the next differing save uploads at once.
            _achievementOnDB = string.Empty;
        }

        // Save new achievements
        public void SaveGameAchievements(string achievementData)
        {
            if (string.IsNullOrEmpty(achievementData))
                return;

            // The counter rises on every non-empty call, including unchanged data. Example:
            // counter at 1, a differing save raises it to 2, which reaches MAX_SAVECOUNT, resets
            // it to 0 and uploads; the next differing call only raises it to 1 and is skipped
            // unless the cache is empty.
            _saveCount++;
            if (_exclusiveMiniGameData.uniqueAchievements && achievementData != _achievementOnDB)
            {
                bool save = false;
                if (_saveCount >= MAX_SAVECOUNT)
                {
                    _saveCount = 0;
                    save = true;
                }

                // If original unlocked achievements is not available, override it
                if (string.IsNullOrEmpty(_achievementOnDB))
                {
                    save = true;
                }

                if (save)
                {
                    // Caching before the request means later identical data counts as already
                    // saved, whatever the network reply.
                    _achievementOnDB = achievementData;
                    NetworkCommunication.Instance.AddUserAchievement("GameWackyWarp", achievementData);
                }
            }

            // Save the save count locally
            PlayerPrefs.SetInt("asck", _saveCount);
        }
    }
}
