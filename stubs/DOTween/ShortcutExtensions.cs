// Stand-in for DOTween's shortcut extension methods (DG.Tweening): the DO... calls the game's
// scripts make on Transform, CanvasGroup and TextMeshPro. Each returns a playing Tween.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// World position.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, () => target.position, v => target.position = v, Vector3.LerpUnclamped, endValue, duration);
        }

        /// <summary>
        /// Local scale.
        /// </summary>
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, () => target.localScale, v => target.localScale = v, Vector3.LerpUnclamped, endValue, duration);
        }

        /// <summary>
        /// Local scale, the same on all axes.
        /// </summary>
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, LerpFloat, endValue, duration);
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, LerpFloat, endValue, duration);
        }

        /// <summary>
        /// Local scale swings around its value at start and ends there.
        /// </summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new PunchTween(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        /// <summary>
        /// World position shakes around its value at start and ends there.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            return new ShakeTween(target, () => target.position, v => target.position = v, duration, strength, vibrato, randomness);
        }

        /// <summary>
        /// World rotation to the given Euler angles, each angle the short way round.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, () => target.eulerAngles, e => target.rotation = Quaternion.Euler(e.x, e.y, e.z), LerpAngles, endValue, duration);
        }

        /// <summary>
        /// The group's alpha.
        /// </summary>
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.alpha, a => target.alpha = a, LerpFloat, endValue, duration);
        }

        /// <summary>
        /// The alpha of the text's color.
        /// </summary>
        public static Tween DOFade(this TMPro.TextMeshPro target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, LerpFloat, endValue, duration);
        }

        private static float LerpFloat(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
        }

        /// <summary>
        /// The shortest turn from a to b, in -180..180 degrees.
        /// </summary>
        private static float DeltaAngle(float a, float b)
        {
            double d = (b - a) % 360.0;
            if (d > 180)
            {
                d -= 360;
            }
            else if (d < -180)
            {
                d += 360;
            }
            return (float)d;
        }
    }
}
