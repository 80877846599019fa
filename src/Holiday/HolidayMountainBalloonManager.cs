/*
 * Resets the balloon set once every balloon is broken. Each break notification checks all
 * balloons, and only when none is left intact does it call Reproduce on each one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayMountainBalloonManager : MonoBehaviour
    {
        [SerializeField]
        private List<HolidayMountainBalloon> balloons;

        public void OnBalloonBroken()
        {
            foreach (var balloon in balloons)
            {
                if (!balloon.IsBroken)
                {
                    // A single intact balloon ends the check, so nothing is reproduced yet.
                    return;
                }
            }
            foreach (var balloon in balloons)
            {
                balloon.Reproduce();
            }
        }
    }
}
