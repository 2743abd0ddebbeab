// Stand-in for DOTween's (DG.Tweening) easing: the standard Penner formulas on a normalized time.
using System;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        const double HalfPi = Math.PI * 0.5, TwoPi = Math.PI * 2.0;

        // t: elapsed time in the loop, d: loop duration. Returns the eased fraction (0 at start, 1 at end).
        internal static float Evaluate(Ease ease, double t, double d, float overshoot, float period)
        {
            // This stub takes no custom ease function, which DOTween's EaseManager.Evaluate does,
            // and it works on doubles rather than floats.
            if (d <= 0 || t >= d) return 1f;
            if (t <= 0) return 0f;
            double x = t / d, s = overshoot;
            switch (ease)
            {
                case Ease.Linear: return (float)x;
                case Ease.InSine: return (float)(1 - Math.Cos(x * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
                case Ease.InQuad: return (float)(x * x);
                case Ease.Unset:
                case Ease.OutQuad: return (float)(-x * (x - 2));
                case Ease.InOutQuad: x *= 2; return (float)(x < 1 ? 0.5 * x * x : -0.5 * ((x - 1) * (x - 3) - 1));
                case Ease.InCubic: return (float)(x * x * x);
                case Ease.OutCubic: x -= 1; return (float)(x * x * x + 1);
                case Ease.InOutCubic: x *= 2; if (x < 1) return (float)(0.5 * x * x * x); x -= 2; return (float)(0.5 * (x * x * x + 2));
                case Ease.InQuart: return (float)(x * x * x * x);
                case Ease.OutQuart: x -= 1; return (float)(-(x * x * x * x - 1));
                case Ease.InOutQuart: x *= 2; if (x < 1) return (float)(0.5 * x * x * x * x); x -= 2; return (float)(-0.5 * (x * x * x * x - 2));
                case Ease.InQuint: return (float)(x * x * x * x * x);
                case Ease.OutQuint: x -= 1; return (float)(x * x * x * x * x + 1);
                case Ease.InOutQuint: x *= 2; if (x < 1) return (float)(0.5 * x * x * x * x * x); x -= 2; return (float)(0.5 * (x * x * x * x * x + 2));
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (x - 1));
                case Ease.OutExpo: return (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo: x *= 2; if (x < 1) return (float)(0.5 * Math.Pow(2, 10 * (x - 1))); return (float)(0.5 * (2 - Math.Pow(2, -10 * (x - 1))));
                case Ease.InCirc: return (float)(-(Math.Sqrt(1 - x * x) - 1));
                case Ease.OutCirc: x -= 1; return (float)Math.Sqrt(1 - x * x);
                case Ease.InOutCirc: x *= 2; if (x < 1) return (float)(-0.5 * (Math.Sqrt(1 - x * x) - 1)); x -= 2; return (float)(0.5 * (Math.Sqrt(1 - x * x) + 1));
                case Ease.InElastic: return (float)Elastic(x, s, period, d, 0.3, 0);
                case Ease.OutElastic: return (float)Elastic(x, s, period, d, 0.3, 1);
                case Ease.InOutElastic: return (float)Elastic(x, s, period, d, 0.45, 2);
                case Ease.InBack: return (float)(x * x * ((s + 1) * x - s));
                case Ease.OutBack: x -= 1; return (float)(x * x * ((s + 1) * x + s) + 1);
                case Ease.InOutBack:
                    s *= 1.525; x *= 2;
                    if (x < 1) return (float)(0.5 * (x * x * ((s + 1) * x - s)));
                    x -= 2; return (float)(0.5 * (x * x * ((s + 1) * x + s) + 2));
                case Ease.InBounce: return (float)(1 - OutBounce(1 - x));
                case Ease.OutBounce: return (float)OutBounce(x);
                case Ease.InOutBounce: return (float)(x < 0.5 ? 0.5 * (1 - OutBounce(1 - 2 * x)) : 0.5 * OutBounce(2 * x - 1) + 0.5);
                default: return (float)(-x * (x - 2));
            }
        }

        // Penner's elastic eases on a normalized time (kind 0 in, 1 out, 2 in-out); amplitude below 1 counts as 1.
        static double Elastic(double x, double amplitude, float period, double d, double defaultPeriod, int kind)
        {
            double p = period > 0 ? period / d : defaultPeriod;
            double a = amplitude, s;
            if (a < 1) { a = 1; s = p / 4; }
            else s = p / TwoPi * Math.Asin(1 / a);
            if (kind == 0) { x -= 1; return -(a * Math.Pow(2, 10 * x) * Math.Sin((x - s) * TwoPi / p)); }
            if (kind == 1) return a * Math.Pow(2, -10 * x) * Math.Sin((x - s) * TwoPi / p) + 1;
            x = x * 2 - 1;
            if (x < 0) return -0.5 * (a * Math.Pow(2, 10 * x) * Math.Sin((x - s) * TwoPi / p));
            return a * Math.Pow(2, -10 * x) * Math.Sin((x - s) * TwoPi / p) * 0.5 + 1;
        }

        static double OutBounce(double x)
        {
            if (x < 1 / 2.75) return 7.5625 * x * x;
            if (x < 2 / 2.75) { x -= 1.5 / 2.75; return 7.5625 * x * x + 0.75; }
            if (x < 2.5 / 2.75) { x -= 2.25 / 2.75; return 7.5625 * x * x + 0.9375; }
            x -= 2.625 / 2.75; return 7.5625 * x * x + 0.984375;
        }
    }
}
