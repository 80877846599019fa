// Replacement for the DPCommon input library: drags that carry or turn their transform with a finger.
using System;
using UnityEngine;

namespace DPCommon
{
    public enum DPDragModeType
    {
        Idle,
        MoveTransform
    }

    /// <summary>
    /// Follows one finger pressed on its GameObject. The drag starts once the finger is more than
    /// startDistanceThreshold world units away from the press; a touch that ends before is no drag.
    /// Idle mode never drags.
    /// </summary>
    public abstract class DPDrag : MonoBehaviour
    {
        public delegate void DragHandler(DPDrag drag);

        public enum DragState
        {
            Idle,
            Dragging
        }

        [Serializable]
        public class DragSettings
        {
            /// <summary>
            /// Maps the finger to the world; the main camera when not set.
            /// </summary>
            public Camera raycastCamera;
            /// <summary>
            /// Above 0 the finger turns the transform around its pivot by its angular movement times this,
            /// instead of carrying it.
            /// </summary>
            public float rotationSpeed;
            public float startDistanceThreshold;
        }

        [SerializeField]
        private DragSettings settings = new DragSettings();
        [SerializeField]
        private DPDragModeType mode = DPDragModeType.MoveTransform;

        private DPTouch finger;
        private Vector3 pressPoint;
        private Vector2 lastScreen;

        public DragSettings Settings { get { return settings; } }
        public DragState State { get; private set; }

        public event DragHandler OnDragStart;
        public event DragHandler OnDragging;
        public event DragHandler OnDragEnd;

        public void SetMode(DPDragModeType mode)
        {
            this.mode = mode;
            if (mode == DPDragModeType.Idle)
            {
                Stop();
            }
        }

        /// <summary>
        /// Takes a finger pressed on this GameObject, unless another finger holds the drag.
        /// </summary>
        internal bool Take(DPTouch touch)
        {
            if (finger != null && DPInput.GetTouch(finger.fingerId) == finger)
            {
                return false;
            }
            finger = touch;
            pressPoint = DPInput.ToWorld(settings.raycastCamera, touch.position);
            lastScreen = touch.position;
            return true;
        }

        internal void Follow(DPTouch touch)
        {
            Vector3 point = DPInput.ToWorld(settings.raycastCamera, touch.position);
            if (State != DragState.Dragging)
            {
                if (mode == DPDragModeType.Idle || Vector2.Distance(point, pressPoint) <= settings.startDistanceThreshold)
                {
                    return;
                }
                State = DragState.Dragging;
                Raise(OnDragStart);
            }
            // Both ends through the current camera, so a camera following the carried object does not push it on.
            Carry(DPInput.ToWorld(settings.raycastCamera, lastScreen), point);
            lastScreen = touch.position;
            Raise(OnDragging);
        }

        /// <summary>
        /// A frame in which the held finger did not move.
        /// </summary>
        internal void Hold()
        {
            if (State == DragState.Dragging)
            {
                Raise(OnDragging);
            }
        }

        internal void Let(DPTouch touch)
        {
            if (finger == touch)
            {
                finger = null;
                Stop();
            }
        }

        private void Stop()
        {
            if (State == DragState.Dragging)
            {
                State = DragState.Idle;
                Raise(OnDragEnd);
            }
        }

        private void Raise(DragHandler handler)
        {
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Moves or turns the transform for a finger going from one world point to another.
        /// </summary>
        protected abstract void Carry(Vector3 from, Vector3 to);
    }

    /// <summary>
    /// A drag in the x/y plane: carries the transform by the finger's moves, keeping its z, or turns it around
    /// the z axis through its pivot.
    /// </summary>
    public class DPDrag2D : DPDrag
    {
        protected override void Carry(Vector3 from, Vector3 to)
        {
            if (Settings.rotationSpeed > 0f)
            {
                Vector3 pivot = transform.position;
                float turn = DeltaAngle(Angle(from - pivot), Angle(to - pivot)) * Settings.rotationSpeed;
                Vector3 euler = transform.localEulerAngles;
                transform.localEulerAngles = euler.CopyChangeZ(((euler.z + turn) % 360f + 360f) % 360f);
            }
            else
            {
                transform.position += new Vector3(to.x - from.x, to.y - from.y, 0f);
            }
        }

        private static float Angle(Vector3 direction)
        {
            return (float)(Math.Atan2(direction.y, direction.x) * 180.0 / Math.PI);
        }

        /// <summary>
        /// The shortest signed turn from one angle to another, in (-180, 180].
        /// </summary>
        private static float DeltaAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta <= -180f)
            {
                delta += 360f;
            }
            return delta;
        }
    }
}
