// Replacement for DOTween: tweens, tweeners and sequences with their settings and controls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Common base of tweeners and sequences: delay, loops, ease, callbacks and the timeline.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        // Time since the tween started, delay included.
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal TweenCallback onPlay;
        internal Sequence owner;
        internal bool active = true;
        internal bool paused;
        internal bool started;
        internal bool completed;

        // Frame steps summed in float fall a hair short of whole durations; this much is close enough.
        private const float Epsilon = 1e-4f;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(duration, 0f);
            DOTween.Add(this);
        }

        internal bool TargetLost
        {
            get { return target is UnityEngine.Object obj && !obj; }
        }

        // Delay plus every loop; an endless tween counts one loop.
        internal float FullDuration
        {
            get { return delay + duration * Math.Max(loops, 1); }
        }

        /// <summary>
        /// Puts the tween at the given time (delay included); toEnd jumps to its final state.
        /// </summary>
        internal void Goto(float time, bool toEnd = false)
        {
            elapsed = time;
            if (completed || (!toEnd && time < delay - Epsilon))
            {
                return;
            }
            if (!started)
            {
                started = true;
                if (!toEnd && onPlay != null)
                {
                    onPlay();
                    if (!active)
                    {
                        return;
                    }
                }
            }
            float t = Math.Max(time - delay, 0f);
            int count = Math.Max(loops, 1);
            bool done = toEnd || duration <= 0f || (loops >= 0 && t >= duration * count - Epsilon);
            int loop = done ? count - 1 : (int)(t / duration);
            float position = done ? duration : t - loop * duration;
            Render(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position, loop);
            if (done && active && !completed)
            {
                completed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
                if (owner == null)
                {
                    Stop();
                }
            }
        }

        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Goto(elapsed, true);
            }
            Stop();
        }

        internal virtual void Stop()
        {
            active = false;
        }

        internal float Eased(float position)
        {
            return DOTween.Evaluate(ease, curve, duration > 0f ? position / duration : 1f);
        }

        /// <summary>
        /// Shows the state at a position within one loop (0..duration).
        /// </summary>
        internal abstract void Render(float position, int loop);
    }

    /// <summary>
    /// Tweens one value: captures its start when it first runs, then applies the eased progress.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly Action capture;
        private readonly Action<float> apply;
        private bool captured;

        internal Tweener(object target, float duration, Action capture, Action<float> apply) : base(target, duration)
        {
            this.capture = capture;
            this.apply = apply;
        }

        internal override void Render(float position, int loop)
        {
            if (!captured)
            {
                captured = true;
                if (capture != null)
                {
                    capture();
                }
            }
            apply(Eased(position));
        }
    }

    /// <summary>
    /// Plays tweens on one timeline: Append after everything so far, Join alongside the last one.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        private float lastStart;
        private int lastLoop = -1;

        internal Sequence() : base(null, 0f)
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween tween, bool join)
        {
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            tween.owner = this;
            lastStart = join ? lastStart : duration;
            children.Add(new KeyValuePair<float, Tween>(lastStart, tween));
            duration = Math.Max(duration, lastStart + tween.FullDuration);
        }

        internal override void Render(float position, int loop)
        {
            if (loop != lastLoop)
            {
                // A new loop plays the children again.
                lastLoop = loop;
                children.ForEach(c => c.Value.completed = false);
            }
            float time = Eased(position) * duration;
            foreach (KeyValuePair<float, Tween> child in children.ToArray())
            {
                Tween tween = child.Value;
                if (!tween.active || tween.paused || time < child.Key)
                {
                    continue;
                }
                if (tween.TargetLost)
                {
                    tween.Stop();
                    continue;
                }
                tween.Goto(Math.Min(time - child.Key, tween.FullDuration));
            }
        }

        internal override void Stop()
        {
            base.Stop();
            children.ForEach(c => c.Value.Stop());
        }
    }

    /// <summary>
    /// Settings chained on a tween; each returns the tween it was given.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, false);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, true);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// The action runs when the tween starts playing, after its delay.
        /// </summary>
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = Math.Max(delay, 0f);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.curve = animCurve;
            return t;
        }

        /// <summary>
        /// Plays the tween loops times (-1 = forever), restarting or going back and forth.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }
    }

    /// <summary>
    /// Controls and queries on a tween.
    /// </summary>
    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t)
        {
            return t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && !t.paused;
        }

        /// <summary>
        /// Stops the tween for good; with complete it first jumps to the end and runs OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t.Kill(complete);
        }
    }
}
