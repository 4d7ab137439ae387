/*
 * Chooses Russian plural noun forms for a number, one of three forms for days and three for items.
 */
using UnityEngine.Localization.Settings;

namespace core.x.prop
{
    public static class LocaleExt
    {
        /// <summary>
        /// Counts 11 to 14 take the same form as 0. Counts of 10 or more drop their leading digit
        /// and recurse until they are under 10 or in 11 to 14. Then 1, 2 to 4, and everything else,
        /// including 0 and negatives, each pick a form. For example, 21 reduces to 1, and 112
        /// reduces to 12.
        /// </summary>
        public static string RussianDays(this int count)
        {
            if (count > 10 && count < 15)
            {
                return "дней";
            }

            if (count >= 10)
            {
                int powCount = 10;
                int res = count / powCount;
                while (res > 10)
                {
                    powCount *= 10;
                    res = count / powCount;
                }

                count %= powCount;

                return RussianDays(count);
            }

            if (count > 1 && count < 5)
            {
                return "дня";
            }

            if (count == 1)
            {
                return "день";
            }

            return "дней";
        }
        
        /// <summary>
        /// Same selection as RussianDays, but called as a plain static method rather than an
        /// extension.
        /// </summary>
        public static string RussianCount(int count)
        {
            if (count > 10 && count < 15)
            {
                return "штук";
            }

            if (count >= 10)
            {
                int powCount = 10;
                int res = count / powCount;
                while (res > 10)
                {
                    powCount *= 10;
                    res = count / powCount;
                }

                count %= powCount;

                return RussianCount(count);
            }

            if (count > 1 && count < 5)
            {
                return "штуки";
            }

            if (count == 1)
            {
                return "штука";
            }

            return "штук";
        }
    }
}
