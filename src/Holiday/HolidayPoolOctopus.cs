/*
 * Drives a tappable octopus through four states: idle, tap animation played forward, looping play
 * with a water effect, and tap animation played backward back to idle. Touches act only in Idle or
 * Playing and are ignored during either transition, so the tap animator's completion callback
 * decides the next state. A separate splash animation shows while particles hit this object and
 * hides about 0.1 seconds after the last hit, timed in Update. Initialize must run first, since it
 * subscribes the touch handler and caches the three renderers.
 */
using DG.Tweening;
using DPCommon;
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayPoolOctopus : SaveableObjectStatic
    {
        private enum OctopusState
        {
            Idle,
            TransitionToPlay,
            Playing,
            TransitionToIdle
        }

        [SerializeField] private StreetSVGAnimator idleAnimator;
        [SerializeField] private StreetSVGAnimator tapAnimator;
        [SerializeField] private StreetSVGAnimator splashAniamtor;
        [SerializeField] private StreetSVGAnimator tapLoopAnimator;
        [SerializeField] private DPRaycastReceiver receiver;
        [SerializeField] private EffectController water;

        private SVGRenderer idleRender;
        private SVGRenderer tapRender;
        private SVGRenderer tapLoopRender;

        private OctopusState currentOctopusState = OctopusState.Idle;
        private bool splashShowing;
        private float stopSplashCountdown;

        public override void Initialize()
        {
            base.Initialize();

            // Outside play mode the touch subscription and renderer lookups are skipped.
            if (!Application.isPlaying)
            {
                return;
            }

            receiver.OnTouch += HandleOnTouch;

            this.idleRender = this.idleAnimator.GetComponent<SVGRenderer>();
            this.tapRender = this.tapAnimator.GetComponent<SVGRenderer>();
            this.tapLoopRender = this.tapLoopAnimator.GetComponent<SVGRenderer>();

            // Water starts off and is turned on only once the forward tap animation completes.
            ToggleWater(false);
        }

        private void HandleOnTouch(DPRaycastHit touch)
        {
            if (currentOctopusState == OctopusState.Idle)
            {
                currentOctopusState = OctopusState.TransitionToPlay;
                ToggleAnimation(true);
            }
            else if (currentOctopusState == OctopusState.Playing)
            {
                currentOctopusState = OctopusState.TransitionToIdle;
                ToggleAnimation(false);
                ToggleWater(false);
            }
        }

        /// <summary>
        /// True plays the tap frames forward from progress 0 (idle to play). False hides and stops
        /// the loop and plays the tap frames backward from progress 1.
        /// </summary>
        private void ToggleAnimation(bool direction)
        {
            if (direction)
            {
                this.idleRender.enabled = false;
                this.tapRender.enabled = true;
            }
            else
            {
                this.tapRender.enabled = true;
                this.tapLoopRender.enabled = false;
                this.tapLoopAnimator.Stop();
            }

            this.tapAnimator.progress = direction ? 0 : 1;
            this.tapAnimator.direction = direction;
            this.tapAnimator.Play();
            // The handler removes itself when it fires, so each run adds one listener that lasts
            // until that run completes.
            this.tapAnimator.OnComplete.AddListener(OnTapAnimationFinish);
        }

        private void OnTapAnimationFinish(StreetSVGAnimator animator)
        {
            animator.OnComplete.RemoveListener(OnTapAnimationFinish);
            // The state set by HandleOnTouch tells which direction just finished.
            if (currentOctopusState == OctopusState.TransitionToIdle)
            {
                this.idleRender.enabled = true;
                this.tapRender.enabled = false;
                currentOctopusState = OctopusState.Idle;
            }

            else if (currentOctopusState == OctopusState.TransitionToPlay)
            {
                // Forward run done: swap the tap frames for the looping animation and start the
                // water.
                ToggleWater(true);
                this.tapRender.enabled = false;

                this.tapLoopRender.enabled = true;
                this.tapLoopAnimator.Play();
                currentOctopusState = OctopusState.Playing;
            }
        }

        private void ToggleWater(bool on)
        {
            if (on)
            {
                water.Play();
            }
            else
            {
                water.Stop();
            }
        }

        private void OnParticleCollision(GameObject go)
        {
            if (!splashShowing)
            {
                splashShowing = true;
                ToggleSplash(splashShowing);
            }
            // Each collision restarts the 0.1 second window, so the splash stays on during steady
            // hits; at 60 fps, a hit every frame keeps the countdown above 0.08.
            stopSplashCountdown = 0.1f;
        }

        private void Update()
        {
            if (splashShowing)
            {
                // Counts down from the last collision; once it is 0 or below, the splash turns off
                // on the next frame.
                if (stopSplashCountdown > 0)
                {
                    stopSplashCountdown -= Time.deltaTime;
                }
                else
                {
                    splashShowing = false;
                    ToggleSplash(splashShowing);
                }
            }
        }

        private void ToggleSplash(bool on)
        {
            // The renderer is looked up on every call rather than cached.
            SVGRenderer splashRenderer = splashAniamtor.GetComponent<SVGRenderer>();
            splashRenderer.enabled = on;

            if (on)
            {
                splashAniamtor.Play();
            }
            else
            {
                splashAniamtor.Stop();
            }
        }
    }
}
