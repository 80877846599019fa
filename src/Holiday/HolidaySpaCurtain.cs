/*
 * Replays the curtain's animator at random intervals of 5 to 10 seconds, starting from Start; each
 * play schedules the next one.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaCurtain : MonoBehaviour
    {
        void Start()
        {
            InvokeAnimation();
        }

        void PlayAnimation()
        {
            GetComponent<StreetSVGAnimator>().Restart();
            InvokeAnimation();
        }

        void InvokeAnimation()
        {
            Invoke("PlayAnimation", Random.Range(5f, 10f));
        }
    }
}
