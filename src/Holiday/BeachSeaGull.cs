/*
 * Replays a seagull animation on a timer, one second after start and then every delayTime seconds,
 * until StopAnimation cancels it.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class BeachSeaGull : SaveableObjectStatic
    {
        [SerializeField]
        StreetSVGAnimator mAnimator;
        [SerializeField]
        float delayTime;
        public override void Initialize()
        {
            base.Initialize();
            if (Application.isPlaying)
            {
                ReStartAnimation();
            }
        }
        public void StopAnimation()
        {
            CancelInvoke("PlayAnimation");
        }

        public void ReStartAnimation()
        {
            // Each call adds its own repeating schedule, so calling it twice without StopAnimation
            // in between plays the animation on two timers.
            InvokeRepeating("PlayAnimation", 1, delayTime);
        }

        void PlayAnimation()
        {
            mAnimator.Restart();
        }
    }

}
