// Stand-in for DOTween (DG.Tweening): the ease types the game sets and their curves.
using System;

namespace DG.Tweening
{
    /// <summary>The ease types the game sets, and OutQuad, a tween's ease when none is set.</summary>
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, OutExpo, InBack, OutBack }

    internal static class Easing
    {
        private const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (float)Math.Pow(1f - t, 2);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: { var u = t - 1f; return 1f + (Back + 1f) * u * u * u + Back * u * u; }
                default: return t;
            }
        }
    }
}
