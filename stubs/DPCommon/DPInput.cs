// Replacement for the DPCommon input library: fingers fed by the host, hit testing, touches and touch receivers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DPCommon
{
    /// <summary>
    /// One finger on the screen. Positions are in screen pixels.
    /// </summary>
    public class DPTouch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        /// <summary>
        /// Pixels moved since the previous frame (zero while the finger rests).
        /// </summary>
        public Vector2 deltaPosition { get; internal set; }

        // The GameObject hit on press and its receivers and drags, which keep this finger until release.
        internal GameObject target;
        internal readonly List<DPRaycastReceiver> receivers = new List<DPRaycastReceiver>();
        internal readonly List<DPDrag> drags = new List<DPDrag>();
        internal bool movedThisFrame;
    }

    /// <summary>
    /// What a receiver is told about a finger: the touch and where it is in the world.
    /// </summary>
    public class DPRaycastHit
    {
        public DPTouch touch;
        public Vector3 worldPosition;
    }

    /// <summary>
    /// Raises touch events for fingers pressed on the collider of its GameObject.
    /// </summary>
    public class DPRaycastReceiver : MonoBehaviour
    {
        public delegate void TouchHandler(DPRaycastHit touch);

        public event TouchHandler OnTouch;
        public event TouchHandler OnTouching;
        public event TouchHandler OnRelease;
        /// <summary>
        /// Raised on release when the finger went down and came up on this receiver.
        /// </summary>
        public event TouchHandler OnTouchAndRelease;

        internal enum Kind { Touch, Touching, Release, TouchAndRelease }

        internal void Raise(Kind kind, DPTouch touch)
        {
            TouchHandler handler = kind == Kind.Touch ? OnTouch : kind == Kind.Touching ? OnTouching
                : kind == Kind.Release ? OnRelease : OnTouchAndRelease;
            if (handler != null)
            {
                // The world point lies on this receiver's plane.
                Vector3 world = DPInput.ToWorld(null, touch.position).CopyChangeZ(transform.position.z);
                handler(new DPRaycastHit { touch = touch, worldPosition = world });
            }
        }
    }

    /// <summary>
    /// The input hub. The host feeds fingers with Press, Move and Release; each call hit-tests and raises
    /// the events at once. Every frame, held fingers that did not move raise touching and dragging again.
    /// </summary>
    public class DPInput : MonoBehaviour
    {
        private static DPInput instance;
        private readonly Dictionary<int, DPTouch> touches = new Dictionary<int, DPTouch>();

        public event Action<DPTouch> OnTouchUp;

        public static DPInput Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("DPInput").AddComponent<DPInput>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The held finger with this id, or null.
        /// </summary>
        public static DPTouch GetTouch(int fingerId)
        {
            DPTouch touch;
            return Instance.touches.TryGetValue(fingerId, out touch) ? touch : null;
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        public void Press(Vector2 screenPosition, int fingerId = 0)
        {
            if (touches.ContainsKey(fingerId))
            {
                Release(touches[fingerId].position, fingerId);
            }
            var touch = new DPTouch { fingerId = fingerId, position = screenPosition, deltaPosition = Vector2.zero };
            touches[fingerId] = touch;
            touch.target = HitTarget(screenPosition);
            if (touch.target == null)
            {
                return;
            }
            foreach (var receiver in touch.target.GetComponents<DPRaycastReceiver>())
            {
                if (receiver.enabled)
                {
                    touch.receivers.Add(receiver);
                }
            }
            foreach (var drag in touch.target.GetComponents<DPDrag>())
            {
                if (drag.enabled && drag.Take(touch))
                {
                    touch.drags.Add(drag);
                }
            }
            RaiseReceivers(touch, DPRaycastReceiver.Kind.Touch);
        }

        public void Move(Vector2 screenPosition, int fingerId = 0)
        {
            DPTouch touch;
            if (!touches.TryGetValue(fingerId, out touch))
            {
                return;
            }
            touch.deltaPosition += screenPosition - touch.position;
            touch.position = screenPosition;
            touch.movedThisFrame = true;
            foreach (var drag in touch.drags.ToArray())
            {
                if (drag != null && drag.enabled)
                {
                    drag.Follow(touch);
                }
            }
            RaiseReceivers(touch, DPRaycastReceiver.Kind.Touching);
        }

        public void Release(Vector2 screenPosition, int fingerId = 0)
        {
            DPTouch touch;
            if (!touches.TryGetValue(fingerId, out touch))
            {
                return;
            }
            touch.deltaPosition += screenPosition - touch.position;
            touch.position = screenPosition;
            touches.Remove(fingerId);
            // Receivers hear the release before the drags end, so a receiver can still see a drag in progress.
            bool upOnTarget = touch.target != null && HitTarget(screenPosition) == touch.target;
            RaiseReceivers(touch, DPRaycastReceiver.Kind.Release);
            if (upOnTarget)
            {
                RaiseReceivers(touch, DPRaycastReceiver.Kind.TouchAndRelease);
            }
            foreach (var drag in touch.drags.ToArray())
            {
                if (drag != null)
                {
                    drag.Let(touch);
                }
            }
            if (OnTouchUp != null)
            {
                OnTouchUp(touch);
            }
        }

        private void Update()
        {
            foreach (var touch in new List<DPTouch>(touches.Values))
            {
                if (touch.movedThisFrame)
                {
                    continue;
                }
                foreach (var drag in touch.drags.ToArray())
                {
                    if (drag != null && drag.enabled)
                    {
                        drag.Hold();
                    }
                }
                RaiseReceivers(touch, DPRaycastReceiver.Kind.Touching);
            }
        }

        private void LateUpdate()
        {
            foreach (var touch in touches.Values)
            {
                touch.deltaPosition = Vector2.zero;
                touch.movedThisFrame = false;
            }
        }

        private void RaiseReceivers(DPTouch touch, DPRaycastReceiver.Kind kind)
        {
            foreach (var receiver in touch.receivers.ToArray())
            {
                if (receiver != null && receiver.enabled && receiver.gameObject.activeInHierarchy)
                {
                    receiver.Raise(kind, touch);
                }
            }
        }

        /// <summary>
        /// The front-most collider's GameObject that carries an enabled receiver, or an enabled drag and no receiver
        /// (an object whose receivers are switched off takes no touch and no drag). A hit lying under another hit's
        /// object (an item placed in an area) is in front of it; otherwise the order of OverlapPointAll holds.
        /// </summary>
        private static GameObject HitTarget(Vector2 screenPosition)
        {
            GameObject front = null;
            foreach (var collider in Physics2D.OverlapPointAll(ToWorld(null, screenPosition)))
            {
                if (front != null && !collider.transform.IsChildOf(front.transform))
                {
                    continue;
                }
                foreach (var receiver in collider.GetComponents<DPRaycastReceiver>())
                {
                    if (receiver.enabled)
                    {
                        front = collider.gameObject;
                    }
                }
                foreach (var drag in collider.GetComponents<DPDrag>())
                {
                    if (drag.enabled && collider.GetComponent<DPRaycastReceiver>() == null)
                    {
                        front = collider.gameObject;
                    }
                }
            }
            return front;
        }

        /// <summary>
        /// Screen pixels to world units through the given camera, or the main camera.
        /// </summary>
        internal static Vector3 ToWorld(Camera camera, Vector2 screenPosition)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            return camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
        }
    }
}
