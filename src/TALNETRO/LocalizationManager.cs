namespace TALNETRO
{
    /// <summary>
    /// The language the platform shows its texts in.
    /// </summary>
    public class LocalizationManager
    {
        private static LocalizationManager _instance;

        private string _languageCode = "en";

        public static LocalizationManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LocalizationManager();
                return _instance;
            }
        }

        // A code such as "en", "de" or "zh-CHS"; "en" unless set.
        public string LanguageCode
        {
            get { return _languageCode; }
            set { _languageCode = value; }
        }
    }
}
