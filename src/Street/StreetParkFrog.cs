/*
 * Drives a frog's idle behaviour with three animators, of which only one of click, look-around and
 * blink is active at a time. Update counts two timers down and triggers look-around or blink when
 * each runs out; each animation then resets its own timer. A click from outside plays the click
 * animation and the sound, unless one is already playing, and pushes both timers back.
 */
using UnityEngine;

namespace DRATEREX.Town.Street
{
    using DRATEREX.Town.Core;

    public class StreetParkFrog : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private StreetSVGAnimator click;

        [SerializeField]
        private StreetSVGAnimator lookAround;

        [SerializeField]
        private StreetSVGAnimator blink;

        private float blinkCountdown;
        private float lookAroundCountdown;

        public void Initialize()
        {
            click.gameObject.SetActive(false);
            lookAround.gameObject.SetActive(false);
            blink.gameObject.SetActive(false);

            // lookAroundCountdown starts at 0, so the first Update after this switches straight
            // from blink to look-around.
            DoBlink();
        }

        /// <summary>
        /// Look-around is checked before blink. When both are due in the same frame, the
        /// look-around reset also resets the blink timer, so the blink waits.
        /// </summary>
        private void Update()
        {
            if (lookAroundCountdown > 0)
            {
                lookAroundCountdown -= Time.deltaTime;
            }
            else
            {
                DoLookAround();
            }

            if (blinkCountdown > 0)
            {
                blinkCountdown -= Time.deltaTime;
            }
            else
            {
                DoBlink();
            }
        }

        private void DoBlink()
        {
            click.gameObject.SetActive(false);
            lookAround.gameObject.SetActive(false);
            blink.gameObject.SetActive(true);
            blink.Play();
            ResetBlinkCountdown();
        }

        private void DoLookAround()
        {
            click.gameObject.SetActive(false);
            lookAround.gameObject.SetActive(true);
            blink.gameObject.SetActive(false);
            lookAround.Play();
            ResetLookAroundCountdown();
        }

        private void DoClickAnimation()
        {
            // Clicks during a running click animation are ignored, so the sound does not stack.
            if (click.isPlaying)
            {
                return;
            }
            click.gameObject.SetActive(true);
            lookAround.gameObject.SetActive(false);
            blink.gameObject.SetActive(false);
            click.Play();
            LocalSceneManager.Instance.SoundPlayer.Play("Frog", transform);
            // Clicking delays both idle animations through the look-around reset.
            ResetLookAroundCountdown();
        }

        private void ResetBlinkCountdown()
        {
			// The next blink comes in 1.6 to 2.4 seconds.
			blinkCountdown = Random.Range(0.8f, 1.2f) * 2f;
        }

        private void ResetLookAroundCountdown()
        {
            // Look-around follows in 8 to 12 seconds, and the blink timer is replaced with 3.2 to
            // 4.8 seconds, whatever it held before.
            lookAroundCountdown = Random.Range(0.8f, 1.2f) * 10f;
			blinkCountdown = Random.Range(0.8f, 1.2f) * 4f;
        }

        public void PlayClickAnimation()
        {
            DoClickAnimation();
        }
    }
}
