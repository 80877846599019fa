/*
 * Puts a pet to sleep when it is placed in the ice pet room. Its face is set to sleeping, and a
 * small hat is moved to the fallback area through the big ice room's helper. The hat slot is then
 * disabled.
 */
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using DRATEREX.Town.Core;
    using DRATEREX.Town.Mall;

    public class HolidayMountainIcePetRoom : ActionAreaAttachSlot
    {
        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
        {
            base.PositionItem(itemDraggable, useTween, desiredPosition);
            if(itemDraggable is ItemPet)
            {
                var pet = itemDraggable as ItemPet;
                pet.PetVisual.SetFace(ItemPetFaceType.Sleeping, 0);
                HolidayMountainBigIceRoomArea.ReleaseItemFromArea(pet.HatArea, ItemDraggableSize.ItemSmall, fallbackArea);
                pet.HatArea.ToggleArea(ObjectState.InActive, true);
            }
        }

        /// <summary>
        /// Re-enables the pet's hat slot that PositionItem disabled.
        /// </summary>
        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);
            if (itemDraggable is ItemPet)
            {
                (itemDraggable as ItemPet).HatArea.ToggleArea(ObjectState.Active, true);
            }
        }

    }
}
