using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// The language the platform shows its texts in.
    /// </summary>
    public class LocalizationManager
    {
        private static LocalizationManager _instance;

        public static LocalizationManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LocalizationManager();
                return _instance;
            }
        }

        // The device language's code, as FingerTutorial compares it: "de", "es", "fr", "it", "ja",
        // "ko", "pt", "ru", "zh-CHS" or "zh-CHT"; any other language is "en".
        public string LanguageCode
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.German: return "de";
                    case SystemLanguage.Spanish: return "es";
                    case SystemLanguage.French: return "fr";
                    case SystemLanguage.Italian: return "it";
                    case SystemLanguage.Japanese: return "ja";
                    case SystemLanguage.Korean: return "ko";
                    case SystemLanguage.Portuguese: return "pt";
                    case SystemLanguage.Russian: return "ru";
                    case SystemLanguage.ChineseSimplified: return "zh-CHS";
                    case SystemLanguage.ChineseTraditional: return "zh-CHT";
                    default: return "en";
                }
            }
        }
    }
}
