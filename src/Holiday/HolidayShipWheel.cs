/*
 * Steers the ship with a wheel and mirrors the ship's motion back onto the wheel. A tap takes the
 * lock, pushes the target one destination forward and releases after a second. A drag takes the
 * lock and feeds the averaged rotation of the drag object into the resolver as relative progress.
 * On release it snaps to a nearby destination and eases the wheel back to rest before freeing the
 * lock. When the ship moves while no drag is active, the visuals spin with it and the wheel sound
 * plays. After ten idle seconds a hint animation sways the wheel until the next interaction.
 */
using UnityEngine;
using DPCommon;
using DG.Tweening;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class HolidayShipWheel : MonoBehaviour, IShipNavigationController, IShipNavigationDisplayer, INavationLockUser
    {
        private const float TURNING_PROGRESS_FACTOR = 2f;

        [SerializeField]
        private Transform[] wheelVisuals;
        [SerializeField]
        private float turningFactor;

        private float currentAngle;
        private float previousAngle;
        private float delta;

        private DPDrag2D drag;
        private HolidayShipDestinationResolver resolver;
        /// <summary>
        /// Set by Lock and cleared by ReleaseLock; only taps check it. It tracks the wheel's own
        /// request, not whether the resolver lock was granted.
        /// </summary>
        private bool isLocking;
        private Tweener hintTweener;
        private Tweener rotateTweener;

        private bool turnLeft = true;

        private DataStatistics rotateStatistics;

        void IShipNavigationController.Setup(HolidayShipDestinationResolver resolver)
        {
            this.resolver = resolver;

            var tapChecker = this.GetComponent<DPTapChecker>();
            tapChecker.OnTap += OnTap;
            drag = this.GetComponentInChildren<DPDrag2D>();
            // The tap checker's distance also serves as the drag's start threshold, so both
            // gestures share one cut-off.
            drag.Settings.startDistanceThreshold = tapChecker.CheckTapDistance;
            drag.Settings.rotationSpeed = 1 / turningFactor;
            drag.OnDragStart += HandleOnDragStart;
            drag.OnDragging += HandleOnDragging;
            drag.OnDragEnd += HandleOnDragEnd;

            rotateStatistics = new DataStatistics(5);

            // Arms the first hint ten seconds after setup.
            InvokeShowHint();
        }

        private void HandleOnDragStart(DPDrag drag)
        {
            // The drag holds the lock until it ends: a tap's timed release and the last drag's
            // ease back are called off.
            CancelInvoke("ReleaseLock");
            if (rotateTweener != null)
            {
                rotateTweener.Kill();
            }
            Lock();
        }

        /// <summary>
        /// Snaps the target first, while the wheel still holds the lock, then eases the wheel back.
        /// The lock is freed only when that ease finishes.
        /// </summary>
        private void HandleOnDragEnd(DPDrag drag)
        {
            ResetToNearestDestination();
            RotateBack();
        }

        private void RotateBack()
        {
            // Resets the drag object's rotation so the next drag's angles start from zero,
            // matching previousAngle = 0.
            drag.transform.localEulerAngles = Vector3.zero;
            // Tweens the visuals from the accumulated angle to 0 over 0.3 seconds. The start value
            // is passed before currentAngle is zeroed below.
            rotateTweener = DOTween.To(MoveWheel, currentAngle, 0, 0.3f).OnComplete(ReleaseLock);
            rotateStatistics.Clear();
            currentAngle = 0f;
            previousAngle = 0f;
            turnLeft = true;
        }

        private void ResetToNearestDestination()
        {
            // Uses the last step's direction, so a drag that was moving forward snaps ahead once
            // it is past a tenth of the leg.
            resolver.SetProgress(this, resolver.GetNearestDestinationProgress(resolver.CurrentProgress), false);
        }

        private void OnTap(TapInfo info)
        {
            if (isLocking == false)
            {
                Lock();
                // Adds one destination share, 0.25 with four destinations. At the buffered speed
                // of a third of a loop per second the ship needs about 0.75 seconds, which fits
                // inside the one-second hold.
                resolver.SetDeltaProgress(this, resolver.ProgressPerDestination);
                Invoke("ReleaseLock", 1f);
            }
        }

        private void Lock()
        {
            isLocking = true;
            // The result is not checked. While another controller holds the lock, the wheel acts
            // locked but its progress changes are ignored.
            resolver.ControllerLock.Lock(this);
            CancelHint();
        }

        private void ReleaseLock()
        {
            // Unlock only clears the lock if the wheel holds it, so another controller's lock
            // stays.
            resolver.ControllerLock.Unlock(this);
            isLocking = false;
            InvokeShowHint();
        }

        private void HandleOnDragging(DPDrag drag)
        {
            delta = DeltaAngleInCircle(previousAngle, drag.transform.localEulerAngles.z);
            rotateStatistics.Append(delta);

            currentAngle += delta;
            MoveWheel(currentAngle);
            if (Mathf.Abs(delta) > 1)
            {
                PlaySound();
            }

            // Averaged degrees per drag event, divided by 360, doubled and negated. An average of
            // 9 degrees gives -0.05 progress, so a positive z rotation moves the ship backward.
            FireTurnEvent(-rotateStatistics.Average() / 360 * TURNING_PROGRESS_FACTOR);
            previousAngle = drag.transform.localEulerAngles.z;
        }

        /// <summary>
        /// Unwraps a jump across the 0/360 seam: from 350 to 10 gives 20 rather than -340.
        /// </summary>
        private float DeltaAngleInCircle(float from, float to)
        {
            if (to - from > 180)
            {
                to -= 360f;
            }
            else if (to - from < -180)
            {
                to += 360f;
            }
            return to - from;
        }

        private void MoveWheel(float angle)
        {
            for (int i = 0; i < wheelVisuals.Length; i++)
            {
                wheelVisuals[i].localEulerAngles = wheelVisuals[i].localEulerAngles.CopyChangeZ(angle * turningFactor);
            }
        }

		/// <summary>
		/// ID of the playing wheel sound; null means no sound is playing.
		/// </summary>
		private int? soundID = null;
        private float stopSoundCountdown;
        private void PlaySound()
        {
            if (soundID.HasValue == false)
            {
				soundID = LocalSceneManager.Instance.SoundPlayer.Play("Ship_Wheel", this.transform);
            }
            // Each call gives 0.1 more seconds of playback. Update stops the sound once no call
            // has refreshed the countdown for that long, so one sound instance covers continuous
            // turning.
            stopSoundCountdown = 0.1f;
        }

        private void Update()
        {
            if (soundID.HasValue)
            {
                if (stopSoundCountdown > 0)
                {
                    stopSoundCountdown -= Time.deltaTime;
                }
                else
                {
					LocalSceneManager.Instance.SoundPlayer.Stop(soundID.Value);
                    soundID = null;
                }
            }
        }

        private void FireTurnEvent(float deltaProgress)
        {
            resolver.SetDeltaProgress(this, deltaProgress);
        }

        private void InvokeShowHint()
        {
            this.CancelInvoke("ShowHint");
            this.Invoke("ShowHint", 10f);
        }

        private void ShowHint()
        {
            CancelHint();
            // Sways the visuals between 0 and 60 degrees (MoveWheel multiplies by turningFactor)
            // and back over two-second halves, looping until CancelHint kills it.
            hintTweener = DOTween.To(MoveWheel, 0, 60 / turningFactor, 2).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        private void CancelHint()
        {
            this.CancelInvoke("ShowHint");
            if (hintTweener != null)
            {
                hintTweener.Kill();
                hintTweener = null;
            }
        }

        void OnDestroy()
        {
            // Kills running tweens so they stop setting a destroyed object's visuals.
            CancelHint();
            if (rotateTweener != null && rotateTweener.IsPlaying())
            {
                rotateTweener.Kill();
            }

        }

        void IShipNavigationDisplayer.Setup(HolidayShipDestinationResolver resolver)
        {

        }

        void IShipNavigationDisplayer.SetDestination(HolidayScenes from, HolidayScenes to, float lerp)
        {
            // Skipped while dragging, because the drag already drives the visuals. Otherwise each
            // change restarts the hint timer and spins the wheel. A forward step of 0.01
            // (DeltaProgress -0.01) adds 1.2 to currentAngle, and the visuals are set to minus the
            // accumulated angle times turningFactor.
            if (drag.State != DPDrag.DragState.Dragging)
            {
                CancelHint();
                InvokeShowHint();

                currentAngle -= resolver.DeltaProgress * 120;
                MoveWheel(-currentAngle);
                // No wheel sound plays while a scene load is in progress.
                if(TownLoader.IsLoading() == false)
                {
                    PlaySound();
                }
            }
        }
    }
}
