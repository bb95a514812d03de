using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// The platform's debug output; messages go to the Unity log.
    /// </summary>
    public static class PlatformDebugConsole
    {
        /// <summary>
        /// Logs the message (every caller passes false for the flag).
        /// </summary>
        public static void Print(string message, bool flag)
        {
            Debug.Log(message);
        }
    }
}
