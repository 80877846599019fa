/*
 * Moves a shared target transform around a plane-bounded area and hands each fish in the group its
 * own offset copy of the target. Each move sets the fish targets, then tweens TargetTransform
 * toward the group target. On completion, after a further 1 to 3 s delay, it repeats. The group
 * only supplies the targets. Each DeepSeaSmallFish reads its target the next time its own swim
 * starts.
 */
using UnityEngine;
using DPCommon;
using DG.Tweening;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaSmallFishGroup : SaveableObjectStatic
    {
        [SerializeField]
        private DeepSeaSmallFish[] fishGroup = null;

        [SerializeField]
        private DPPlane boundaries = null;

        [SerializeField]
        private Transform TargetTransform = null;

        [SerializeField]
        private float swimSpeed = 1f;

        private Vector2 swimAreaMin;

        private Vector2 swimAreaMax;

        private Vector2 targetPos;
        protected Tweener swimTween = null;

        public override void Initialize()
        {
            base.Initialize();

            // The plane's position is its centre, so half of its width and height is subtracted
            // and added.
            swimAreaMin = new Vector2(boundaries.transform.position.x - boundaries.width * 0.5f, 
                boundaries.transform.position.y - boundaries.height * 0.5f);

            swimAreaMax = new Vector2(boundaries.transform.position.x + boundaries.width * 0.5f, 
                boundaries.transform.position.y + boundaries.height * 0.5f);

            // Initialize can run outside play mode, where the endless tween loop is not started.
            if (Application.isPlaying)
            {
                SwimToRandomPosition();
            }
        }

        private void OnDestroy()
        {
            if (this.swimTween != null)
            {
                this.swimTween.Kill(false);
            }
        }

        private void SwimToRandomPosition()
        {
            this.FishSwim(Random.Range(1f, 3f), swimSpeed);
        }

        private void FishSwim(float delay, float swimSpeed)
        {
            this.GetNewTargetPos();
            for(int i = 0; i < fishGroup.Length; i++)
            {
                // Each fish gets the same random offset, 0.5 to 3, on both x and y. The fish
                // therefore scatter along a diagonal up and to the right of the group target.
                fishGroup[i].SetTargetPosition(targetPos + Vector2.one * Random.Range(0.5f, 3f));
            }
            // Distance is measured from TargetTransform, while GetNewTargetPos measures from this
            // object's own position and scale.
            float duration = Vector2.Distance(TargetTransform.position, this.targetPos) / swimSpeed;
            this.swimTween = TargetTransform.DOMove(this.targetPos, duration, false).SetDelay(delay).SetEase(Ease.InOutCubic).OnComplete(this.SwimToRandomPosition);
        }

        private void GetNewTargetPos()
        {
            // Uses the same target rules as DeepSeaFish, always applying its Big/Group edge case.
            Vector2 from = transform.position;
            this.targetPos.x = Random.Range(this.swimAreaMin.x, this.swimAreaMax.x);
            this.targetPos.y = Random.Range(this.swimAreaMin.y, this.swimAreaMax.y);
            float yDistance = Mathf.Abs(from.y - this.targetPos.y);
            float xDistance = Mathf.Abs(from.x - this.targetPos.x);
            // If the vertical move would be longer, x is pushed further by the vertical distance.
            // From (0,0) to (2,5), x becomes 7.
            if (yDistance > xDistance)
            {
                if (from.x < this.targetPos.x)
                {
                    this.targetPos.x += yDistance;
                }
                else
                {
                    this.targetPos.x -= yDistance;
                }
            }

            // With positive scale, any target on the right is replaced by a point 8 units beyond
            // the left edge.
            if (from.x <= this.targetPos.x && transform.localScale.x > 0f)
            {
                this.targetPos.x = this.swimAreaMin.x - 8f;
            }
            if (from.x >= this.targetPos.x) {
                // With negative scale and this object not beyond the right edge, a target on the
                // left is replaced by a point 8 units past the right edge.
                if(transform.localScale.x < 0f && from.x <= this.swimAreaMax.x)
                {
                    this.targetPos.x = this.swimAreaMax.x + 8f;
                }
            }
        }
    }
}
