/*
 * An attach slot that moves a spray effect onto the hat position of an animal placed in it, and
 * returns the spray when the slot is emptied or holds a non-animal. The spray's starting position
 * is captured in Initialize, which must run first. The fountain sound optionally starts there and
 * is not stopped in this class.
 */
using SVGImporter;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayPoolSmallPoolArea : ActionAreaAttachSlot
    {
        [SerializeField]
        private Transform sparyTransform;
        [SerializeField]
        private SVGRenderer sprayRender;
        [SerializeField]
        private bool playSound;

        private Vector3 sprayOriginalPosition;

        public override void Initialize()
        {
            base.Initialize();
            if (!Application.isPlaying)
            {
                return;
            }

            sprayOriginalPosition = sparyTransform.position;

            if (playSound)
            {
                LocalSceneManager.Instance.SoundPlayer.Play("SwimmingPool_Fountain", transform);
            }
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);

            AdjustSprayPosition();
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            AdjustSprayPosition();
        }

        /// <summary>
        /// Called after both positioning and interruption; the first possessed object decides where
        /// the spray goes.
        /// </summary>
        private void AdjustSprayPosition()
        {
            Animal animal = null;
            if (PossessedObjects.Count > 0)
            {
                animal = PossessedObjects[0] as Animal;
            }
            
            sparyTransform.position = animal != null ? animal.AnimalVisual.HatPosition : sprayOriginalPosition;
            // Example: with GetOrderInLayer() at 10, the spray draws at 12 when there is no animal
            // and at 82 over an animal.
            sprayRender.sortingOrder = animal != null ? (GetBaseSortingOrder() + 70) : GetBaseSortingOrder();
        }

        private int GetBaseSortingOrder()
        {
            return GetOrderInLayer() + 2;
        }
    }
}
