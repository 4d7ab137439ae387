namespace Utilities.ui
{
    public static class StringTimeFormat
    {
        /// <summary>
        /// Seconds as minutes and seconds, "m:ss": 75 gives "1:15".
        /// </summary>
        public static string AsMinSecColon(int seconds) => $"{seconds / 60}:{seconds % 60:00}";
    }
}
