/*
 * Action area that colours the face of animals placed in it and sets their mud effect, but only
 * while its function flag is enabled. ToggleFunction(true) applies the same treatment to every
 * animal already held in the area. Subclasses override TrySetFacialMaskColor to add further
 * conditions.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaFacialMaskArea : ActionAreaAttach
    {
        [SerializeField]
        private Color facialMaskColor;
        [SerializeField]
        private bool addMudParticle = false;
        [SerializeField]
        private bool enableFunction = true;
        /// <summary>
        /// Read by the bath water so that the function is toggled only when its state actually
        /// changes.
        /// </summary>
        public bool FunctionEnabled{get{ return enableFunction; } }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            
            // While the function is disabled, a placed animal keeps its current mask until
            // ToggleFunction(true) treats it.
            if (enableFunction)
            {
                TrySetFacialMaskColor(itemDraggable as Animal);
            }
        }

        protected virtual void TrySetFacialMaskColor(Animal animal)
        {
            if (animal != null)
            {
                animal.AnimalVisual.TrySetFaceMaskColor(facialMaskColor);
                animal.AnimalVisual.ToggleMudEffect(addMudParticle);
            }
        }

        //Clean existing animals.
        protected void TryCleanAnimals()
        {
            for(int i=0;i<PossessedObjects.Count;i++)
            {
                if(PossessedObjects[i] is Animal)
                {
                    TrySetFacialMaskColor(PossessedObjects[i] as Animal);
                }
            }
        }

        /// <summary>
        /// Disabling only clears the flag; masks already applied stay in place.
        /// </summary>
        public void ToggleFunction(bool enable)
        {
            enableFunction = enable;

            if(enable)
            {
                TryCleanAnimals();
            }
        }
    }
}
