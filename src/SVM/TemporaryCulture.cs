/*
 * Switches the current thread to the invariant culture and back. Start keeps the previous culture
 * in one static field, so each Start needs a Stop on the same thread before the next Start.
 */
using System.Globalization;
using System.Threading;

namespace SVM
{
    internal static class TemporaryCulture
    {
        private static CultureInfo _culture;

        public static void Start()
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void Stop()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
        }
    }
}
