/*
 * Flag set of time units, one bit each, combinable with bitwise OR.
 */
using System;

namespace Utility.Tools
{
    [Flags]
    public enum TimeFormatType
    {
        None = 0b0000,
        Seconds = 0b0001,
        Minutes = 0b0010,
        Hours = 0b0100,
        Days = 0b1000
    }
}
