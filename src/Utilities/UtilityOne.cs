using UnityEngine;

namespace Utilities
{
    public static class UtilityOne
    {
        /// <summary>
        /// Draws a dashed debug line from start to end: dashes of one unit with one-unit gaps.
        /// </summary>
        public static void DashLiner(Vector3 start, Vector3 end, Color color)
        {
            var length = Vector3.Distance(start, end);
            for (float d = 0; d < length; d += 2)
                Debug.DrawLine(Vector3.Lerp(start, end, d / length), Vector3.Lerp(start, end, Mathf.Min(d + 1, length) / length), color);
        }
    }
}
