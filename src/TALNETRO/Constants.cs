using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    /// <summary>
    /// The texts of a popup: title, message and the two button labels.
    /// </summary>
    public class Info
    {
        public string title, message, button1, button2;
    }

    /// <summary>
    /// Platform-wide flags and settings, and the popup texts read from Resources/PopupTexts
    /// (sections "simple" and "special").
    /// </summary>
    public static class Constants
    {
        // Tickets granted once for opening this app from the platform's offer.
        public const long APP_BONUS_CREDIT = 500;

        public static bool IS_FIRST_TIME_TUTORIAL;
        public static bool IS_DRAWING;
        public static bool IS_DRAGON;
        public static bool IS_CLICK_DRAGON;
        public static bool IS_SEND_CACHE_DATA;
        public static bool IS_POT_LOADED;

        // Share texts the server sends for each network.
        public static string FACEBOOK_TEXT = string.Empty;
        public static string TWITTER_TEXT = string.Empty;

        private static Dictionary<string, Dictionary<string, Info>> _popupTexts;

        /// <summary>
        /// The device's operating system name, sent as the device name.
        /// </summary>
        public static string OS
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return "iOS";
                    case RuntimePlatform.Android:
                        return "Android";
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                        return "Windows";
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.OSXEditor:
                        return "macOS";
                    case RuntimePlatform.LinuxPlayer:
                    case RuntimePlatform.LinuxEditor:
                        return "Linux";
                    default:
                        return Application.platform.ToString();
                }
            }
        }

        /// <summary>
        /// The platform type the server knows: "ios", "android", or "desktop" for the others.
        /// </summary>
        public static string PLATFORM
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return "ios";
                    case RuntimePlatform.Android:
                        return "android";
                    default:
                        return "desktop";
                }
            }
        }

        public static Info GetSimpleInfo(string key)
        {
            return FindInfo("simple", key);
        }

        public static Info GetSpecialInfo(string key)
        {
            return FindInfo("special", key);
        }

        /// <summary>
        /// Looks in the simple texts, then in the special ones.
        /// </summary>
        public static Info GetInfo(string key)
        {
            return FindInfo("simple", key) ?? FindInfo("special", key);
        }

        private static Info FindInfo(string section, string key)
        {
            if (_popupTexts == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("PopupTexts");
                _popupTexts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Info>>>(asset.text);
            }
            Info info;
            _popupTexts[section].TryGetValue(key, out info);
            return info;
        }
    }
}
