/*
 * When a fish animation completes, schedules a restart of the same animator after a random 1 to 5
 * second delay, so the fish loops with uneven pauses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using Town.Core;

    public class HolidayMountainFishingPoolFish : MonoBehaviour
    {
        private IEnumerator currentInvoke;
        public void OnAnimationCompleted(StreetSVGAnimator animator)
        {
            currentInvoke = InvokeHelper.Invoke(() => 
            {
                animator.Restart();
            }, Random.Range(1.0f, 5.0f));
        }
    }
}
