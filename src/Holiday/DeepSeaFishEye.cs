/*
 * Replays a fish-eye animation at random intervals between half of intervalTime and all of it.
 * With the default 10, that is every 5 to 10 s. Each firing draws a new interval and resets the
 * counter.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaFishEye : MonoBehaviour
    {
        [SerializeField]
        private StreetSVGAnimator fishEyeAnimator = null;

        [SerializeField]
        private float intervalTime = 10f;
        private float addTime = 0;
        
        private float randomIntervalTime;

        private void Awake()
        {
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
                addTime = 0;
            }
        }
    }
}
