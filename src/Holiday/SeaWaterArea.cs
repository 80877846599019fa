/*
 * Sea area that accepts dropped items and washes away sand castles. A castle is accepted only if
 * neither it nor anything attached to it, at any depth, is marked as not destroyable. Once
 * accepted it is set inactive; when positioned it is hidden, reported as an orphan and handed to
 * OnActionInterrupted. Conch items are told that they landed in this water.
 */
using System.Collections.Generic;
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class SeaWaterArea : ActionAreaAttach
    {
        private List<ItemDraggable> destroyedItems;

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return base.CanItemTriggerArea(item, ignoreActiveStatus) &&
                (!(item is BeachSandCastlesItem) || !ContainsNonDestroyables(item));
        }

        public override bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
        {
            bool accepted = base.TriggerAction(item, useTween, desiredPosition);
            if (accepted)
            {
                if (item is BeachSandCastlesItem)
                {
                    item.ToggleObject(ObjectState.InActive, true);
                }
            }
            return accepted;
        }

        /// <summary>
        /// Recursive: returns true if parent has CanDestroy false, or if any ItemDraggable held by
        /// its saveable areas does, at any depth. Example: a castle holding an item that holds
        /// another item with CanDestroy false returns true, so the castle is refused.
        /// </summary>
        bool ContainsNonDestroyables(ItemDraggable parent)
        {
            bool containsNonDestroyables = false;
            if (!parent.CanDestroy)
            {
                return true;
            }
            foreach (ActionAreaAttach area in parent.GetSaveableAreas())
            {
                foreach (SaveableObject child in area.PossessedObjects)
                {
                    // Children that are not ItemDraggable are skipped.
                    ItemDraggable item = child as ItemDraggable;
                    if (item) { containsNonDestroyables = ContainsNonDestroyables(item); }
                    if (containsNonDestroyables) { return true; }
                }
            }
            return false;
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            BeachConchItem conch = itemDraggable as BeachConchItem;
            if (conch != null)
            {
                conch.CheckWaterArea(this);
            }

            // A castle is hidden, passed to NotifyOrphanItem with false and then to
            // OnActionInterrupted, in that order.
            if (itemDraggable is BeachSandCastlesItem)
            {
                itemDraggable.gameObject.SetActive(false);
                LocalSceneManager.Instance.NotifyOrphanItem(itemDraggable, false);
                OnActionInterrupted(itemDraggable);
            }
        }
    }
}
