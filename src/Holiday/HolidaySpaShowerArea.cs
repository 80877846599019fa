/*
 * Extends the facial mask area so that its treatment runs only while the shower is on; the shower
 * is toggled by touching a receiver. Each animal placed here gets a fixed costume, its previous
 * costume is stored, and its own clothes area is deactivated. When the animal's action is
 * interrupted, the stored costume is restored and the clothes area reactivated. Turning the shower
 * on treats the animals already inside.
 */
using DRATEREX.Town.Core;
using DPCommon;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaShowerArea : HolidaySpaFacialMaskArea
    {
        [SerializeField]
        private DPRaycastReceiver receiver;
        private bool showerOn = false;
        /// <summary>
        /// Keys are the currently wrapped animals. Because of the key check, a repeated placement
        /// cannot overwrite an animal's saved costume before it is restored.
        /// </summary>
        private Dictionary<Animal, AnimalCostumeType> costumeBackupDictionary = new Dictionary<Animal, AnimalCostumeType>();
        
        public override void Initialize()
        {
            base.Initialize();

            // The touch handler is only subscribed in play mode.
            if (Application.isPlaying)
            {
                receiver.OnTouch += HandleOnTouch;
            }
        }

        private void HandleOnTouch(DPRaycastHit touch)
        {
            ToggleShower(!showerOn);
        }

        private void ToggleShower(bool on)
        {
            showerOn = on;
            //clean 
            if(showerOn)
            {
                TryCleanAnimals();
            }
        }

        //Override for shower condition
        protected override void TrySetFacialMaskColor(Animal animal)
        {
            // Both placement and the cleaning in TryCleanAnimals pass through this gate, so with
            // the shower off nothing is applied even while the function flag is enabled.
            if(showerOn)
            {
                base.TrySetFacialMaskColor(animal);
            }
        }

        //Register and trigger effect.
        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            // The base call runs first, so any mask colour is applied before the costume change.
            base.OnItemPositioned(itemDraggable);

            if(itemDraggable is Animal)
            {
                ChangeCloth(itemDraggable as Animal);
            }
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            if(itemDraggable is Animal)
            {
                ChangeClothBack(itemDraggable as Animal);
            }
        }

        public override void ToggleArea(ObjectState state, bool withChildren)
        {
            base.ToggleArea(state, withChildren);

            // After the base toggle, the clothes areas of wrapped animals are forced inactive
            // again, whatever state was requested.
            foreach (var key in costumeBackupDictionary.Keys)
            {
                key.ClothesArea.ToggleArea(ObjectState.InActive, true);
            }
        }

        private void ChangeCloth(Animal animal)
        {
            if(!costumeBackupDictionary.ContainsKey(animal))
            {
                costumeBackupDictionary.Add(animal, animal.AnimalVisual.GetAnimalCostumeType());
                animal.AnimalVisual.SetCostumeType(AnimalCostumeType.Costume66, true);
                animal.EffectManager.PlayWrapEffect();
                animal.ClothesArea.ToggleArea(ObjectState.InActive, true);
            }
        }

        private void ChangeClothBack(Animal animal)
        {
            if(costumeBackupDictionary.ContainsKey(animal))
            {
                animal.AnimalVisual.SetCostumeType(costumeBackupDictionary[animal], false);
                animal.EffectManager.PlayWrapEffect();
                animal.ClothesArea.ToggleArea(ObjectState.Active, true);
                // Removing the entry lets a later placement store a fresh backup.
                costumeBackupDictionary.Remove(animal);
            }
        }
    }
}
