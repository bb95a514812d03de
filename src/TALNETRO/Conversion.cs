using System.Globalization;

namespace TALNETRO
{
    /// <summary>
    /// Text helpers for numbers and names shown by the platform.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Groups the digits by thousands: 1234567 gives "1,234,567".
        /// </summary>
        public static string AddCommas(long value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Upper-cases the first letter and keeps the rest: "john" gives "John".
        /// </summary>
        public static string FirstCapLetter(string text)
        {
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
