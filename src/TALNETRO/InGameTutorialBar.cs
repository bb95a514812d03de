using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// The bar shown over the mini game while its in-game tutorial runs. PlatformPanelManager shows
    /// it; TalnetroMiniGameManager destroys it once the tutorial is complete.
    /// </summary>
    public class InGameTutorialBar : MonoBehaviour
    {
    }
}
