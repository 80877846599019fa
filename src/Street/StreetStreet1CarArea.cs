/*
 * Action area for a car. Items are placed without a tween, each positioned item gets this area's
 * drag plane, and the item is deregistered from ItemDraggableFrontPlan. RemovePossessedObject is
 * overridden with an empty body, so the base removal does not run for this area.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Street
{
    public class StreetStreet1CarArea : ActionAreaAttach
    {
        [SerializeField]
        private DPPlane dpPlane;

        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition)
        {
            // Forces a snap placement whatever the caller requested.
            useTween = false;
            base.PositionItem(itemDraggable, useTween, desiredPosition);
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            itemDraggable.SetDragPlane(dpPlane);
            ItemDraggableFrontPlan.GetInstance().DeregisterItemDraggable(itemDraggable);
        }

        protected override void RemovePossessedObject(ItemDraggable itemDraggable)
        {
        }
    }
}
