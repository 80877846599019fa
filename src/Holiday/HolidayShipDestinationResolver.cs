/*
 * Keeps the ship's place on a looping route as a progress value in [0, 1), with an equal share for
 * each destination. A controller holding the lock sets an absolute or relative target. Update,
 * driven each frame by its owner, eases the current value toward that target along the shorter way
 * round the loop, wraps both values back into range and passes the new value to the callback.
 * Helper queries map a progress value to a destination leg, map a scene to its progress, and snap
 * a value to a nearby destination.
 */
using System;
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class HolidayShipDestinationResolver
    {
        private Action<float> OnProgressUpdate;
        private float currentProgress;
        private float targetProgress;

        private float nextProgress;

        /// <summary>
        /// When true, movement is capped at a third of the loop per second; when false, at two
        /// loops per second (see maxDeltaMovement).
        /// </summary>
        public bool ChangeWithBuffer = true;

        public HolidayShipDestinationResolver(HolidayScenes[] destinations, Action<float> progressUpdateCallback)
        {
            OnProgressUpdate = progressUpdateCallback;
            DestinationArray = destinations;
            // Four destinations give 0.25 each, so destination i sits at progress i * 0.25.
            ProgressPerDestination = 1f / DestinationArray.Length;
            ControllerLock = new HolidayShipNavigationLock();
        }

        public HolidayScenes[] DestinationArray { get; private set; }
        public float ProgressPerDestination { get; private set; }
        public float CurrentProgress { get { return currentProgress; } }
        /// <summary>
        /// Previous minus new current progress from the last Update step, so forward movement gives
        /// a negative value; GetNearestDestinationProgress and the wheel read its sign.
        /// </summary>
        public float DeltaProgress { get; private set; }
        public HolidayShipNavigationLock ControllerLock { get; private set; }
        /// <summary>
        /// Per-frame step cap: at 60 fps the buffered cap is about 0.0056 of the loop and the
        /// unbuffered cap about 0.033.
        /// </summary>
        private float maxDeltaMovement { get { return (ChangeWithBuffer ? 0.33333334f : 2f) * Time.deltaTime; } }

        /// <summary>
        /// Ignored unless user holds the lock. With immediately, the value jumps and the callback
        /// fires at once; otherwise Update eases toward the target.
        /// </summary>
        public void SetProgress(INavationLockUser user, float progress, bool immediately = false)
        {
            if (ControllerLock.CurrentUser == user)
            {
                targetProgress = progress;
                if (immediately)
                {
                    currentProgress = targetProgress;
                    FireEvent();
                }
            }
        }

        /// <summary>
        /// Adds to the target without wrapping. The target may leave [0, 1) and is only wrapped in
        /// ClampProgress once the current value crosses an end.
        /// </summary>
        public void SetDeltaProgress(INavationLockUser user, float deltaProgress)
        {
            if (ControllerLock.CurrentUser == user)
            {
                targetProgress += deltaProgress;
            }
        }

        public void Update()
        {
            // Exact float comparison; the easing stops once MoveTowards lands exactly on the
            // target, which it does on the final capped step.
            if (currentProgress != targetProgress)
            {
                nextProgress = MoveTowardsInCircle(currentProgress, targetProgress, maxDeltaMovement);
                DeltaProgress = currentProgress - nextProgress;
                currentProgress = nextProgress;
                ClampProgress();
                FireEvent();
            }
        }

        /// <summary>
        /// Shifts the target by a whole loop when the direct gap exceeds half a loop. From 0.9 to
        /// 0.1 this gives to = 1.1, so the step goes forward through 1 instead of back. The result
        /// may leave [0, 1) for ClampProgress to wrap.
        /// </summary>
        private float MoveTowardsInCircle(float from, float to, float maxDelta)
        {
            if (to - from > 0.5f)
            {
                to -= 1;
            }
            else if (to - from < -0.5f)
            {
                to += 1;
            }
            return Mathf.MoveTowards(from, to, maxDelta);
        }

        private void FireEvent()
        {
            if (OnProgressUpdate != null)
            {
                OnProgressUpdate(currentProgress);
            }
        }

        /// <summary>
        /// Subtracting the floor wraps into [0, 1): 1.02 becomes 0.02 and -0.03 becomes 0.97. The
        /// target is shifted by its own floor, not by the current value's.
        /// </summary>
        private void ClampProgress()
        {
            if (currentProgress >= 1 || currentProgress < 0)
            {
                currentProgress -= Mathf.Floor(currentProgress);
                targetProgress -= Mathf.Floor(targetProgress);
            }
        }

        /// <summary>
        /// The last matching entry wins; a scene that is not in the array gives 0, the same as the
        /// first destination.
        /// </summary>
        public float GetProgressByScene(HolidayScenes scene)
        {
            float progress = 0f;
            for (int i = 0; i < DestinationArray.Length; i++)
            {
                if (DestinationArray[i] == scene)
                {
                    progress = ProgressPerDestination * i;
                }
            }
            return progress;
        }

        public bool GetScenesLerp(float progress, out HolidayScenes from, out HolidayScenes to, out float lerp)
        {
            // For example, with four destinations, 0.6 gives destinationPosition 2.4, so the leg runs from
            // index 2 to index 3 at lerp 0.4. After the last destination the leg wraps round to
            // index 0.
            float destinationPosition = progress / ProgressPerDestination;
            // Progress must be below 1 here; 1 or more puts fromIndex past the end of the array.
            int fromIndex = Mathf.FloorToInt(destinationPosition);
            int toIndex = fromIndex + 1 >= DestinationArray.Length ? 0 : fromIndex + 1;
            lerp = destinationPosition - fromIndex;
            from = DestinationArray[fromIndex];
            to = DestinationArray[toIndex];
            return true;
        }

        /// <summary>
        /// Snaps to the start or the end of the current leg. With calculateDelta, the last step's
        /// direction biases the choice. Moving forward (DeltaProgress negative) uses threshold 0.1,
        /// so with four destinations 0.3 (lerp 0.2) snaps ahead to 0.5. Moving backward uses 0.9,
        /// so the value snaps back unless it is almost at the next destination.
        /// </summary>
        public float GetNearestDestinationProgress(float progress, bool calculateDelta = true)
        {
            float destinationPosition = progress / ProgressPerDestination;
            int fromIndex = Mathf.FloorToInt(destinationPosition);
            int toIndex = fromIndex + 1 >= DestinationArray.Length ? 0 : fromIndex + 1;
            float lerp = destinationPosition - fromIndex;

            float threshold = 0.5f;
            if (calculateDelta)
            {
                if(DeltaProgress > 0)
                {
                    threshold = 0.9f;
                }
                else if(DeltaProgress < 0)
                {
                    threshold = 0.1f;
                }
            }

            // On the wrapping leg toIndex is 0, so snapping forward past the last destination
            // gives progress 0.
            return ProgressPerDestination * (lerp > threshold ? toIndex : fromIndex);
        }
    }
}
