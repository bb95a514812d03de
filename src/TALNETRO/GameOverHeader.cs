using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
    /// <summary>
    /// The game's title on the game-over panel: shows whether the round was completed and how far
    /// it got.
    /// </summary>
    public class GameOverHeader : MonoBehaviour
    {
        // Wired like the editor does (all optional).
        public GameObject completeTitle;
        public GameObject incompleteTitle;
        public Image progressBar;

        /// <summary>
        /// completionPercent runs from 0 to 100.
        /// </summary>
        public void UpdateHeader(bool complete, float completionPercent)
        {
            if (completeTitle != null)
                completeTitle.SetActive(complete);
            if (incompleteTitle != null)
                incompleteTitle.SetActive(!complete);
            if (progressBar != null)
                progressBar.fillAmount = completionPercent / 100f;
        }
    }
}
