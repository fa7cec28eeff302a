// Stand-in for IxroNix's Easing modes and EasingUtility (Penner easing curves).
using System;

namespace IxroNix
{
    public class Easing
    {
        public enum Mode
        {
            LINEAR,
            BOUNCE_OUT,
            BACK_IN,
            CIRC_IN,
            EXPO_OUT
        }
    }

    public static class EasingUtility
    {
        /// <summary>The eased fraction for t in 0..1 (t is clamped); BACK_IN dips below 0 before rising.</summary>
        public static float Ease(float t, Easing.Mode mode)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            switch (mode)
            {
                case Easing.Mode.BOUNCE_OUT:
                    return BounceOut(t);
                case Easing.Mode.BACK_IN:
                    {
                        const float c1 = 1.70158f;
                        return (c1 + 1f) * t * t * t - c1 * t * t;
                    }
                case Easing.Mode.CIRC_IN:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Easing.Mode.EXPO_OUT:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                default:
                    return t;
            }
        }

        public static float Interpolate(float from, float to, float t, Easing.Mode mode)
        {
            return from + (to - from) * Ease(t, mode);
        }

        private static float BounceOut(float t)
        {
            const float n1 = 7.5625f;
            const float d1 = 2.75f;
            if (t < 1f / d1)
            {
                return n1 * t * t;
            }
            if (t < 2f / d1)
            {
                t -= 1.5f / d1;
                return n1 * t * t + 0.75f;
            }
            if (t < 2.5f / d1)
            {
                t -= 2.25f / d1;
                return n1 * t * t + 0.9375f;
            }
            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
    }
}
