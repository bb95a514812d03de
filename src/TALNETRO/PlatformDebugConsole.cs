using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// The platform's debug output; messages go to the Unity log.
    /// </summary>
    public static class PlatformDebugConsole
    {
        /// <summary>
        /// Logs the message; an important one is logged as a warning.
        /// </summary>
        public static void Print(string message, bool important)
        {
            if (important)
                Debug.LogWarning(message);
            else
                Debug.Log(message);
        }
    }
}
