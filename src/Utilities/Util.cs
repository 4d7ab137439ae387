using System;
using System.IO;
using UnityEngine;

namespace Utilities
{
    public static class Util
    {
        public static readonly char Sep = Path.DirectorySeparatorChar;

        /// <summary>
        /// Index of [x, y, z] in a flat array laid out as float[sizeX, sizeY, sizeZ].
        /// </summary>
        public static int Get3dCoord(int sizeX, int sizeY, int sizeZ, int x, int y, int z) => (x * sizeY + y) * sizeZ + z;

        /// <summary>
        /// Step size for an animation value t in 0..1: min at both ends, max halfway.
        /// </summary>
        public static float SineMove(float min, float max, float t) => min + (max - min) * Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI);

        public static void ManageEnum<T>(Action<T> handler) where T : Enum
        {
            foreach (T value in Enum.GetValues(typeof(T))) handler(value);
        }
    }
}
