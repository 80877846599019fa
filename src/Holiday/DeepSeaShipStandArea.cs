/*
 * Attach slot that spins a rudder while an item stands in it. Positioning an item starts the
 * rotation, and interrupting the action stops it.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaShipStandArea : ActionAreaAttachSlot
    {
        [SerializeField]
        private Transform rudderTransform = null;

        private bool canRotate = false;
        private float addTime = 0;
        private float rotateSpeed;

        public override void Initialize()
        {
            base.Initialize();
            canRotate = false;
            addTime = 0;
        }

        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
        {
            base.PositionItem(itemDraggable, useTween, desiredPosition);
            canRotate = true;
            // Integer Random.Range excludes its maximum, so the first speed is 100 to 149 degrees
            // per second about z.
            rotateSpeed = Random.Range(100, 150);
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);
            // addTime is not cleared here, only in Initialize, so the next standing item resumes
            // the timer where it stopped.
            canRotate = false;
        }

        void Update()
        {
            if (canRotate)
            {
                addTime += Time.deltaTime;
                rudderTransform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
                // Every 5 s a new speed from -100 to 99 is drawn, so the rudder can slow, stop or
                // reverse.
                if (addTime > 5)
                {
                    addTime = 0;
                    rotateSpeed = Random.Range(-100, 100);
                }
            }
        }
    }
}
