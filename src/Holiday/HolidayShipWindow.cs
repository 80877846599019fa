/*
 * Lets the player steer the ship by swiping across the window view or by tapping an island seen
 * through it. A touch on a receiver takes the lock and switches the resolver to fast unbuffered
 * movement. While that finger is down, its averaged horizontal motion is added to the progress
 * target each frame. After release the offset decays until it is small enough to snap to a nearby
 * destination, free the lock and restore buffered movement. Tapping an island ends any swipe and
 * sends the ship to that island's progress.
 */
using UnityEngine;
using DPCommon;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    [System.Serializable]
    public class HolidayShipIslandCollider
    {
        [SerializeField]
        private HolidayScenes Scene;
        [SerializeField]
        private DPTapChecker TapChecker;

        private System.Action<HolidayScenes, int> callback;

        public void Setup(System.Action<HolidayScenes, int> onTapCallback)
        {
            callback = onTapCallback;
            TapChecker.OnTap += OnTap;
        }

        private void OnTap(TapInfo info)
        {
            if (callback != null)
            {
                // Passes the tapping finger, so the window can ignore taps from a finger other
                // than the one swiping.
                callback.Invoke(Scene, info.FingerID);
            }
        }
    }

    public class HolidayShipWindow : MonoBehaviour, IShipNavigationController, INavationLockUser
    {
        /// <summary>
        /// Swipe scale: horizontal finger travel of one full screen height adds 0.27 progress.
        /// </summary>
        private const float MOVE_FACTOR = 0.27f;
        /// <summary>
        /// Once the decaying offset falls below this value, the swipe ends and the ship snaps to a
        /// destination.
        /// </summary>
        private const float RELEASE_DELTA_OFFSET = 0.005f;

        [SerializeField]
        private DPRaycastReceiver[] touchReceivers;
        [SerializeField]
        private HolidayShipIslandCollider[] islands;

        private HolidayShipDestinationResolver resolver;
        private int? fingerId;
        private float screenHeight;
        private float currentOffset;

        private DataStatistics offsetStatistics;

        void IShipNavigationController.Setup(HolidayShipDestinationResolver resolver)
        {
            this.resolver = resolver;

            // Read once at setup; later changes to the screen size are not picked up.
            screenHeight = Screen.height;

            for (int i = 0; i < touchReceivers.Length; i++)
            {
                touchReceivers[i].OnTouch += HandleOnTouch;
            }

            for (int i = 0; i < islands.Length; i++)
            {
                islands[i].Setup(OnIslandTap);
            }

            offsetStatistics = new DataStatistics(5);
        }

        private void OnIslandTap(HolidayScenes scene, int fingerId)
        {
            // During a swipe, taps from any other finger are ignored.
            if(this.fingerId.HasValue == false || this.fingerId.Value == fingerId)
            {
                MoveIslandToFront(scene);
            }
        }

        /// <summary>
        /// Ends any swipe first: ReleaseLock snaps and unlocks, then the window locks again only to
        /// set the island's progress, which Update approaches at the restored buffered speed. If
        /// another controller holds the lock, the tap changes nothing.
        /// </summary>
        private void MoveIslandToFront(HolidayScenes scene)
        {
            DPInput.Instance.OnTouchUp -= HandleOnTouchUp;
            this.fingerId = null;
            ReleaseLock();
            resolver.ControllerLock.Lock(this);
            resolver.SetProgress(this, resolver.GetProgressByScene(scene), false);
            resolver.ControllerLock.Unlock(this);
        }

        private void HandleOnTouch(DPRaycastHit touch)
        {
            // A swipe starts only when no finger is tracked and no controller holds the lock, so
            // it cannot take over from the wheel.
            if (fingerId.HasValue == false && resolver.ControllerLock.IsLocked == false)
            {
                fingerId = touch.touch.fingerId;

                resolver.ControllerLock.Lock(this);

                resolver.ChangeWithBuffer = false;

                DPInput.Instance.OnTouchUp += HandleOnTouchUp;
            }
        }

        private void HandleOnTouchUp(DPTouch touch)
        {
            if (fingerId.HasValue && fingerId.Value == touch.fingerId)
            {
                DPInput.Instance.OnTouchUp -= HandleOnTouchUp;
                fingerId = null;
                // Keeps part of the swipe speed as momentum, capped at 0.03 either way: an average
                // of 0.05 becomes 0.035, which is capped to 0.03.
                currentOffset = Mathf.Clamp(currentOffset * 0.7f, -0.03f, 0.03f);
            }
        }

        private void ReleaseLock()
        {
            offsetStatistics.Clear();
            currentOffset = 0f;

            float progress = resolver.CurrentProgress;
            resolver.SetProgress(this, resolver.GetNearestDestinationProgress(progress), false);

            resolver.ControllerLock.Unlock(this);

            resolver.ChangeWithBuffer = true;
        }

        private void Update()
        {
            if (resolver == null)
            {
                return;
            }

            if (fingerId.HasValue)
            {
                // Averages recent per-frame offsets to smooth the finger's motion.
                offsetStatistics.Append(GetOffset());
                currentOffset = offsetStatistics.Average();
            }
            else
            {
                // Decays by 7% per frame: 0.03 drops below 0.005 after about 25 frames.
                currentOffset = Mathf.Lerp(currentOffset, 0, 0.07f);
                // This is also true on every idle frame after a release; SetProgress and Unlock
                // then do nothing unless the window holds the lock.
                if (ShouldReleaseLock())
                {
                    ReleaseLock();
                }

            }

            // ReleaseLock sets the offset to zero, so a finished swipe stops adding to the target.
            if (currentOffset != 0)
            {
                UpdateProgress();
            }
        }

        private void OnDestroy()
        {
            // A finger still down on the window leaves this handler on the input singleton.
            DPInput.Instance.OnTouchUp -= HandleOnTouchUp;
        }

        private bool ShouldReleaseLock()
        {
            return Mathf.Abs(currentOffset) < RELEASE_DELTA_OFFSET;
        }

        private float GetOffset()
        {
            // Uses this frame's horizontal finger delta: 100 pixels on a 1000-pixel-high screen
            // gives 0.027.
            return DPInput.GetTouch(fingerId.Value).deltaPosition.x / screenHeight * MOVE_FACTOR;
        }

        private void UpdateProgress()
        {
            resolver.SetDeltaProgress(this, currentOffset);
        }
    }
}
