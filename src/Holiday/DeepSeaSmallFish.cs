using UnityEngine;
using DPCommon;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaSmallFish : DeepSeaFish
    {
        private Vector2 currentTargetPosition;

        public void SetTargetPosition(Vector2 targetPosition)
        {
            currentTargetPosition = targetPosition;
        }

        /// <summary>
        /// The target comes only from the group via SetTargetPosition, never from the boundaries.
        /// </summary>
        protected override void GetNewTargetPos()
        {
            this.targetPos = currentTargetPosition;
        }

        protected override void FishSwim(float delay, float swimSpeed)
        {
            // The passed delay and speed are ignored, so Flee is no faster than roaming here.
            base.FishSwim(Random.Range(0, 1.5f), this.swimSpeed);
        }
    }
}
