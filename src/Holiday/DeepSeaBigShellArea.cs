/*
 * A slot area that hides itself when the scene finishes initializing, then pushes the hidden state
 * to its first held object 0.55 s later. Toggling the area forwards the state to that object. An
 * animal held there is put to sleep when active and has its particles stopped otherwise, and
 * dropItemsOnAnimal refreshes its areas either way.
 */
using DRATEREX.Town.Core;
using DRATEREX.Town.Core.AI;
using DPCommon;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaBigShellArea : ActionAreaAttachSlot
    {
        [SerializeField]
        private DropItemsOnAnimal dropItemsOnAnimal;

        public override void Initialize()
        {
            base.Initialize();

            if (Application.isPlaying)
            {
                LocalSceneManager.Instance.OnSceneInitialized += ShellAreaState;
            }
        }

        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
        {
            // Non-animals are placed at itemParent by moving the attach point there for the base
            // call, then restoring it afterwards.
            Vector3 pointTemp = slotAttachPoint.position;
            if (!(itemDraggable is Animal))
            {
                slotAttachPoint.position = itemParent.position;
            }
            else
            {
                // Animals keep the normal attach point and switch to the sleeping face after 0.55
                // s.
                InvokeHelper.Invoke(() => {
                    (itemDraggable as Animal).AnimalVisual.SetFace(AnimalFaceType.Sleeping);
                }, 0.55f);
            }

            base.PositionItem(itemDraggable, useTween, desiredPosition);
            slotAttachPoint.position = pointTemp;
        }

        public override void ToggleArea(ObjectState state, bool withChildren = true)
        {
            base.ToggleArea(state, withChildren);
            CheckAnimalState(state);
        }

        public void ToggleShellArea(int activeState)
        {
            // The integer must match an ObjectState value.
            ToggleArea((ObjectState)activeState);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            LocalSceneManager.Instance.OnSceneInitialized -= ShellAreaState;
        }

        private void ShellAreaState()
        {
            ToggleShellArea((int)ObjectState.InActiveAndHiding);
            InvokeHelper.Invoke<ObjectState>(CheckAnimalState, ObjectState.InActiveAndHiding, 0.55f);
        }

        private void CheckAnimalState(ObjectState state)
        {
            // Only the first held object is updated, and an empty slot does nothing.
            if (possessedObjects.Count > 0)
            {
                possessedObjects[0].ToggleObject(state);

                Animal currentAnimal = possessedObjects[0] as Animal;

                if(currentAnimal != null)
                {
                    if (state == ObjectState.Active)
                    {
                        currentAnimal.AnimalLimpManager.RotateToSleep(SleepDirection);
                        currentAnimal.AnimalVisual.SetFace(AnimalFaceType.Sleeping);
                        currentAnimal.ToggleAttachAreas(false);
                    }
                    else
                    {
                        currentAnimal.AnimalLimpManager.StopParticle();
                    }
                    dropItemsOnAnimal.ToggleAreasOnAnimal(currentAnimal);
                }
            }
        }
    }
}
