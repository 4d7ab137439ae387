/*
 * Names easing curves: sine, quad, cubic, quart, quint, expo, circ, back, elastic and bounce each
 * come in In, Out and InOut forms.
 */
namespace Utility.Tools.Easing
{
    public enum EasingType
    {
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInQuint,
        EaseOutQuint,
        EaseInOutQuint,
        EaseInExpo,
        EaseOutExpo,
        EaseInOutExpo,
        EaseInCirc,
        EaseOutCirc,
        EaseInOutCirc,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseInElastic,
        EaseOutElastic,
        EaseInOutElastic,
        EaseInBounce,
        EaseOutBounce,
        EaseInOutBounce,
        /// <summary>
        /// Spring and Linear follow the thirty In/Out variants, so their implicit values are 30 and
        /// 31.
        /// </summary>
        Spring,
        Linear
    }
}
