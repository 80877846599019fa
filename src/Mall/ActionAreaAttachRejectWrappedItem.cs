/*
 * An attach area with a canWrap flag. When it is true, wrapped items are refused. When it is
 * false, an item acting in the area has wrapping disabled on its effect manager until the action
 * is interrupted.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class ActionAreaAttachRejectWrappedItem : ActionAreaAttach
    {
        [SerializeField]
        private bool canWrap;

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            // This check runs before the base rules, so a wrapped item is refused even with
            // ignoreActiveStatus.
            if (canWrap && item.IsWrapped())
            {
                return false;
            }

            return base.CanItemTriggerArea(item, ignoreActiveStatus);
        }

        protected override void OnActionTriggered(ItemDraggable itemDraggable)
        {
            base.OnActionTriggered(itemDraggable);

            if (!canWrap)
            {
                itemDraggable.EffectManager.CanWrap = false;
            }
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            if (!canWrap)
            {
                // Sets wrapping back to true rather than to the value it had before.
                itemDraggable.EffectManager.CanWrap = true;
            }
        }
    }
}
