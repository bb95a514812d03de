using UnityEngine;
using SmartLocalization;

namespace TALNETRO
{
    /// <summary>
    /// Shows the localized text of its key in the TextMesh on its object.
    /// </summary>
    public class LocalizedTextMesh : MonoBehaviour
    {
        // The key the editor set, shown on Start.
        public string localizedKey;

        void Start()
        {
            if (!string.IsNullOrEmpty(localizedKey))
                UpdateKey(localizedKey);
        }

        /// <summary>
        /// Shows the key's text; a key the language lacks leaves the text as it was.
        /// </summary>
        public void UpdateKey(string key)
        {
            localizedKey = key;
            string value = LanguageManager.Instance.GetTextValue(key);
            TextMesh text = GetComponent<TextMesh>();
            if (value != null && text != null)
                text.text = value;
        }
    }
}
