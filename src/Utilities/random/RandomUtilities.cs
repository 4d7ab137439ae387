/*
 * Static random helpers. SignedRange and RandaHole pick signed floats, GetRandomIds draws distinct
 * indices, GetProb makes a weighted pick, and the shuffle helpers reorder sequences.
 * GetRandomElement builds on GetRandomIds, and GetRandomElements builds on ShuffleToArray.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Utilities.random {

    public static class RandomUtilities {
        public static float SignedRange(float min, float max) {
            var val = Random.Range(min, max);
            // The integer Range excludes its upper bound, so this draws 0 or 1 with equal odds.
            var sign = Random.Range(0, 2) < 1 ? 1 : -1;
            return val * sign;
        }

        public static int[] GetRandomIds(int idsToReturn, int maxValue) {
            if (idsToReturn > maxValue) {
                Debug.LogError($"More ID's than can return! [{idsToReturn}>{maxValue}]");
                // A request for more distinct IDs than exist logs an error and then throws.
                throw null;
            }

            var set = Enumerable.Range(0, maxValue).ToList();
            if (idsToReturn == maxValue) return set.ToArray();
            
            var ids = new List<int>();
            for (var i = 0; i < idsToReturn; i++) {
                // Each drawn value is removed from the pool, so no ID repeats. For example, 2 of 4
                // might draw 3, then pick from the remaining 0, 1 and 2.
                var id = set[Random.Range(0, set.Count)];
                ids.Add(id);
                set.Remove(id);
            }

            return ids.ToArray();
        }

        public static IEnumerable<T> GetRandomElements<T>(this IEnumerable<T> array, int elements = 1) => 
                array.ShuffleToArray().Take(elements);

        public static T GetRandomElement<T>(this IEnumerable<T> array) {
            // An empty input reaches GetRandomIds(1, 0), which logs and throws.
            var arr = array.ToList();
            if (arr.Count == 1) 
                return arr[0];
            return GetRandomIds(1, arr.Count)
                    .ToList().Select(i => arr[i]).ToList()[0];
        }

        /// <summary>
        /// The result stays outside the gap between -min and min. For example, with min 2 and max
        /// 5, it falls in 2..5 or in -5..-2, each half the time.
        /// </summary>
        public static float RandaHole (float min, float max) {
            return Random.Range(0, 2) != 0 ? Random.Range(min, max) : Random.Range(-max, -min);
        }
        
        public static T GetProb<T> (this IEnumerable<RandProb<T>> stack)
        {
            var arr = stack.ToArray();
            // The draw is spread over the summed weights. Each entry then subtracts its weight
            // until one exceeds what is left. For example, with weights 1 and 3 and a draw of 2.5,
            // the first entry fails and leaves 1.5, so the second wins.
            var init = Random.Range(0, arr.Sum(v => v.prob));

            foreach (var pair in arr)
            {
                if (pair.prob > init)
                    return pair.value;

                init -= pair.prob;
            }

            // This returns the last entry if no weight exceeded the remaining draw. An empty input
            // fails on this index.
            return arr[arr.Length - 1].value;
        }

        public static T[] ShuffleToArray<T>(this IEnumerable<T> arr) {
            var rng = new System.Random();
            // OrderBy computes each element's random key once and sorts by those keys.
            return arr.OrderBy(e => rng.NextDouble()).ToArray();
        }
    
        public static List<T> ShuffleToList<T>(this IEnumerable<T> arr) {
            var rng = new System.Random();
            return arr.OrderBy(e => rng.NextDouble()).ToList();
        }
    }
}
