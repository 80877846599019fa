/*
 * Moves target to one of the randomPoint positions each time fallDownAnimation reaches frame
 * changeFrame, so whatever falls appears at a new random spot.
 */
using DRATEREX.Town.Core;
using UnityEngine;
using UnityEngine.Events;

namespace DRATEREX.Town.Holiday
{
    public class BeachRandomShow : ObjectInitializer
    {
        [SerializeField] Transform[] randomPoint;
        [SerializeField] Transform target;
        [SerializeField] StreetSVGAnimator fallDownAnimation;
        [SerializeField] int changeFrame;

        public override void Initialize()
        {
            base.Initialize();
            // OnDestroy removes this same listener.
            fallDownAnimation.OnFrameChange.AddListener(OnFrameChange);
        }

        void OnDestroy()
        {
            if (fallDownAnimation != null)
            {
                fallDownAnimation.OnFrameChange.RemoveListener(OnFrameChange);
            }
        }

        void OnFrameChange(StreetSVGAnimator animation, int frame)
        {
            if (frame == changeFrame)
            {
                ChangePosition();
            }
        }

        void ChangePosition()
        {
            // Random.Range with int arguments excludes the upper bound: with 3 points the index is
            // 0, 1 or 2. randomPoint must not be empty.
            int index = Random.Range(0, randomPoint.Length);
            target.position = randomPoint[index].position;
        }
    }

}
