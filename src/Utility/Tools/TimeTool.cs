using System;
using System.Text;
using UnityEngine.Localization;

namespace Utility.Tools
{
    /// <summary>
    /// Utility class to format time according to it's located format
    /// </summary>
    
    // ReSharper disable InconsistentNaming
    
    public static class TimeTool
    {
        /// <summary>
        /// Total amount of seconds in a day(24 hours)
        /// </summary>
        public const Int32 DAY_SECONDS = 86400;
        
        /// <summary>
        /// Unit suffix accessors. FormatTime appends the backing fields directly, not these
        /// properties.
        /// </summary>
        public static String D => _dayLocale;
        public static String H => _hourLocale;
        public static String m => _minuteLocale;
        public static String s => _secondLocale;
        public static String Y => _yearLocale;
        public static String M => _monthLocale;
        public static Boolean LocalesSet { get; private set; }

        private static readonly LocalizedString Locale = new();
        private static StringBuilder _sb = new();

        private static String _dayLocale = "д";
        private static String _hourLocale = "ч";
        private static String _minuteLocale = "м";
        private static String _secondLocale = "с";
        private static String _yearLocale = "г";
        private static String _monthLocale = "мес";

        /// <summary>
        /// Convert seconds to a string representation of a time depending on the requested format
        /// </summary>
        /// <param name="time">Formatted time value</param>
        /// <param name="timeFormat">Desired format of the time value</param>
        /// <param name="localized">Whether to add time locales or separators</param>
        /// <param name="skipZeroes">Whether to ignore zero values or display them too</param>
        /// <returns></returns>
        public static String FormatTime(this Int32 time, TimeFormatType timeFormat = TimeFormatType.Seconds | TimeFormatType.Minutes | TimeFormatType.Hours | TimeFormatType.Days, Boolean localized = true, Boolean skipZeroes = true) {
            // One shared builder is cleared and reused by every call, and ToString copies the
            // result out.
            _sb.Clear();

            if (time < 0) {
                time = -time;
                _sb.Append("-");
            }
            // Without locales the parts are told by their places, so a zero after a part shown is kept.
            var start = _sb.Length;

            var hasDays = timeFormat.HasFlag(TimeFormatType.Days);
            var days = time / DAY_SECONDS;
            // With the Days flag, hours wrap at 24. Without it they carry the full total, so 90061
            // s gives 25 hours instead of 1 day and 1 hour.
            var hours = hasDays ? (time / 3600) % 24 : time / 3600;
            var minutes = (time / 60) % 60;
            var seconds = time % 60;

            if (hasDays) {
                days = time / DAY_SECONDS;
                if (days > 0) {
                    _sb.Append(days);
                    if (localized) {
                        _sb.Append(_dayLocale);
                        _sb.Append(" ");
                    }
                    else {
                        _sb.Append(":");
                    }
                }
            }
            
            // ShowHours writes nothing when both hours and days are zero, so skipZeroes = false
            // still leaves out a zero hour part when there is no day part. With the default
            // arguments, 0 gives an empty string.
            if (timeFormat.HasFlag(TimeFormatType.Hours) && (!skipZeroes || hours > 0 || !localized && _sb.Length > start)) {
                ShowHours(localized, hours, days);
            }
            
            if (timeFormat.HasFlag(TimeFormatType.Minutes) && (!skipZeroes || minutes > 0 || !localized && _sb.Length > start)) {
                ShowMinutes(localized, minutes);
            }

            // Seconds are the last part and never get a trailing separator.
            if (timeFormat.HasFlag(TimeFormatType.Seconds) && (!skipZeroes || seconds > 0 || !localized && _sb.Length > start)) {
                ShowSeconds(localized, seconds);
            }

            return _sb.ToString();
        }

        private static void ShowSeconds(Boolean localized, Int32 seconds) {
            // Two digits always: 5 becomes "05".
            if (seconds < 10) {
                _sb.Append(0);
            }

            _sb.Append(seconds);

            if (localized) {
                _sb.Append(_secondLocale);
            }
        }

        private static void ShowMinutes(Boolean localized, Int32 minutes) {
            if (minutes < 10) {
                _sb.Append(0);
            }

            _sb.Append(minutes);

            if (localized) {
                _sb.Append(_minuteLocale);
                _sb.Append(" ");
            }
            else {
                _sb.Append(":");
            }
        }

        private static void ShowHours(Boolean localized, Int32 hours, Int32 days) {
            if (hours > 0 || days > 0) {
                // Hours get a leading zero only after a day part, so a leading hour stays
                // unpadded. For example, 3700 s without localization gives "1:01:40".
                if (days > 0 && hours < 10) {
                    _sb.Append("0");
                }

                _sb.Append(hours);

                if (localized) {
                    _sb.Append(_hourLocale);
                    _sb.Append(" ");
                }
                else {
                    _sb.Append(":");
                }
            }
        }
        
        public static event Action OnLocaleChanged;

        /// <summary>
        /// Update formatter locales to use state languages
        /// </summary>
        public static void UpdateLocales() {
        }
    }
}
