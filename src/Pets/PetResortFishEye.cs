/*
 * Replays an SVG animation at random intervals. Each frame adds the elapsed time to a counter.
 * Once the counter passes a threshold drawn between half of intervalTime and intervalTime, the
 * animator restarts, a new threshold is drawn and the counter resets.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetResortFishEye : MonoBehaviour
    {
        [SerializeField] private StreetSVGAnimator fishEyeAnimator;
        [SerializeField] private float intervalTime = 10f;

        private float addTime;
        private float randomIntervalTime;

        private void Awake()
        {
            // With the default of 10, the first restart comes after 5 to 10 seconds of play.
            randomIntervalTime = Random.Range(intervalTime * 0.5f, intervalTime);
        }

        private void Update()
        {
            addTime += Time.deltaTime;
            if(addTime > randomIntervalTime)
            {
                if(fishEyeAnimator)
                {
                    fishEyeAnimator.Restart();
                }

                randomIntervalTime = Random.Range(intervalTime * 0.5f, intervalTime);
                addTime = 0f;
            }
        }
    }
}
