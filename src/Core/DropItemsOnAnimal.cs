using UnityEngine;

namespace DRATEREX.Town.Core.AI
{
    /// <summary>
    /// Keeps an animal's hands in step with the animal: an animal that is asleep or not active
    /// lets go of what it holds (dropped onto dropArea) and its hands refuse pushed-in items.
    /// </summary>
    public class DropItemsOnAnimal : MonoBehaviour
    {
        [SerializeField]
        private ActionArea dropArea;

        public void ToggleAreasOnAnimal(Animal animal)
        {
            bool canHold = animal.CurrentState == ObjectState.Active && !animal.AnimalLimpManager.IsSleeping;
            ToggleHand(animal.LeftHandArea, canHold);
            ToggleHand(animal.RightHandArea, canHold);
        }

        private void ToggleHand(ActionAreaAnimalHandSlot hand, bool canHold)
        {
            hand.CanBeForceAttachItem = canHold;
            if (canHold)
            {
                return;
            }
            foreach (SaveableObject held in hand.PossessedObjects.ToArray())
            {
                ItemDraggable item = held as ItemDraggable;
                hand.InterruptAction(item);
                dropArea.TriggerAction(item, true);
            }
        }
    }
}
