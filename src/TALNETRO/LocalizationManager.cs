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

        // A code such as "en", "de" or "zh-CHS"; nothing in this build picks another language than "en".
        public string LanguageCode
        {
            get { return "en"; }
        }
    }
}
