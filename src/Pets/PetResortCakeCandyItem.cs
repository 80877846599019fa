/*
 * Tilts the candy to -135 degrees around z over half a second when a drag starts and rotates it
 * back to zero over half a second when the drag ends.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Pets
{
    public class PetResortCakeCandyItem : ItemDraggable
    {
        protected override void HandleOnDragStartSpecificActions()
        {
            base.HandleOnDragStartSpecificActions();
            transform.DORotate(new Vector3(0, 0, -135), 0.5f);
        }

        protected override void HandleOnDragEndSpecificActions()
        {
            base.HandleOnDragEndSpecificActions();
            transform.DORotate(Vector3.zero, 0.5f);
        }
    }
}
