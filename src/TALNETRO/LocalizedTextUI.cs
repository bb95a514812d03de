using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace TALNETRO
{
    /// <summary>
    /// Shows the localized text of a key in the Text on its object.
    /// </summary>
    public class LocalizedTextUI : MonoBehaviour
    {
        public void UpdateKey(string key)
        {
            GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(key);
        }
    }
}
