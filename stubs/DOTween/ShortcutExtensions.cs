// Replacement for DOTween: Transform shortcuts (move, scale, rotate, jump, path, kill, pause) and DOTweenPath.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens made on a Transform; the transform (or component) is their target.
    /// </summary>
    public static class ShortcutExtensions
    {
        private const int CurveSteps = 16;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToVector(target, duration, () => target.position, v => target.position = Snap(v, snapping), from => endValue);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(target, duration, () => target.position.x, endValue, snapping, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(target, duration, () => target.position.y, endValue, snapping, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToVector(target, duration, () => target.localPosition, v => target.localPosition = Snap(v, snapping), from => endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(target, duration, () => target.localPosition.y, endValue, snapping, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ToVector(target, duration, () => target.localScale, v => target.localScale = v, from => endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return target.DOLocalRotate(endValue, duration, mode);
            }
            return ToVector(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, from => RotationEnd(from, endValue, mode));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                // Turns about the transform's own axes, on top of the rotation it had when the tween started.
                Quaternion from = Quaternion.identity;
                return new Tweener(target, duration, () => from = target.localRotation, p => target.localRotation = from * Quaternion.Euler(endValue * p));
            }
            return ToVector(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, from => RotationEnd(from, endValue, mode));
        }

        /// <summary>
        /// Jumps to endValue in numJumps arcs of height jumpPower; the sequence's target is the transform.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(numJumps, 1);
            Vector3 from = Vector3.zero;
            Tweener arc = new Tweener(target, duration, () => from = target.position, p =>
            {
                float hop = p * jumps % 1f;
                Vector3 v = from + (endValue - from) * p;
                v.y += jumpPower * 4f * hop * (1f - hop);
                target.position = Snap(v, snapping);
            }).SetEase(Ease.Linear);
            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            return sequence.Append(arc);
        }

        /// <summary>
        /// Moves from the current position through the waypoints at a steady speed: straight lines, or a
        /// Catmull-Rom curve through every point.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            List<Vector3> line = null;
            float[] lengths = null;
            return new Tweener(target, duration, () =>
            {
                line = Polyline(target.position, path, pathType);
                lengths = new float[line.Count];
                for (int i = 1; i < line.Count; i++)
                {
                    lengths[i] = lengths[i - 1] + (line[i] - line[i - 1]).magnitude;
                }
            }, p => target.position = PointAt(line, lengths, p));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.SetPaused(target, true);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.SetPaused(target, false);
        }

        private static Tweener ToVector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                from = get();
                to = end(from);
            }, p => set(from + (to - from) * p));
        }

        // Tweens one axis; the other axes are read live, so X and Y tweens can run together.
        private static Tweener ToFloat(Transform target, float duration, Func<float> get, float to, bool snapping, Action<float> set)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = get(), p => set(Round(from + (to - from) * p, snapping)));
        }

        private static Vector3 RotationEnd(Vector3 from, Vector3 end, RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.FastBeyond360:
                    return end;
                default:
                    return from + new Vector3(ShortestTurn(from.x, end.x), ShortestTurn(from.y, end.y), ShortestTurn(from.z, end.z));
            }
        }

        // Signed turn from a to b in -180..180 degrees.
        private static float ShortestTurn(float a, float b)
        {
            float d = ((b - a) % 360f + 360f) % 360f;
            return d > 180f ? d - 360f : d;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return new Vector3(Round(v.x, snapping), Round(v.y, snapping), Round(v.z, snapping));
        }

        private static float Round(float value, bool snapping)
        {
            return snapping ? (float)Math.Round(value) : value;
        }

        private static List<Vector3> Polyline(Vector3 start, Vector3[] path, PathType pathType)
        {
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(path);
            if (pathType == PathType.Linear || points.Count < 3)
            {
                return points;
            }
            List<Vector3> line = new List<Vector3> { start };
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 a = points[Math.Max(i - 1, 0)], b = points[i], c = points[i + 1], d = points[Math.Min(i + 2, points.Count - 1)];
                for (int s = 1; s <= CurveSteps; s++)
                {
                    float u = s / (float)CurveSteps;
                    // Catmull-Rom: passes through b at u = 0 and c at u = 1.
                    line.Add((b * 2f + (c - a) * u + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (b * 3f - a - c * 3f + d) * (u * u * u)) * 0.5f);
                }
            }
            return line;
        }

        private static Vector3 PointAt(List<Vector3> line, float[] lengths, float p)
        {
            float distance = Math.Min(Math.Max(p, 0f), 1f) * lengths[lengths.Length - 1];
            for (int i = 1; i < line.Count; i++)
            {
                float segment = lengths[i] - lengths[i - 1];
                if (distance <= lengths[i] && segment > 0f)
                {
                    return line[i - 1] + (line[i] - line[i - 1]) * ((distance - lengths[i - 1]) / segment);
                }
            }
            return line[line.Count - 1];
        }
    }

    /// <summary>
    /// A path drawn in the editor: its waypoints and the ease curve to fly them with.
    /// </summary>
    public class DOTweenPath : MonoBehaviour
    {
        /// <summary>
        /// The component in this stub only holds the waypoints and the ease curve and never moves
        /// anything by itself, unlike DOTween's DOTweenPath, which builds its path tween from these
        /// settings and can play it on its own.
        /// </summary>
        public List<Vector3> wps = new List<Vector3>();
        public AnimationCurve easeCurve = new AnimationCurve();
    }
}
