/*
 * Simulates a hot tub whose water level follows a tap and a plug, each toggled by touch. Each
 * touch flips tapOn or plugOpen, and UpdateWaterPCT then picks a target fill fraction. Update
 * moves the current fraction toward that target, which rescales the water, switches the mask
 * area's function on or off, and ends the drain visuals at empty. The drain visuals are a start
 * animation played forward, whose completion callback starts a looping animation; stopping them
 * plays the start animation in reverse. Initialize must run before any touch is handled, because
 * it subscribes the handlers.
 */
using DPCommon;
using DRATEREX.Town.Core;
using System;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaBathWater : MonoBehaviour, IInitializeable
    {
        /// <summary>
        /// Area whose function is switched on when the tub is nearly full and off when it is nearly
        /// empty; see UpdateAreaFunction.
        /// </summary>
        [SerializeField]
        private HolidaySpaFacialMaskArea maskArea;
        [SerializeField]
        private DPRaycastReceiver tap;
        [SerializeField]
        private DPRaycastReceiver plug;
        /// <summary>
        /// Its local Y scale is set directly to the fill fraction, so 1 is a full tub and 0 is
        /// flat.
        /// </summary>
        [SerializeField]
        private Transform waterTransform;
        [SerializeField]
        private EffectController tapWater;
        [SerializeField]
        private SVGImporter.SVGRenderer plugRender;
        [SerializeField]
        private StreetSVGAnimator plugWaterStart;
        [SerializeField]
        private StreetSVGAnimator plugWaterLoop;
        [SerializeField]
        private Color tapWaterColor = Color.white;

        private enum WaterState
        {
            Full,
            Filling,
            Draining,
            Empty
        }
        
        /// <summary>
        /// Fill fractions in the range 0 to 1. Both start at 1, so the tub begins full and Update
        /// does nothing until a target changes.
        /// </summary>
        private float currentWaterPCT = 1f;
        private float targetWaterPCT = 1f;
        private bool tapOn = false;
        private bool plugOpen = false;
        /// <summary>
        /// Id returned by the sound player for the drain sound, or null when none is playing. It
        /// keeps a second drain sound from starting and identifies the sound to stop.
        /// </summary>
        private int? drainSoundId = null;
        /// <summary>
        /// Completion action for the forward start animation; it is non-null only while
        /// OnAnimationFinish is registered on OnComplete.
        /// </summary>
        private Action animationCallback;

        public void Initialize()
        {
            tap.OnTouchAndRelease += HandleOnTapTouch;
            plug.OnTouchAndRelease += HandleOnPlugTouch;
            // The loop renderer stays hidden until the start animation completes and
            // ToggleWaterLoopAnimation enables it.
            plugWaterLoop.GetComponent<SVGImporter.SVGRenderer>().enabled = false;
        }
        
        private void HandleOnTapTouch(DPRaycastHit touch)
        {
            tapOn = !tapOn;
            ToggleTap(tapOn);
            UpdateWaterPCT();
        }

        private void HandleOnPlugTouch(DPRaycastHit touch)
        {
            if (plugWaterStart.isPlaying)
            {
                //Ignore touches while the plug animation is playing
                return;
            }

            plugOpen = !plugOpen;
            TogglePlug(plugOpen);
            UpdateWaterPCT();
        }

        /// <summary>
        /// Plays the faucet sound on both on and off. Turning the tap on with the plug already open
        /// restarts the drain visuals only if neither the loop nor the forward start animation is
        /// running, for example after UpdateWaterAnimation stopped them when the tub emptied.
        /// </summary>
        private void ToggleTap(bool on)
        {
            if (on)
            {
                tapWater.Play(tapWaterColor, 0f);
                if (plugOpen && !IsPlayingWaterLoop() && !IsPlayingDrainStart())
                {
                    StartDrainingAnimation();
                }
            }
            else
            {
                tapWater.Stop();
            }

            LocalSceneManager.Instance.SoundPlayer.Play("Spa_HotTub_Faucet", transform);
        }

        /// <summary>
        /// With the plug open the target is 0.2 if the tap runs and 0 if it does not. With the plug
        /// closed and the tap on the target is 1. With the plug closed and the tap off the previous
        /// target is left unchanged.
        /// </summary>
        private void UpdateWaterPCT()
        {
            if (plugOpen)
            {
                targetWaterPCT = tapOn ? 0.2f : 0f;
            }
            else if(tapOn)
            {
                targetWaterPCT = 1f;
            }
        }

        /// <summary>
        /// The plug sprite is hidden while the plug is open. The drain visuals change only while
        /// water remains, so toggling the plug on an empty tub is purely cosmetic.
        /// </summary>
        private void TogglePlug(bool open)
        {
            plugRender.enabled = !open;
            if (currentWaterPCT > 0f)
            {
                if (open)
                {
                    StartDrainingAnimation();
                }
                else
                {
                    StopDrainingAnimation();
                }
            }
        }

        private void Update()
        {
            // Exact float comparison works here because MoveTowards returns the target itself once
            // it is within reach, so updates stop at the target.
            if (currentWaterPCT != targetWaterPCT)
            {
                // The level moves 0.5 per second, so full to empty takes 2 seconds and full to 0.2
                // takes 1.6 seconds.
                currentWaterPCT = Mathf.MoveTowards(currentWaterPCT, targetWaterPCT, Time.deltaTime / 2);
                UpdateWater(currentWaterPCT);
                UpdateAreaFunction(currentWaterPCT);
                UpdateWaterAnimation(currentWaterPCT);
            }
        }

        private void UpdateWater(float pct)
        {
            waterTransform.localScale = waterTransform.localScale.CopyChangeY(pct);
        }

        private void UpdateAreaFunction(float pct)
        {
            // Hysteresis: the function is enabled above 0.9, disabled below 0.3 and unchanged in
            // between. For example, draining to 0.2 disables it, and it stays off until the level
            // passes 0.9 again.
            if(pct > 0.9f && !maskArea.FunctionEnabled)
            {
                maskArea.ToggleFunction(true);
            }
            else if(pct < 0.3f && maskArea.FunctionEnabled)
            {
                maskArea.ToggleFunction(false);
            }
        }

        private void UpdateWaterAnimation(float pct)
        {
            // Only a fully drained tub with the plug open stops the visuals; while the level is
            // held at 0.2 with the tap running, the drain keeps animating.
            if(plugOpen && pct == 0f)
            {
                StopDrainingAnimation();
            }
        }

        private void StartDrainingAnimation()
        {
            ToggleDrainSound(true);

            ToggleWaterStartAnimation(true, () =>
            {
                ToggleWaterLoopAnimation(true);
                plugWaterStart.GetComponent<SVGImporter.SVGRenderer>().enabled = false;
            });
        }

        /// <summary>
        /// Stopping a running start animation drops its pending callback, so the loop cannot begin
        /// afterwards. The start animation then plays in reverse from its end.
        /// </summary>
        private void StopDrainingAnimation()
        {
            ToggleDrainSound(false);

            StopWaterStartAnimation();
            ToggleWaterStartAnimation(false);

            if (IsPlayingWaterLoop())
            {
                ToggleWaterLoopAnimation(false);
            }
        }

        /// <summary>
        /// The start renderer is always enabled, and the animation plays from progress 0 forward or
        /// from 1 backward. A callback is stored only when none is pending, so a second forward
        /// play keeps the first callback; the reverse play passes none.
        /// </summary>
        private void ToggleWaterStartAnimation(bool on, Action callback = null)
        {
            plugWaterStart.GetComponent<SVGImporter.SVGRenderer>().enabled = true;
            plugWaterStart.direction = on;
            plugWaterStart.progress = on ? 0 : 1;
            plugWaterStart.Play();

            if(animationCallback == null && callback != null)
            {
                animationCallback = callback;
                plugWaterStart.OnComplete.AddListener(OnAnimationFinish);
            }
        }

        private void StopWaterStartAnimation()
        {
            if (plugWaterStart.isPlaying)
            {
                plugWaterStart.Stop();
                if(animationCallback != null)
                {
                    CleanAnimationCallback();
                }
            }
        }

        private void OnAnimationFinish(StreetSVGAnimator animator)
        {
            // The callback is copied and cleared before it is invoked, so the listener is removed
            // and the slot is free before the loop starts.
            var callback = animationCallback;
            CleanAnimationCallback();
            callback();
        }

        private bool IsPlayingAnimation()
        {
            return IsPlayingWaterLoop() || plugWaterStart.isPlaying;
        }

        private bool IsPlayingWaterLoop()
        {
            return plugWaterLoop.isPlaying;
        }

        private bool IsPlayingDrainStart()
        {
            // direction true is the forward play from StartDrainingAnimation; false is the reverse
            // play from StopDrainingAnimation.
            return plugWaterStart.isPlaying && plugWaterStart.direction == true;
        }

        private bool IsPlayingDrainEnd()
        {
            return plugWaterStart.isPlaying && plugWaterStart.direction == false;
        }

        private void CleanAnimationCallback()
        {
            plugWaterStart.OnComplete.RemoveListener(OnAnimationFinish);
            animationCallback = null;
        }

        private void ToggleWaterLoopAnimation(bool on)
        {
            // Starting shows the loop renderer and plays the loop only when it is not already
            // playing; stopping halts the loop and hides it again.
            if (on && !IsPlayingWaterLoop())
            {
                plugWaterLoop.GetComponent<SVGImporter.SVGRenderer>().enabled = true;
                plugWaterLoop.Play();
            }
            else if(IsPlayingWaterLoop())
            {
                plugWaterLoop.Stop();
                plugWaterLoop.GetComponent<SVGImporter.SVGRenderer>().enabled = false;
            }
        }

        private void ToggleDrainSound(bool on)
        {
            if (on)
            {
                // Both branches check drainSoundId, so repeated starts do not stack sounds and a
                // stop with no sound playing does nothing.
                if(!drainSoundId.HasValue)
                {
                    drainSoundId = LocalSceneManager.Instance.SoundPlayer.Play("Spa_HotTub_Drain", transform);
                }
            }
            else
            {
                if(drainSoundId.HasValue)
                {
                    LocalSceneManager.Instance.SoundPlayer.Stop(drainSoundId.Value, -1f);
                    drainSoundId = null;
                }
            }
        }
    }
}
