using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    /// <summary>
    /// What the platform keeps for sending later: the queued ticket events (event id → count),
    /// null when none are queued.
    /// </summary>
    public class CacheData
    {
        public Dictionary<string, int> QueueCredits;
    }

    public class OfflineCache
    {
        private static OfflineCache _instance;

        public static OfflineCache Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new OfflineCache();
                return _instance;
            }
        }

        private readonly CacheData _data = new CacheData();

        public CacheData Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Saves Data as JSON in PlayerPrefs under the key.
        /// </summary>
        public void SaveSerializeOnly(string key)
        {
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(_data));
        }
    }
}
