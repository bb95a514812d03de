using UnityEngine;
using SmartLocalization;

namespace TALNETRO
{
    /// <summary>
    /// Shows the localized text of a key in the TextMesh on its object.
    /// </summary>
    public class LocalizedTextMesh : MonoBehaviour
    {
        public void UpdateKey(string key)
        {
            GetComponent<TextMesh>().text = LanguageManager.Instance.GetTextValue(key);
        }
    }
}
