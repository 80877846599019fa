/*
 * Turns the tube's SortingGroup off while it sits in a ToyStoreTubeAttachPoint and back on when
 * attached to any other area.
 */
using DRATEREX.Town.Core;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRATEREX.Town.Mall
{
    public class ToyStoreTubeItem : ItemDraggable
    {
        private SortingGroup group;

        public override void Initialize()
        {
            base.Initialize();
            // Cached once here; Initialize must run before any attach, and the object needs a
            // SortingGroup, or ToggleSortingGroup throws on null.
            this.group = this.GetComponent<SortingGroup>();
        }

        public override void OnAttachedToArea(ActionArea area)
        {
            base.OnAttachedToArea(area);
            if (area is ToyStoreTubeAttachPoint)
            {
                // we are in the dispenser, disable sorting group!
                this.ToggleSortingGroup(false);
            }
            else
            {
                this.ToggleSortingGroup(true);
            }
        }

        private void ToggleSortingGroup(bool enable)
        {
            this.group.enabled = enable;
        }
    }
}
