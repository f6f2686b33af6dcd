// Stand-in for DOTween's tweeners (DG.Tweening): the kinds of tween behind the shortcut methods:
// a value tween between two values, a punch and a shake.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens a value from the target's value at start to a given end value.
    /// </summary>
    internal sealed class ValueTween<T> : Tween
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> interpolate;
        private T startValue;
        private T endValue;

        public ValueTween(UnityEngine.Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> interpolate, T endValue, float duration)
            : base(target, duration, Ease.OutQuad)
        {
            this.getter = getter;
            this.setter = setter;
            this.interpolate = interpolate;
            this.endValue = endValue;
        }

        protected override void SetUp()
        {
            startValue = getter();
        }

        protected override void SwapToFrom()
        {
            startValue = endValue;
            endValue = getter();
            setter(startValue);
        }

        protected override void Apply(float t)
        {
            if (t == 0f)
            {
                setter(startValue);
            }
            else if (t == 1f)
            {
                setter(endValue);
            }
            else
            {
                setter(interpolate(startValue, endValue, t));
            }
        }
    }

    /// <summary>
    /// Swings a vector out along punch and back, vibrato half swings, the backward ones scaled by
    /// elasticity (0..1), shrinking to nothing: it ends exactly at the start value.
    /// </summary>
    internal sealed class PunchTween : Tween
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 punch;
        private readonly int vibrato;
        private readonly float elasticity;
        private Vector3 startValue;

        public PunchTween(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
            : base(target, duration, Ease.Linear)
        {
            this.getter = getter;
            this.setter = setter;
            this.punch = punch;
            this.vibrato = vibrato < 1 ? 1 : vibrato;
            this.elasticity = elasticity < 0f ? 0f : (elasticity > 1f ? 1f : elasticity);
        }

        protected override void SetUp()
        {
            startValue = getter();
        }

        protected override void Apply(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                setter(startValue);
                return;
            }
            double wave = Math.Sin(Math.PI * vibrato * t);
            if (wave < 0)
            {
                wave *= elasticity;
            }
            setter(startValue + punch * (float)(wave * (1 - t)));
        }
    }

    /// <summary>
    /// Shakes a position in x and y through random points, each roughly opposite the last
    /// (randomness: degrees of spread), vibrato points a second, fading out: it ends exactly at
    /// the start value. The points are drawn at start, so a restart replays the same shake.
    /// </summary>
    internal sealed class ShakeTween : Tween
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly float duration;
        private readonly float strength;
        private readonly int vibrato;
        private readonly float randomness;
        private Vector3 startValue;
        private Vector3[] offsets;

        public ShakeTween(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, float duration, float strength, int vibrato, float randomness)
            : base(target, duration, Ease.Linear)
        {
            this.getter = getter;
            this.setter = setter;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
        }

        protected override void SetUp()
        {
            startValue = getter();
            int points = Math.Max(1, (int)Math.Round(vibrato * duration));
            offsets = new Vector3[points + 2];
            System.Random random = TweenRunner.Random;
            double angle = random.NextDouble() * 360;
            for (int i = 1; i <= points; i++)
            {
                float amplitude = strength * (1f - (i - 1) / (float)points);
                double radians = angle * Math.PI / 180;
                offsets[i] = new Vector3((float)(Math.Cos(radians) * amplitude), (float)(Math.Sin(radians) * amplitude), 0f);
                angle += 180 + (random.NextDouble() * 2 - 1) * randomness;
            }
            offsets[0] = Vector3.zero;
            offsets[points + 1] = Vector3.zero;
        }

        protected override void Apply(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                setter(startValue);
                return;
            }
            float segments = offsets.Length - 1;
            float at = t * segments;
            int index = (int)at;
            Vector3 offset = Vector3.LerpUnclamped(offsets[index], offsets[index + 1], at - index);
            setter(startValue + offset);
        }
    }
}
