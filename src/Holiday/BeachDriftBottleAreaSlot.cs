using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// The drift bottle's slot; it takes items only while the bottle is up.
    /// </summary>
    public class BeachDriftBottleAreaSlot : ActionAreaAttachSlot
    {
        public bool CanItemTriggerState { get; set; } = true;

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return CanItemTriggerState && base.CanItemTriggerArea(item, ignoreActiveStatus);
        }
    }
}
