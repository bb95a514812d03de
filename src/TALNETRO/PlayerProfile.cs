using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// The player's profile values, each kept in PlayerPrefs. DrawPoints and LastDrawCredit hold
    /// longs encrypted with Encryption (empty until first written, which decrypts to 0).
    /// </summary>
    public static class PlayerProfile
    {
        public static int currentCharacter
        {
            get { return PlayerPrefs.GetInt("BigTimeCurrentCharacter", 0); }
            set { PlayerPrefs.SetInt("BigTimeCurrentCharacter", value); }
        }

        /// <summary>
        /// Tickets the player had in the last draw, encrypted.
        /// </summary>
        public static string LastDrawCredit
        {
            get { return PlayerPrefs.GetString("BigTimeLastDrawCredit", string.Empty); }
            set { PlayerPrefs.SetString("BigTimeLastDrawCredit", value); }
        }

        /// <summary>
        /// The player's tickets for the coming draw, encrypted.
        /// </summary>
        public static string DrawPoints
        {
            get { return PlayerPrefs.GetString("BigTimeDrawPoints", string.Empty); }
            set { PlayerPrefs.SetString("BigTimeDrawPoints", value); }
        }

        public static bool IsDrawViewed
        {
            get { return PlayerPrefs.GetInt("BigTimeDrawViewed", 0) == 1; }
            set { PlayerPrefs.SetInt("BigTimeDrawViewed", value ? 1 : 0); }
        }

        public static bool IsTutorialViewed
        {
            get { return PlayerPrefs.GetInt("BigTimeTutorialViewed", 0) == 1; }
            set { PlayerPrefs.SetInt("BigTimeTutorialViewed", value ? 1 : 0); }
        }

        /// <summary>
        /// The device's push notification token.
        /// </summary>
        public static string notificationString
        {
            get { return PlayerPrefs.GetString("BigTimeNotificationToken", string.Empty); }
            set { PlayerPrefs.SetString("BigTimeNotificationToken", value); }
        }

        public static string CharityID
        {
            get { return PlayerPrefs.GetString("BigTimeCharityID", string.Empty); }
            set { PlayerPrefs.SetString("BigTimeCharityID", value); }
        }
    }
}
