using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    /// <summary>
    /// One user's record in the data the platform's apps share on this device.
    /// </summary>
    public class SharedAppData
    {
        public string UserId;
        public string DrawPoints;
        public string LastDrawCredit;
        public bool DrawViewed;

        /// <summary>
        /// Copies the draw values the server last gave this app (the profile) into the shared
        /// record and saves it, so the other apps see the viewed draw.
        /// </summary>
        public void RefreshCurrentUserWithServerDataForDraw()
        {
            DrawPoints = PlayerProfile.DrawPoints;
            LastDrawCredit = PlayerProfile.LastDrawCredit;
            DrawViewed = PlayerProfile.IsDrawViewed;
            PlatformSharedDataManager.Instance.Save(this);
        }
    }

    /// <summary>
    /// The user records shared between the platform's apps, kept as JSON in PlayerPrefs under
    /// SHARED_KEY; with no shared data on the device the shared key is not in use.
    /// </summary>
    public class PlatformSharedDataManager
    {
        private const string SHARED_KEY = "BigTimeSharedAppData";

        private static PlatformSharedDataManager _instance;

        public static PlatformSharedDataManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PlatformSharedDataManager();
                return _instance;
            }
        }

        public bool UsingSharedKey
        {
            get { return PlayerPrefs.HasKey(SHARED_KEY); }
        }

        /// <summary>
        /// The Facebook user id saved at sign-in, or the text "null" when there is none.
        /// </summary>
        public string SavedFBUserID
        {
            get { return PlayerPrefs.GetString("BigTimeFBUserID", "null"); }
        }

        /// <summary>
        /// The shared record of that user, or null when the device has none.
        /// </summary>
        public SharedAppData GetUserWithUserID(string userId)
        {
            foreach (SharedAppData user in Load())
            {
                if (user.UserId == userId)
                    return user;
            }
            return null;
        }

        /// <summary>
        /// Replaces the stored record of the user with this one.
        /// </summary>
        internal void Save(SharedAppData user)
        {
            List<SharedAppData> users = Load();
            users.RemoveAll(u => u.UserId == user.UserId);
            users.Add(user);
            PlayerPrefs.SetString(SHARED_KEY, JsonConvert.SerializeObject(users));
        }

        private List<SharedAppData> Load()
        {
            string json = PlayerPrefs.GetString(SHARED_KEY, string.Empty);
            if (string.IsNullOrEmpty(json))
                return new List<SharedAppData>();
            return JsonConvert.DeserializeObject<List<SharedAppData>>(json);
        }
    }
}
