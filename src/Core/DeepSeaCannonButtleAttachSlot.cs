/*
 * Attach slot that shrinks the item it holds to 0.7 scale and restores full scale when that item
 * is sent out. The shrink is tweened over 0.3 s when an action attaches the item and set instantly
 * when the item is positioned. RedirectCurrentItem releases the first possessed item and tweens it
 * back to scale 1 over 0.4 s.
 */
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    public class DeepSeaCannonButtleAttachSlot : ActionAreaAttachSlot
    {
        public override bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
        {
            if(base.TriggerAction(item, useTween, desiredPosition))
            {
                // DOKill stops any tween still running on the item's transform, so an earlier
                // scale tween cannot fight the new one.
                item.transform.DOKill();
                item.transform.DOScale(0.7f, 0.3f);
                return true;
            }
            return false;
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            itemDraggable.transform.localScale = Vector3.one * 0.7f;
        }

        public void RedirectCurrentItem()
        {
            // With nothing possessed there is no item to release, so the call does nothing.
            if (possessedObjects.Count <= 0) {
                return;
            }
            ItemDraggable item = possessedObjects[0] as ItemDraggable;
            if (item) 
            {
                InterruptAction(item);
                item.transform.DOScale(1f, 0.4f);
            }
        }

        public void ItemFallDown(ItemDraggable item) 
        {
            // Passing null targets with the final flag set hands the item back to its own falling
            // behaviour.
            item.TryToAttach(null, null, true);
        } 
    }
}
