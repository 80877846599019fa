/*
 * Lets the player drag a floating park boat once animals sit in its seats. Seat attach and detach
 * events maintain a list of seated items, which switches the boat's drag between moving the
 * transform and idle. During a drag, the seated items become camera targets and the splash and
 * pedal sound start if not already playing; drag end removes the targets again. A looping
 * up-and-down tween makes the boat bob.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Street
{
    using DRATEREX.Town.Core;

    public class StreetParkBoat : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private ActionAreaAttachSlot[] seats;

        [SerializeField]
        private EffectController splash;

        [SerializeField]
        private DPCommon.DPDrag2D drag;

        /// <summary>
        /// Items currently attached to any seat, in attach order; drag is enabled while this list
        /// is non-empty.
        /// </summary>
        private List<ItemDraggable> animals = new List<ItemDraggable>();

        public void Initialize()
        {
            ListenToSeatEvent();

            // The drag raycasts through the scene's main camera.
            drag.Settings.raycastCamera = LocalSceneManager.Instance.CameraController.MainCamera;

            // Each handler is removed before it is added, so repeated Initialize calls leave one
            // drag handler of each kind.
            drag.OnDragStart -= HandleOnDragStart;
            drag.OnDragStart += HandleOnDragStart;

            drag.OnDragEnd -= HandleOnDragEnd;
            drag.OnDragEnd += HandleOnDragEnd;

            StartFloating();
        }

        private void OnDestroy()
        {
            // Kills the bobbing tween, which would otherwise loop on this transform indefinitely.
            transform.DOKill();
        }

        private void StartFloating()
        {
            // Moves 0.1 units down from the starting local position and back, one second each way;
            // -1 loops with Yoyo repeats without end.
            var position = transform.localPosition;
            position.y -= 0.1f;
            transform.DOLocalMove(position, 1).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }

        private void ListenToSeatEvent()
        {
            for (int seatIndex = 0; seatIndex < seats.Length; seatIndex++)
            {
                seats[seatIndex].OnItemAttached += OnAnimalAttached;
                seats[seatIndex].OnItemDetached += OnAnimalDetached;
            }
        }

        private void HandleOnDragStart(DPCommon.DPDrag drag)
        {
            // Runs on every drag start, but the splash and sound are not restarted while already
            // playing.
            PlayAttachEffect();
            TryAddAnimalToCameraNavigation();
        }

        private void HandleOnDragEnd(DPCommon.DPDrag drag)
        {
            TryRemoveAnimalFromCameraNavigation();
        }

        private void OnAnimalAttached(ActionAreaAttach area, ItemDraggable animal)
        {
            // Every attach enables drag, even when it is already enabled.
            animals.Add(animal);

            EnableDrag();
        }

        private void OnAnimalDetached(ActionAreaAttach area, ItemDraggable animal)
        {
            // The detached item stops being a camera target at once, even in the middle of a drag.
            LocalSceneManager.Instance.CameraController.RemoveDynamicTarget(animal);
            animals.Remove(animal);
            // Drag goes idle only when the last seated item leaves.
            if (animals.Count == 0)
            {
                DisableDrag();
            }
        }

        private void PlayAttachEffect()
        {
            if (!splash.isPlaying())
            {
                splash.Play();
            }

            if(!LocalSceneManager.Instance.SoundPlayer.IsSoundPlaying("PedalBoat"))
            {
                LocalSceneManager.Instance.SoundPlayer.Play("PedalBoat", transform);
            }
        }

        private void EnableDrag()
        {
            drag.SetMode(DPCommon.DPDragModeType.MoveTransform);
        }

        private void DisableDrag()
        {
            drag.SetMode(DPCommon.DPDragModeType.Idle);
        }

        /// <summary>
        /// Adds every seated item. Drag end removes them through the same list, so an item that
        /// left during the drag was already removed in OnAnimalDetached.
        /// </summary>
        private void TryAddAnimalToCameraNavigation()
        {
            for (int animalIndex = 0; animalIndex < animals.Count; animalIndex++)
            {
                LocalSceneManager.Instance.CameraController.AddDynamicTarget(animals[animalIndex]);
            }
        }

        private void TryRemoveAnimalFromCameraNavigation()
        {
            for (int animalIndex = 0; animalIndex < animals.Count; animalIndex++)
            {
                LocalSceneManager.Instance.CameraController.RemoveDynamicTarget(animals[animalIndex]);
            }
        }
    }
}
