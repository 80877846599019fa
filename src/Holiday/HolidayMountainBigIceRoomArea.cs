/*
 * Strips an animal placed in the big ice room of its small hat and of any big or huge hand-held
 * item, moving them to the fallback area. It then disables the hat slot and limits both hands to
 * small items. Interrupting the action re-enables the hat slot and restores the hands' default
 * sizes, so the two overrides must stay in step. The public static ReleaseItemFromArea is also
 * used by the ice pet room.
 */
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using DRATEREX.Town.Core;

    public class HolidayMountainBigIceRoomArea : ActionAreaAttach
    {
        /// <summary>
        /// Base positioning runs first, and only Animal items get the extra handling; any other
        /// item is placed as usual.
        /// </summary>
        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = default)
        {
            base.PositionItem(itemDraggable, useTween, desiredPosition);
            if(itemDraggable is Animal)
            {
                var animal = itemDraggable as Animal;
                ReleaseHatAndBigItem(animal);
                animal.HatArea.ToggleArea(ObjectState.InActive, true);
                animal.LeftHandArea.AcceptedItemSizes = ItemDraggableSize.ItemSmall;
                animal.RightHandArea.AcceptedItemSizes = ItemDraggableSize.ItemSmall;
            }
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);
            if (itemDraggable is Animal)
            {
                var animal = itemDraggable as Animal;
                animal.HatArea.ToggleArea(ObjectState.Active, true);
                // ResetAcceptedItemSize undoes the ItemSmall limit set in PositionItem.
                animal.LeftHandArea.ResetAcceptedItemSize();
                animal.RightHandArea.ResetAcceptedItemSize();
            }
        }

        private void ReleaseHatAndBigItem(Animal animal)
        {
            // The helper matches one exact size per call, so each hand is checked twice: once for
            // big and once for huge.
            ReleaseItemFromArea(animal.HatArea, ItemDraggableSize.ItemSmall, fallbackArea);
            ReleaseItemFromArea(animal.LeftHandArea, ItemDraggableSize.ItemBig, fallbackArea);
            ReleaseItemFromArea(animal.RightHandArea, ItemDraggableSize.ItemBig, fallbackArea);
            ReleaseItemFromArea(animal.LeftHandArea, ItemDraggableSize.ItemHuge, fallbackArea);
            ReleaseItemFromArea(animal.RightHandArea, ItemDraggableSize.ItemHuge, fallbackArea);
        }

        /// <summary>
        /// Moves the first object held by area to targetArea when its size equals itemSize. An
        /// empty area or a different size leaves everything in place. Only index 0 is examined, so
        /// any further held objects stay.
        /// </summary>
        public static void ReleaseItemFromArea(ActionAreaAttachSlot area, ItemDraggableSize itemSize, ActionArea targetArea)
        {
            if(area.PossessedObjects.Count > 0)
            {
                var possessedItem = area.PossessedObjects[0] as ItemDraggable;
                if (possessedItem.Size == itemSize)
                {
                    area.InterruptAction(possessedItem);
                    targetArea.TriggerAction(possessedItem);
                    possessedItem.transform.localScale = Vector3.one;
                }
            }
        }
    }
}
