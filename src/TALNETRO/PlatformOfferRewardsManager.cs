/*
 * Keeps a persisted set of reward ids the player has already claimed and runs a one-time app bonus
 * that adds Constants.APP_BONUS_CREDIT draw points. The ids live in an int list that is written
 * encrypted to PlayerPrefs under "BT_RGTickets" after every update, and read back by
 * loadReceivedTicketsForGames. The bonus flow starts in CallForCurrentAppRewardCredit, which asks
 * NetworkCommunication to add the credit. The success event then records OPEN_WACKYWARP and pays
 * the points, and once that id is stored the bonus queries report nothing left to claim. Awake
 * also caches the text of the "FreeStuffOffers" resource.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace TALNETRO
{
    public class PlatformOfferRewardsManager : MonoBehaviour
    {
        /// <summary>
        /// Values are stored as plain ints in the received list and in the saved comma string, so
        /// renumbering an entry changes which saved claims it matches.
        /// </summary>
        public enum REWARDTYPE
        {
            NONE = 0,
            OPEN_BIGTIME = 1,
            OPEN_DOUBLEDOUBLE = 2,
            OPEN_TOWERINGTILES = 3,
            OPEN_OCTAGLOW = 4,
            OPEN_MOREGAMES = 5,
            OPEN_BLISSFUL = 6,
            OPEN_COUNTERQUEST = 7,
            OPEN_JAZZBALL = 8,
            OPEN_BRAINBATTLE = 9,
            OPEN_MANNEQUIN = 10,
            OPEN_SABERSLASH = 11,
            OPEN_SOLITAIRE =12,
            OPEN_HEXAGLOW = 13,
            OPEN_FREECELL = 14,
            OPEN_SUDOKU = 15,
            OPEN_BUBBLEBLAST = 16,
            OPEN_GEMDROP = 17,
            OPEN_JUICYJELLY = 18,
            OPEN_TUNNELVISION = 19,
            OPEN_TOYTOWN = 20,
            OPEN_COSMICJUMP = 21,
            OPEN_WORDSWORDSWORDS = 22,
            OPEN_WACKYWARP = 23,
            OPEN_PUZZLEBALL = 24,

            TOTAL = 25,
		};

        static PlatformOfferRewardsManager _instance;
        /// <summary>
        /// Lazily finds a scene instance or creates a new GameObject to host one; Awake then marks
        /// it DontDestroyOnLoad so the same object survives scene changes.
        /// </summary>
        public static PlatformOfferRewardsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(PlatformOfferRewardsManager)) as PlatformOfferRewardsManager;
                    if (_instance == null)
                    {
                        GameObject go = new GameObject("PlatformOfferRewardsManager");
                        _instance = go.AddComponent<PlatformOfferRewardsManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stays empty when the "FreeStuffOffers" TextAsset is not found in Resources.
        /// </summary>
        private string _freeStuffOffersData = string.Empty;
        public string freeStuffOffersData { get { return _freeStuffOffersData; } }

        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);

            // Removes this key on every launch, so any value stored under it never carries over
            // between runs.
            PlayerPrefs.DeleteKey("BT_RewardedR");

            // These handlers are removed in OnDisable; keeping the two in pairs stops a disabled
            // manager from still receiving credit results.
            NetworkCommunication.OnAddedAppBonusCreditSucceed += OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed += OnAddedAppBonusCreditFailed;

            TextAsset freeStuffOffers = Resources.Load<TextAsset>("FreeStuffOffers");
            if (freeStuffOffers != null)
            {
                _freeStuffOffersData = freeStuffOffers.text;
            }
        }

        void OnDisable()
        {
            NetworkCommunication.OnAddedAppBonusCreditSucceed -= OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed -= OnAddedAppBonusCreditFailed;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by the caller alter the saved
        /// state on the next save.
        /// </summary>
        public List<int> getReceivedTicketList()
        {
            return _receivedTicketList;
        }

        /// <summary>
        /// Joins the ids in insertion order with commas, e.g. ids 3 and 23 give "3,23"; an empty
        /// list gives an empty string.
        /// </summary>
        public string getReceivedTicketListsString()
        {
            string concat = string.Empty;
            for (int i = 0; i < _receivedTicketList.Count; i++)
            {
                if (i != 0)
                {
                    concat += "," + _receivedTicketList[i] + string.Empty;
                }
                else
                {
                    concat += string.Empty + _receivedTicketList[i] + string.Empty;
                }
            }
            return concat;
        }

        /// <summary>
        /// int.Parse throws on non-numeric text. Id 5 (OPEN_MOREGAMES) is never recorded and
        /// returns before saving; an id already present returns false. In every other case the list
        /// is saved.
        /// </summary>
        public bool updateReceivedTickets(string appReward)
        {
            bool newReward = false;
            int tempval = int.Parse(appReward);
            if (tempval == (int)REWARDTYPE.OPEN_MOREGAMES)
            {
                return false;
            }
            else
            {
                if (!_receivedTicketList.Contains(tempval))
                {
                    _receivedTicketList.Add(tempval);
                    newReward = true;
                }
            }

            saveReceivedTicketsForGames();

            return newReward;
        }
            
        /// <summary>
        /// Holds claimed reward ids with no duplicates, because updateReceivedTickets checks
        /// Contains before adding.
        /// </summary>
        List<int> _receivedTicketList = new List<int>();
        void saveReceivedTicketsForGames()
        {
            string encryptedText = Encryption.Encrypt("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>", getReceivedTicketListsString());
            PlayerPrefs.SetString("BT_RGTickets", encryptedText);
        }

        /// <summary>
        /// Not called from Awake, so the list stays empty until this runs. Each entry goes through
        /// updateReceivedTickets, which drops duplicates and id 5 and saves the list again after
        /// each one.
        /// </summary>
        public void loadReceivedTicketsForGames()
        {
            string encryptedText = PlayerPrefs.GetString("BT_RGTickets", string.Empty);
            if (encryptedText != string.Empty)
            {
                string originalText = Encryption.Decrypt("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>", encryptedText);
                string[] result = originalText.Split(',');
                if (result.Length > 0)
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        updateReceivedTickets(result[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 as a sentinel when the bonus was already claimed or the device is offline,
        /// otherwise the configured credit amount.
        /// </summary>
        public long GetReward()
        {
            int rewardType = (int)REWARDTYPE.OPEN_WACKYWARP;

            if (_receivedTicketList.Contains(rewardType))
            {
                return -1L;
            }
            else if (!NetworkCommunication.Instance.isOnline)
            {
                return -1L;
            }
            else
            {
                return Constants.APP_BONUS_CREDIT;
            }
        }
            
        /// <summary>
        /// Returns false when the id was already claimed, and for OPEN_BIGTIME when not on a
        /// single-game platform; every other case ends in true.
        /// </summary>
        public bool IsRewardAvailable(REWARDTYPE rewardType)
        {
            int rewardID = (int)rewardType;
            if (_receivedTicketList.Contains(rewardID))
            {
                return false;
            }

            if (!ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                if (rewardType == REWARDTYPE.OPEN_BIGTIME)
                {
                    return false;
                }
            }
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                if (rewardType == REWARDTYPE.OPEN_BIGTIME || rewardType == REWARDTYPE.OPEN_MOREGAMES)
                {
                    return true;
                }
            }

            return true;
        }
            
        /// <summary>
        /// Does nothing offline. When GetBonusEventID is empty, the id is marked as claimed locally
        /// through AddRewardToUserData without any points being added.
        /// </summary>
        public void CallForCurrentAppRewardCredit()
        {
            if (NetworkCommunication.Instance.isOnline)
            {
                string bonusEventID = GetBonusEventID();
                if (bonusEventID != string.Empty)
                {
                    // The first argument "Bonus" is the name OnAddedAppBonusCreditSucceed checks
                    // for before awarding, so the two must match.
                    NetworkCommunication.Instance.AddAppBonusCredit("Bonus", bonusEventID, 1L, GetBonusEventCode());
                }
                else
                {
                    AddRewardToUserData();
                }
            }
        }

        /// <summary>
        /// Uses the same claimed-or-offline test as GetReward and GetBonusEventCode, so all three
        /// switch off together.
        /// </summary>
        public string GetBonusEventID()
        {
            int rewardType = (int)REWARDTYPE.OPEN_WACKYWARP;
            if (_receivedTicketList.Contains(rewardType) || !NetworkCommunication.Instance.isOnline)
            {
                return string.Empty;
            }
            return "user_bonus_sp22";
        }

        public string GetBonusEventCode()
        {
            int rewardType = (int)REWARDTYPE.OPEN_WACKYWARP;
            if (_receivedTicketList.Contains(rewardType) || !NetworkCommunication.Instance.isOnline)
            {
                return string.Empty;
            }
            return "sp22";
        }

        private void CallForCurrentAppRewardCreditSuccess()
        {
            bool rewardsUpdated = false;
            // When the configured credit is zero or negative, nothing is recorded and no points
            // are added.
            if (Constants.APP_BONUS_CREDIT > 0)
            {
                rewardsUpdated = updateReceivedTickets(((int)REWARDTYPE.OPEN_WACKYWARP).ToString());

                // The award runs only when updateReceivedTickets newly added the id, so a repeated
                // success event cannot pay the bonus twice.
                if (rewardsUpdated)
                {
                    // Draw points are kept encrypted in PlayerProfile, so they are decrypted,
                    // increased and encrypted again, e.g. 100 stored plus a credit of 50 saves
                    // 150.
                    long drawPoints = Encryption.DecryptLong("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>", PlayerProfile.DrawPoints);
                    drawPoints = drawPoints + Constants.APP_BONUS_CREDIT;
                    PlayerProfile.DrawPoints = Encryption.Encrypt("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>", drawPoints);

                    ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
                    ForegroundManager.Instance.stripPanel.UpdateLevelBar();

                    // The analytics game name comes from the current game info on a single-game
                    // platform and is fixed to "Big Time" otherwise.
                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                            {
                                { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName}
                            });
                    }
                    else
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                            {
                                { "Game Name", "Big Time"}
                            });
                    }
                }
            }
        }

        private void OnAddedAppBonusCreditSucceed(string gameName)
        {
            PlatformDebugConsole.Print("*** OnAddedAppBonusCreditSucceed gameName " + gameName, false);
            // Results carrying any other name are ignored here.
            if (gameName == "Bonus")
            {
                PlatformOfferRewardsManager.Instance.AwardAddedAppBonusCredit();
            }
        }

        private void OnAddedAppBonusCreditFailed()
        {
            PlatformDebugConsole.Print("*** OnAddedAppBonusCreditFailed ", false);
        }

        public void AwardAddedAppBonusCredit()
        {
            CallForCurrentAppRewardCreditSuccess();
        }

        public void AddRewardToUserData()
        {
            // Records the bonus id as claimed without adding any draw points.
            updateReceivedTickets(((int)REWARDTYPE.OPEN_WACKYWARP).ToString());
        }
    }
}
