/*
 * Attach slot in the pelican's mouth that restarts its water spray and water animations each time
 * an item is positioned in it.
 */
using DRATEREX.Town.Core;
using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class BeachPelicanMouthArea : ActionAreaAttachSlot
    {
        [SerializeField]
        StreetSVGAnimator waterAnimation;
        [SerializeField]
        StreetSVGAnimator waterSprayAnimation;


        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            // Runs after the base slot has handled the item.
            waterSprayAnimation.Restart();
            waterAnimation.Restart();
        }
    }
}
