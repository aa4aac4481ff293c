// Stand-in for Holoville HOTween: the EaseType enum and the Penner easing equations (normalized time 0..1).
using System;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInSine, EaseOutSine, EaseInOutSine,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart,
        EaseInQuint, EaseOutQuint, EaseInOutQuint,
        EaseInExpo, EaseOutExpo, EaseInOutExpo,
        EaseInCirc, EaseOutCirc, EaseInOutCirc,
        EaseInElastic, EaseOutElastic, EaseInOutElastic,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInBounce, EaseOutBounce, EaseInOutBounce
    }

    internal static class Easing
    {
        const double Back = 1.70158;

        /// <summary>
        /// Takes only a normalized time and returns the eased fraction, with the elastic amplitude
        /// fixed at 1 and the back overshoot fixed at 1.70158; HOTween's own ease methods take
        /// time, start value, change and duration, and also take overshoot or amplitude and period
        /// arguments that a tween can set.
        /// </summary>
        internal static float Eval(EaseType e, double t)
        {
            return (float)Calc(e, t);
        }

        static double Calc(EaseType e, double t)
        {
            switch (e)
            {
                case EaseType.EaseInSine: return 1 - Math.Cos(t * Math.PI / 2);
                case EaseType.EaseOutSine: return Math.Sin(t * Math.PI / 2);
                case EaseType.EaseInOutSine: return -0.5 * (Math.Cos(Math.PI * t) - 1);
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return -t * (t - 2);
                case EaseType.EaseInOutQuad: t *= 2; if (t < 1) return 0.5 * t * t; t -= 1; return -0.5 * (t * (t - 2) - 1);
                case EaseType.EaseInCubic: return t * t * t;
                case EaseType.EaseOutCubic: t -= 1; return t * t * t + 1;
                case EaseType.EaseInOutCubic: t *= 2; if (t < 1) return 0.5 * t * t * t; t -= 2; return 0.5 * (t * t * t + 2);
                case EaseType.EaseInQuart: return t * t * t * t;
                case EaseType.EaseOutQuart: t -= 1; return -(t * t * t * t - 1);
                case EaseType.EaseInOutQuart: t *= 2; if (t < 1) return 0.5 * t * t * t * t; t -= 2; return -0.5 * (t * t * t * t - 2);
                case EaseType.EaseInQuint: return t * t * t * t * t;
                case EaseType.EaseOutQuint: t -= 1; return t * t * t * t * t + 1;
                case EaseType.EaseInOutQuint: t *= 2; if (t < 1) return 0.5 * t * t * t * t * t; t -= 2; return 0.5 * (t * t * t * t * t + 2);
                case EaseType.EaseInExpo: return t <= 0 ? 0 : Math.Pow(2, 10 * (t - 1));
                case EaseType.EaseOutExpo: return t >= 1 ? 1 : 1 - Math.Pow(2, -10 * t);
                case EaseType.EaseInOutExpo:
                    if (t <= 0) return 0; if (t >= 1) return 1;
                    t *= 2; if (t < 1) return 0.5 * Math.Pow(2, 10 * (t - 1));
                    return 0.5 * (2 - Math.Pow(2, -10 * (t - 1)));
                case EaseType.EaseInCirc: return -(Math.Sqrt(1 - t * t) - 1);
                case EaseType.EaseOutCirc: t -= 1; return Math.Sqrt(1 - t * t);
                case EaseType.EaseInOutCirc: t *= 2; if (t < 1) return -0.5 * (Math.Sqrt(1 - t * t) - 1); t -= 2; return 0.5 * (Math.Sqrt(1 - t * t) + 1);
                case EaseType.EaseInElastic: return Elastic(t, 0.3, -1);
                case EaseType.EaseOutElastic: return Elastic(t, 0.3, 1);
                case EaseType.EaseInOutElastic: return Elastic(t, 0.45, 0);
                case EaseType.EaseInBack: return t * t * ((Back + 1) * t - Back);
                case EaseType.EaseOutBack: t -= 1; return t * t * ((Back + 1) * t + Back) + 1;
                case EaseType.EaseInOutBack:
                {
                    double s = Back * 1.525;
                    t *= 2; if (t < 1) return 0.5 * (t * t * ((s + 1) * t - s));
                    t -= 2; return 0.5 * (t * t * ((s + 1) * t + s) + 2);
                }
                case EaseType.EaseInBounce: return 1 - BounceOut(1 - t);
                case EaseType.EaseOutBounce: return BounceOut(t);
                case EaseType.EaseInOutBounce: return t < 0.5 ? (1 - BounceOut(1 - t * 2)) * 0.5 : BounceOut(t * 2 - 1) * 0.5 + 0.5;
                default: return t;
            }
        }

        // mode -1 = in, 1 = out, 0 = in-out; amplitude 1, period p, s = p / 4
        static double Elastic(double t, double p, int mode)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            double s = p / 4, w = 2 * Math.PI / p;
            if (mode < 0) { t -= 1; return -(Math.Pow(2, 10 * t) * Math.Sin((t - s) * w)); }
            if (mode > 0) return Math.Pow(2, -10 * t) * Math.Sin((t - s) * w) + 1;
            t = t * 2 - 1;
            if (t < 0) return -0.5 * Math.Pow(2, 10 * t) * Math.Sin((t - s) * w);
            return Math.Pow(2, -10 * t) * Math.Sin((t - s) * w) * 0.5 + 1;
        }

        static double BounceOut(double t)
        {
            if (t < 1 / 2.75) return 7.5625 * t * t;
            if (t < 2 / 2.75) { t -= 1.5 / 2.75; return 7.5625 * t * t + 0.75; }
            if (t < 2.5 / 2.75) { t -= 2.25 / 2.75; return 7.5625 * t * t + 0.9375; }
            t -= 2.625 / 2.75; return 7.5625 * t * t + 0.984375;
        }
    }
}
