/*
 * Hover-only area that fills a sand bucket: it reacts when a BeachSandBucketItem is dragged over
 * it but never accepts a drop.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class BeachGetSandArea : ActionArea
    {
        public override bool CanItemTriggerHoverArea(ItemDraggable item)
        {
            return item is BeachSandBucketItem;
        }

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return false;
        }

        public override void OnItemHovering(ItemDraggable item)
        {
            base.OnItemHovering(item);

            BeachSandBucketItem bucket = item as BeachSandBucketItem;
            // Wrapped, inactive or already full buckets are left alone, so repeated hovering does
            // not refill one.
            if (bucket != null && !bucket.IsWrapped() && bucket.CurrentState == ObjectState.Active && !bucket.IsFull) {
                bucket.SetBucketState(true);
            }
        }
    }
}
