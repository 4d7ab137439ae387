/*
 * Returns the current UTC Unix time in seconds as a double, whole seconds plus milliseconds,
 * optionally offset by a process-wide shift accumulated through AddShift.
 */
using System;

namespace utils
{
    public static class UnixTime
    {
        private static readonly DateTime EpochStart = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static double _shift = 0;

        public static void AddShift(double sh)
        {
            _shift += sh;
        }

        public static double Microtime(bool withShift = true)
        {
            var d = DateTime.UtcNow;
            return (int)(d - EpochStart).TotalSeconds + d.Millisecond / 1000d + (withShift ? _shift : 0);
        }
    }
}
