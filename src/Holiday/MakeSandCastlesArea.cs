/*
 * Hover-only area where a full sand bucket builds the sand castle. While a BeachSandBucketItem
 * hovers, the castle manager is asked to grow by one stage, and the bucket is emptied only if it
 * did.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class MakeSandCastlesArea : ActionArea
    {
        [SerializeField]
        private SandCastlesMgr mSandCastles;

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
            if (bucket != null && !bucket.IsWrapped() && bucket.CurrentState == ObjectState.Active && bucket.IsFull)
            {
                // When the manager declines, for example because its pool is empty or the last
                // stage is already shown, the bucket stays full.
                if (mSandCastles.ChangeSandToNextState())
                {
                    bucket.SetBucketState(false);
                }
            }
        }
    }
}
