/*
 * Runs a ski lift seat that carries a placed item back and forth between two towers along a fixed
 * path. Each placement made after scene initialisation, while no ride is running, tweens the seat
 * along the waypoints in the current direction over 4 seconds. It also moves the camera to the
 * path's end, sets the tower switches, spins the wheels and flips the direction for the next ride.
 * The rider cannot be dragged until the tween completes, which also restores its face and stops
 * the wheels.
 */
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using DRATEREX.Town.Core;

    public class HolidayMountainSkiLiftSeatSlot : ActionAreaAttachSlot
    {
        [SerializeField]
        private HolidayMountainSkiLiftTower leftTower;

        [SerializeField]
        private HolidayMountainSkiLiftTower rightTower;
        
        [SerializeField]
        private CameraTweenerController cameraTweenerController;
        /// <summary>
        /// True means the next ride runs from waypoints[0] to the last waypoint; the value flips
        /// after every ride that starts.
        /// </summary>
        private bool isLeft = true;

        /// <summary>
        /// DOPath moves the seat's position through these points in order; reverseWaypoints mirrors
        /// them at runtime.
        /// </summary>
        private Vector3[] waypoints = new Vector3[] { new Vector3(24.03357f, 10.06084f, 0), new Vector3(29.2274f, 9.177796f, 0), new Vector3(35.75515f, 8.529625f, 0), new Vector3(41.39899f, 8.169005f, 0), new Vector3(46.10861f, 7.998252f, 0), new Vector3(53.92399f, 8.10679f, 0), new Vector3(60.11179f, 8.703561f, 0) };
        private Vector3[] reverseWaypoints = null;
        bool isSceneInit = false;

        Tweener slotTween;
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (slotTween != null)
            {
                slotTween.Kill();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The reversed path and the scene hook are set up only in play mode.
            if (Application.isPlaying)
            {
                InitReverseWaypoints();
                LocalSceneManager.Instance.OnSceneInitialized += OnSceneInited;
            }
        }
        private void OnSceneInited()
        {
            // Unsubscribes at once so the flag is set a single time.
            LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInited;
            isSceneInit = true;
        }
        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            // Items placed before scene init, or while the seat is still moving, are seated
            // without starting a ride.
            if (!isSceneInit || isAnimating())
            {
                return;
            }
            if (itemDraggable is Animal)
            {
                (itemDraggable as Animal).AnimalVisual.SetFace(AnimalFaceType.Happy, 0);
            }

            // The camera goes to where this ride ends: the last waypoint for a left start, the
            // first one otherwise.
            var targetPosition = isLeft ? waypoints[waypoints.Length - 1] : waypoints[0];
            // Seat and camera both take 4 s with InOutQuad, so they arrive together; the
            // completion callback restores the rider.
            slotTween = transform.DOPath(isLeft ? waypoints : reverseWaypoints, 4, PathType.Linear, PathMode.Full3D).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                OnSlotMoveComplete(itemDraggable);
            });
            cameraTweenerController.MoveCamera(targetPosition, 4, Ease.InOutQuad);
            
            // A left-start ride shows the left switch on and the right one off, and the reverse
            // otherwise. The same flag sets opposite wheel spin directions.
            leftTower.ToggleSwitch(isLeft);
            rightTower.ToggleSwitch(!isLeft);

            leftTower.ToggleWheel(true, isLeft);
            rightTower.ToggleWheel(true, !isLeft);

            // Flipped only after the towers have used the current direction.
            isLeft = !isLeft;
            // Dragging stays off for the whole ride and is re-enabled in OnSlotMoveComplete.
            itemDraggable.Drag.enabled = false;

            LocalSceneManager.Instance.SoundPlayer.Play("Mountains_SkiLift_Lift");
        }

        public override void InterruptAction(ItemDraggable item)
        {
            base.InterruptAction(item);
            // Only an animal has hands to switch back on.
            var animal = item as Animal;
            if (animal != null)
            {
                animal.LeftHandArea.ToggleArea(ObjectState.Active, true);
                animal.RightHandArea.ToggleArea(ObjectState.Active, true);
            }
        }

        private void InitReverseWaypoints()
        {
            // Builds the path back to front; for example, points A, B, C become C, B, A.
            reverseWaypoints = new Vector3[waypoints.Length];
            for(int i = 0; i < waypoints.Length; i ++ )
            {
                reverseWaypoints[i] = waypoints[waypoints.Length - 1 - i];
            }
        }

        private bool isAnimating()
        {
            // A stored tween counts only while DOTween still reports it as active.
            return slotTween != null && slotTween.IsActive();
        }

        /// <summary>
        /// Ends a ride by turning dragging back on, resetting an animal's face and stopping both
        /// wheels. The switches keep their last setting.
        /// </summary>
        private void OnSlotMoveComplete (ItemDraggable itemDraggable)
        {
            itemDraggable.Drag.enabled = true;
            if (itemDraggable is Animal)
            {
                (itemDraggable as Animal).AnimalVisual.SetFace(AnimalFaceType.Normal, 0);
            }
            leftTower.ToggleWheel(false);
            rightTower.ToggleWheel(false);
        }
    } 
}
