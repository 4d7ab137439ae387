/*
 * Maps a progress value t through a chosen easing curve and lerps with the result. Ease picks the
 * formula by switch and returns t unchanged for any type it does not list; the Lerp overloads feed
 * the eased value to the engine's unclamped lerps. Only the Circ curves and Spring clamp t first;
 * the Expo and Elastic curves return exactly 0 or 1 beyond their ends, and the rest extrapolate
 * for t outside 0..1.
 */
using UnityEngine;

namespace Utility.Tools.Easing
{
    /// <summary>
    /// Easing curves for an animation value t in 0..1 (0 maps to 0 and 1 to 1), and lerps that
    /// follow them without clamping, so overshooting curves overshoot.
    /// </summary>
    public static class EasingTool
    {
        /// <summary>
        /// C1 sets the Back curves' overshoot, C2 scales it for the in-out form, and C3 is C1 + 1,
        /// so EaseInBack at t = 1 gives C3 - C1 = 1.
        /// </summary>
        private const float C1 = 1.70158f;
        private const float C2 = C1 * 1.525f;
        private const float C3 = C1 + 1;
        /// <summary>
        /// C4 and C5 set how fast the elastic curves oscillate: one sine period spans 0.3 of t with
        /// C4 (10t times 2π/3) and 0.225 of t with C5 (20t times 2π/4.5).
        /// </summary>
        private const float C4 = 2 * Mathf.PI / 3;
        private const float C5 = 2 * Mathf.PI / 4.5f;

        public static float Ease(this float t, EasingType type)
        {
            switch (type)
            {
                case EasingType.EaseInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case EasingType.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case EasingType.EaseInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case EasingType.EaseInQuad: return t * t;
                case EasingType.EaseOutQuad: return 1 - (1 - t) * (1 - t);
                // The in-out curves split at 0.5: the first half is the in curve squeezed into
                // 0..0.5 and the second half mirrors it; at t = 0.5 both branches give 0.5 (2 ×
                // 0.25 and 1 − 1/2).
                case EasingType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case EasingType.EaseInCubic: return t * t * t;
                case EasingType.EaseOutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case EasingType.EaseInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case EasingType.EaseInQuart: return t * t * t * t;
                case EasingType.EaseOutQuart: return 1 - Mathf.Pow(1 - t, 4);
                case EasingType.EaseInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
                case EasingType.EaseInQuint: return t * t * t * t * t;
                case EasingType.EaseOutQuint: return 1 - Mathf.Pow(1 - t, 5);
                case EasingType.EaseInOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
                // Exact 0 at t <= 0 because 2^(10t − 10) is still about 0.001 at t = 0.
                case EasingType.EaseInExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case EasingType.EaseOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case EasingType.EaseInOutExpo:
                    return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
                // t is clamped so the square root never gets a negative argument, which would give
                // NaN for t outside 0..1.
                case EasingType.EaseInCirc: return 1 - Mathf.Sqrt(1 - Mathf.Pow(Mathf.Clamp01(t), 2));
                case EasingType.EaseOutCirc: return Mathf.Sqrt(1 - Mathf.Pow(Mathf.Clamp01(t) - 1, 2));
                case EasingType.EaseInOutCirc:
                    t = Mathf.Clamp01(t);
                    return t < 0.5f ? (1 - Mathf.Sqrt(1 - Mathf.Pow(2 * t, 2))) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                // Dips below zero before rising: the lowest point is near t = 0.42, at about −0.1.
                case EasingType.EaseInBack: return C3 * t * t * t - C1 * t * t;
                case EasingType.EaseOutBack: return 1 + C3 * Mathf.Pow(t - 1, 3) + C1 * Mathf.Pow(t - 1, 2);
                case EasingType.EaseInOutBack:
                    return t < 0.5f
                        ? Mathf.Pow(2 * t, 2) * ((C2 + 1) * 2 * t - C2) / 2
                        : (Mathf.Pow(2 * t - 2, 2) * ((C2 + 1) * (t * 2 - 2) + C2) + 2) / 2;
                case EasingType.EaseInElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * C4);
                case EasingType.EaseOutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * C4) + 1;
                case EasingType.EaseInOutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f
                        ? -(Mathf.Pow(2, 20 * t - 10) * Mathf.Sin((20 * t - 11.125f) * C5)) / 2
                        : Mathf.Pow(2, -20 * t + 10) * Mathf.Sin((20 * t - 11.125f) * C5) / 2 + 1;
                case EasingType.EaseInBounce: return 1 - BounceOut(1 - t);
                case EasingType.EaseOutBounce: return BounceOut(t);
                case EasingType.EaseInOutBounce: return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
                case EasingType.Spring:
                    t = Mathf.Clamp01(t);
                    // A sine wobble damped by (1 − t)^2.2 around t, times a gain that falls from
                    // 2.2 at t = 0 to 1 at t = 1, so the result starts at 0 and ends at exactly 1.
                    return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
                default: return t;
            }
        }

        /// <summary>
        /// Four parabolas joined at t = 1/2.75, 2/2.75 and 2.5/2.75 (about 0.364, 0.727 and 0.909);
        /// after the first rise to 1, each bounce dips only to 0.75, 0.9375 and 0.984375, and t = 1
        /// gives exactly 1. In each expression the assignment to t runs before the second t is
        /// read, so both factors use the shifted value.
        /// </summary>
        private static float BounceOut(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1 / d1) return n1 * t * t;
            if (t < 2 / d1) return n1 * (t -= 1.5f / d1) * t + 0.75f;
            if (t < 2.5f / d1) return n1 * (t -= 2.25f / d1) * t + 0.9375f;
            return n1 * (t -= 2.625f / d1) * t + 0.984375f;
        }

        /// <summary>
        /// Unclamped, so overshooting curves carry the result past a or b; EaseInBack from 0 to 10
        /// reaches about −1 near t = 0.42.
        /// </summary>
        public static float Lerp(float a, float b, float t, EasingType type) => Mathf.LerpUnclamped(a, b, t.Ease(type));
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t, EasingType type) => Vector2.LerpUnclamped(a, b, t.Ease(type));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t, EasingType type) => Vector3.LerpUnclamped(a, b, t.Ease(type));
    }
}
