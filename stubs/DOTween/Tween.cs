// Stand-in for DOTween's Tween (DG.Tweening) and its update loop: a tween changes one value of one
// target over a duration, ticked by the engine loop (Engine.Ticked) on scaled time, or on unscaled
// time after SetUpdate(true). Only the members the game's scripts call are written.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween plays by itself: it is created playing and does its first step on the next tick of
    /// the loop, so SetDelay, From, SetEase, SetUpdate and the callbacks can be chained after the
    /// DO... call. After the delay, the first tick captures the start value and fires OnStart;
    /// every tick that advances it applies the value and fires OnUpdate; at the end it sets the end
    /// value exactly, fires OnComplete and is killed (unless OnComplete restarted it). A tween whose
    /// target has been destroyed stops without callbacks.
    /// </summary>
    public abstract class Tween
    {
        // Durations are summed in double and compared with this slack, so 60 frames of 1/60 s
        // make one second.
        private const double Epsilon = 1e-5;

        internal readonly UnityEngine.Object target;
        internal bool killed;

        private readonly float duration;
        private float delay;
        private Ease ease;
        private bool isIndependentUpdate;
        private Action onStart;
        private Action onUpdate;
        private Action onComplete;

        private double delayElapsed;
        private double elapsed;
        private bool setUp;
        private bool started;
        private bool complete;
        private int run;

        protected Tween(UnityEngine.Object target, float duration, Ease defaultEase)
        {
            this.target = target;
            this.duration = duration < 0f ? 0f : duration;
            ease = defaultEase;
            TweenRunner.Add(this);
        }

        /// <summary>
        /// The time position in seconds within the loop cycle (one run), the delay not counted.
        /// </summary>
        public float position
        {
            get
            {
                return complete || elapsed >= duration ? duration : (float)elapsed;
            }
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay < 0f ? 0f : delay;
            return this;
        }

        /// <summary>
        /// true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.
        /// </summary>
        public Tween SetUpdate(bool isIndependentUpdate)
        {
            this.isIndependentUpdate = isIndependentUpdate;
            return this;
        }

        /// <summary>
        /// Plays backwards: the target jumps to the given value now and tweens to the value it had.
        /// </summary>
        public Tween From()
        {
            if (!killed && !TargetGone())
            {
                SwapToFrom();
                setUp = true;
            }
            return this;
        }

        public Tween OnStart(Action action)
        {
            onStart = action;
            return this;
        }

        public Tween OnUpdate(Action action)
        {
            onUpdate = action;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// Playing from creation (during the delay too) until it completes or is killed.
        /// </summary>
        public bool IsPlaying()
        {
            return !killed && !complete;
        }

        /// <summary>
        /// Stops the tween where it is; with complete, first jumps to the end and fires OnComplete.
        /// Called through TweenExtensions.Kill, which (as in DOTween) takes a null tween.
        /// </summary>
        internal void DoKill(bool complete)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                GoToEnd();
            }
            killed = true;
        }

        /// <summary>
        /// Jumps to the end value and fires OnComplete, as if it had run to the end.
        /// </summary>
        public void Complete()
        {
            if (killed || complete)
            {
                return;
            }
            GoToEnd();
        }

        /// <summary>
        /// Puts the target back at the start value and plays again from the beginning, delay
        /// included; OnStart fires again.
        /// </summary>
        public void Restart()
        {
            if (killed)
            {
                return;
            }
            if (TargetGone())
            {
                killed = true;
                return;
            }
            if (setUp)
            {
                Apply(0f);
            }
            run++;
            delayElapsed = 0;
            elapsed = 0;
            started = false;
            complete = false;
        }

        /// <summary>
        /// Captures the start (and end) values.
        /// </summary>
        protected abstract void SetUp();

        /// <summary>
        /// Makes the value given to the DO call the start and the target's present value the end,
        /// and puts the target at the start.
        /// </summary>
        protected virtual void SwapToFrom()
        {
        }

        /// <summary>
        /// Sets the target at eased time t: 0 gives the start value and 1 the end value, exactly.
        /// </summary>
        protected abstract void Apply(float t);

        internal void Tick(float scaledDeltaTime, float unscaledDeltaTime)
        {
            if (killed || complete)
            {
                return;
            }
            if (TargetGone())
            {
                killed = true;
                return;
            }
            double dt = isIndependentUpdate ? unscaledDeltaTime : scaledDeltaTime;
            if (dt <= 0)
            {
                return;
            }
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Epsilon)
                {
                    return;
                }
                dt = Math.Max(0, delayElapsed - delay);
                if (!Begin())
                {
                    return;
                }
            }
            elapsed += dt;
            if (elapsed >= duration - Epsilon)
            {
                Finish();
                return;
            }
            Apply(EaseCurves.Evaluate(ease, (float)(elapsed / duration)));
            Fire(onUpdate, "OnUpdate");
        }

        /// <summary>
        /// Captures the values if From did not, and fires OnStart. False when the callback killed
        /// or restarted the tween.
        /// </summary>
        private bool Begin()
        {
            started = true;
            if (!setUp)
            {
                SetUp();
                setUp = true;
            }
            int current = run;
            Fire(onStart, "OnStart");
            return !killed && run == current && !TargetGone();
        }

        private void GoToEnd()
        {
            if (TargetGone())
            {
                killed = true;
                return;
            }
            if (!started && !Begin())
            {
                return;
            }
            Finish();
        }

        private void Finish()
        {
            complete = true;
            elapsed = duration;
            Apply(1f);
            int current = run;
            Fire(onUpdate, "OnUpdate");
            if (killed || run != current)
            {
                return;
            }
            Fire(onComplete, "OnComplete");
            // Killed once done, unless OnComplete restarted it.
            if (run == current)
            {
                killed = true;
            }
        }

        private void Fire(Action action, string what)
        {
            if (action != null)
            {
                Engine.Run(action, "DOTween " + what);
            }
        }

        private bool TargetGone()
        {
            // UnityEngine.Object's == gives Unity's fake null for destroyed objects.
            if (target == null)
            {
                return true;
            }
            Component component = target as Component;
            return component != null && component.gameObject == null;
        }
    }

    /// <summary>
    /// The list of live tweens, stepped once a frame by the engine loop.
    /// </summary>
    internal static class TweenRunner
    {
        private const int ShakeSeed = 12345;

        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            Engine.Ticked += Tick;
            Engine.Resetting += Reset;
        }

        /// <summary>
        /// Shakes draw from their own generator so they don't move the game's Random sequence.
        /// </summary>
        internal static System.Random Random { get; private set; } = new System.Random(ShakeSeed);

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        private static void Tick(float scaledDeltaTime, float unscaledDeltaTime)
        {
            // Tweens made during this pass (by callbacks) start on the next tick.
            int count = tweens.Count;
            for (int i = 0; i < count && i < tweens.Count; i++)
            {
                Tween tween = tweens[i];
                try
                {
                    tween.Tick(scaledDeltaTime, unscaledDeltaTime);
                }
                catch (Exception e)
                {
                    tween.killed = true;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        private static void Reset()
        {
            foreach (Tween tween in tweens)
            {
                tween.killed = true;
            }
            tweens.Clear();
            Random = new System.Random(ShakeSeed);
        }
    }

    /// <summary>
    /// DOTween's TweenExtensions.Kill: an extension, so a null tween is ignored.
    /// </summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }
    }
}
