/*
 * Fixed named colours, each built from red, green and blue values in 0..1 with full alpha, plus an
 * extension that copies a colour with a new alpha.
 */
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Named colours for log tags and UI tints.
    /// </summary>
    public static class ClrUtil
    {
        public static readonly Color Method = new(0.863f, 0.863f, 0.667f);
        public static readonly Color Struct = new(0.306f, 0.788f, 0.690f);
        public static readonly Color Object = new(0.612f, 0.863f, 0.996f);
        public static readonly Color Purple = new(0.627f, 0.125f, 0.941f);
        public static readonly Color Ochre = new(0.800f, 0.467f, 0.133f);
        public static readonly Color Alpharius = new(0.000f, 0.502f, 0.502f);
        public static readonly Color Beige = new(0.961f, 0.961f, 0.863f);
        public static readonly Color GrapeFruit = new(0.992f, 0.349f, 0.337f);

        /// <summary>
        /// Keeps r, g and b and replaces only alpha; for example Beige.A(0.5f) gives (0.961, 0.961,
        /// 0.863, 0.5).
        /// </summary>
        public static Color A(this Color c, float alpha) => new(c.r, c.g, c.b, alpha);
    }
}
