/*
 * Lights a UFO while an item occupies this slot. The light starts off on initialisation, turns on
 * when an item is positioned and goes off when the action is interrupted.
 */
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    using DRATEREX.Town.Core;

    public class HolidayMountainUFOSlot : ActionAreaAttachSlot
    {
        [SerializeField]
        private GameObject light;

        public override void Initialize()
        {
            base.Initialize();
            light.SetActive(false);
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            light.SetActive(true);
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);
            light.SetActive(false);
        }
    }
}
