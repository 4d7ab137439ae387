using System;

namespace Utilities.random
{
    public static class RandId
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly System.Random Rnd = new();

        /// <summary>
        /// A random id of len letters and digits.
        /// </summary>
        public static string G(int len)
        {
            var id = new char[len];
            for (var i = 0; i < len; i++) id[i] = Chars[Rnd.Next(Chars.Length)];
            return new string(id);
        }
    }

    /// <summary>
    /// A value with its int weight for RandomUtilities.GetProb.
    /// </summary>
    [Serializable]
    public class RandProb<T>
    {
        public T value;
        public int prob;

        public RandProb(T value, int prob)
        {
            this.value = value;
            this.prob = prob;
        }
    }
}
