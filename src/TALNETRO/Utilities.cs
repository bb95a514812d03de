using System;

namespace TALNETRO
{
    public static class Utilities
    {
        /// <summary>
        /// Unix time in seconds of the current UTC hour (minutes and seconds dropped), so every
        /// call within the same hour gives the same value.
        /// </summary>
        public static long GetUTCTimeStampOnlyHour()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return now - now % 3600;
        }
    }
}
