using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// An animal's hand. It takes items up to a size, and items pushed into it by code (ignoring
    /// whether the hand is active) only while CanBeForceAttachItem is on.
    /// </summary>
    public class ActionAreaAnimalHandSlot : ActionAreaAttachSlot
    {
        [SerializeField]
        private ItemDraggableSize acceptedItemSizes = ItemDraggableSize.ItemHuge;

        private ItemDraggableSize? overriddenItemSizes;

        public bool CanBeForceAttachItem { get; set; } = true;

        /// <summary>
        /// The biggest size the hand takes; ResetAcceptedItemSize goes back to the serialized one.
        /// </summary>
        public ItemDraggableSize AcceptedItemSizes
        {
            get { return overriddenItemSizes.HasValue ? overriddenItemSizes.Value : acceptedItemSizes; }
            set { overriddenItemSizes = value; }
        }

        public void ResetAcceptedItemSize()
        {
            overriddenItemSizes = null;
        }

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            if (ignoreActiveStatus && !CanBeForceAttachItem)
            {
                return false;
            }
            return item.Size <= AcceptedItemSizes && base.CanItemTriggerArea(item, ignoreActiveStatus);
        }

        public void SetFallbackArea(ActionArea area)
        {
            fallbackArea = area;
        }

        /// <summary>
        /// Lets go of the item: it goes to the hand's fallback area when that takes it, otherwise
        /// it attaches wherever it is.
        /// </summary>
        public void RedirectCurrentItem(ItemDraggable item)
        {
            InterruptAction(item);
            if (fallbackArea == null || !fallbackArea.TriggerAction(item, true))
            {
                item.TryToAttach(null);
            }
        }
    }
}
