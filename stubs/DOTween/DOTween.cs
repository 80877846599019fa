// Replacement for DOTween: the tween manager (engine hooks, To, Sequence, Kill), enums, delegates and eases.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
        InOutQuad,
        InOutCubic,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        /// <summary>Turns the shortest way to the end angles.</summary>
        Fast,
        /// <summary>Turns through every degree up to the end angles (1080 = three full turns).</summary>
        FastBeyond360,
        /// <summary>Adds the value to the local rotation.</summary>
        LocalAxisAdd
    }

    /// <summary>
    /// Keeps every live tween and advances them on the engine loop.
    /// </summary>
    public static class DOTween
    {
        // Root and nested tweens alike, in creation order; nested ones are driven by their sequence.
        private static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Tweens a float through a setter from one value to another. The setter's object is the target.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(setter.Target, duration, null, p => setter(startValue + (endValue - startValue) * p));
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Kills every tween on the target (completing them first when asked) and returns how many.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            List<Tween> found = WithTarget(target);
            foreach (Tween tween in found)
            {
                tween.Kill(complete);
            }
            return found.Count;
        }

        internal static int SetPaused(object target, bool paused)
        {
            int count = 0;
            foreach (Tween tween in WithTarget(target))
            {
                if (tween.paused != paused)
                {
                    tween.paused = paused;
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        /// <summary>
        /// Called by EngineLoop.Frame: advances every playing root tween by deltaTime. Tweens made during
        /// this pass get their first step on the next frame.
        /// </summary>
        internal static void EngineUpdate(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || tween.paused || tween.owner != null)
                {
                    continue;
                }
                if (tween.TargetLost)
                {
                    tween.Stop();
                    continue;
                }
                tween.Goto(tween.elapsed + deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>
        /// Called by EngineLoop.Reset: drops every tween without callbacks.
        /// </summary>
        internal static void EngineReset()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
            }
            tweens.Clear();
        }

        private static List<Tween> WithTarget(object target)
        {
            // As in DOTween, a tween nested in a sequence is controlled only through its sequence.
            return tweens.FindAll(t => t.active && t.owner == null && t.target != null && ReferenceEquals(t.target, target));
        }

        /// <summary>
        /// Maps linear progress 0..1 to eased progress (OutBack overshoots 1).
        /// </summary>
        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
            {
                // A curve without keys counts as linear.
                return curve.length == 0 ? t : curve.Evaluate(t);
            }
            switch (ease)
            {
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.OutBack:
                    const float overshoot = 1.70158f;
                    float u = t - 1f;
                    return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
                default:
                    return t;
            }
        }
    }
}
