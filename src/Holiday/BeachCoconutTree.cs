/*
 * Lets a coconut tree drop pooled items. When the first MoveUpAndDown in coconut1 reports that it
 * has reached its downTransform, the first object held by itemPool is taken and dropped at
 * fallDownPoint. CheckCoconutCount lets the coconuts animate only while the pool still holds
 * something. The coconut graphics and the touch collider stay hidden for as long as the coconut is
 * reported down.
 */
using DRATEREX.Town;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class BeachCoconutTree : SaveableObjectStatic
    {
        [SerializeField]
        private MoveUpAndDown[] coconut1;
        [SerializeField]
        private ActionAreaAttach itemPool;
        [SerializeField]
        private Transform fallDownPoint;
        [SerializeField]
        private SVGImporter.SVGRenderer[] coconutSVG;
        private BoxCollider2D touchCollider;

        public override void Initialize()
        {
            base.Initialize();
            // Only the first coconut is listened to; the other entries just animate. It subscribes
            // with += so handlers added elsewhere stay in place, and OnDestroy removes the same
            // handler.
            if (coconut1.Length > 0)
            {
                coconut1[0].moveDownDelegate += OnMoveDownDelegate;
            }
            touchCollider = GetComponent<BoxCollider2D>();
        }

        void OnDestroy()
        {
            if (coconut1.Length > 0)
            {
                coconut1[0].moveDownDelegate -= OnMoveDownDelegate;
            }
        }

        public void CheckCoconutCount()
        {
            for (int i = 0; i < coconut1.Length; i++)
            {
                // An empty pool turns animation off on every coconut, so
                // MoveUpAndDown.OnAnimatorMove returns early once all items are gone.
                if (itemPool.PossessedObjects.Count > 0)
                    coconut1[i].SetPlayAnimationState(true);
                else
                    coconut1[i].SetPlayAnimationState(false);
            }
        }

        /// <summary>
        /// state is the coconut's moveDown value: true after it has moved onto its downTransform,
        /// false after it is back at rest.
        /// </summary>
        private void OnMoveDownDelegate(string name,bool state)
        {
            if(state)
            {
                ItemDraggable coconut = null;
                TryGetItem(out coconut);
                if(coconut!=null)
                {
                    coconut.transform.position = fallDownPoint.position;
                    coconut.TryToAttach(null);
                }             
            }
            for (int i = 0; i < coconutSVG.Length; i++)
            {
                // Graphics and collider are the inverse of state, so a coconut that is down cannot
                // be touched or seen.
                coconutSVG[i].enabled = !state;
            }
            touchCollider.enabled = !state;
        }

        bool TryGetItem(out ItemDraggable item)
        {
            item = null;
            if (itemPool != null)
            {
                var poolItems = itemPool.PossessedObjects;
                if (poolItems.Count > 0)
                {
                    item = poolItems[0] as ItemDraggable;
                    // The item goes to InterruptAction on the pool before the caller moves it. A
                    // pool entry that is not an ItemDraggable casts to null, and the caller then
                    // skips the drop.
                    itemPool.InterruptAction(item);
                }
            }
            return item != null;
        }
    }
}
