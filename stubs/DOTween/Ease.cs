// Stand-in for DOTween's Ease enum (DG.Tweening): the easing curves the game's tweens use, plus
// Linear and OutQuad (DOTween's default ease for a tween given no SetEase).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        OutExpo,
        InElastic,
        OutElastic
    }

    /// <summary>
    /// The curves, as the usual closed formulas: each maps 0 to 0 and 1 to 1 exactly; the elastic
    /// ones overshoot in between.
    /// </summary>
    internal static class EaseCurves
    {
        private const double ElasticPeriod = 2 * Math.PI / 3;

        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            double x = t;
            double y;
            switch (ease)
            {
                case Ease.InSine:
                    y = 1 - Math.Cos(x * Math.PI / 2);
                    break;
                case Ease.OutSine:
                    y = Math.Sin(x * Math.PI / 2);
                    break;
                case Ease.InOutSine:
                    y = -(Math.Cos(Math.PI * x) - 1) / 2;
                    break;
                case Ease.OutQuad:
                    y = 1 - (1 - x) * (1 - x);
                    break;
                case Ease.OutExpo:
                    y = 1 - Math.Pow(2, -10 * x);
                    break;
                case Ease.InElastic:
                    y = -Math.Pow(2, 10 * x - 10) * Math.Sin((10 * x - 10.75) * ElasticPeriod);
                    break;
                case Ease.OutElastic:
                    y = Math.Pow(2, -10 * x) * Math.Sin((10 * x - 0.75) * ElasticPeriod) + 1;
                    break;
                default:
                    y = x;
                    break;
            }
            return (float)y;
        }
    }
}
