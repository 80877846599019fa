/*
 * Lets the player drag a face mask onto an animal. Initialize records the home position and hooks
 * the drag events. On every drag update, a raycast from raycastTransform looks for a mouth area
 * and tries to colour that animal's face. On release the mask tweens back home. The renderer's
 * sorting order is raised by 5 for the drag and lowered by 5 on release, which restores it.
 */
using DRATEREX.Town.Core;
using DPCommon;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidaySpaFacialMask : MonoBehaviour, IInitializeable
    {
        [SerializeField]
        private Color maksColor;
        [SerializeField]
        private Transform raycastTransform;
        private DPDrag drag;
        private Vector3 originalPosition;
        private Renderer render;

        public void Initialize()
        {
            originalPosition = transform.position;

            render = GetComponentInChildren<Renderer>();
            drag = GetComponent<DPDrag2D>();
            drag.OnDragStart += HandleOnDragStart;
            drag.OnDragging += HandleOnDragging;
            drag.OnDragEnd += HandleOnDragEnd;
        }

        private void OnDestroy()
        {
            // Cancels any return tween still running on this transform when the object is
            // destroyed.
            transform.DOKill();
        }

        private void HandleOnDragStart(DPDrag drag)
        {
            // Cancels an in-flight return tween so the grabbed mask is not pulled home while being
            // dragged.
            transform.DOKill();
            render.sortingOrder += 5;
        }

        private void HandleOnDragging(DPDrag drag)
        {
            // Runs on every drag update, so the mask is applied as soon as the raycast point
            // crosses a mouth, with no need to release.
            CheckFaceArea();
        }

        private void HandleOnDragEnd(DPDrag drag)
        {
            FlyBack();
            render.sortingOrder -= 5;
        }

        private void CheckFaceArea()
        {
            Animal animal;
            if (OnFace(out animal))
            {
                AddMask(animal);
            }
        }

        private bool OnFace(out Animal animal)
        {
            //Check animal inside raycast position
            animal = null;
            System.Collections.Generic.List<ActionAreaAnimalMouth> result;
            // Only the Area layer is tested, and only the first hit's Owner is used. If that owner
            // is not an Animal, animal stays null and the method returns false.
            if (SortedRaycaster.RaycastForwardUnsorted<ActionAreaAnimalMouth>(raycastTransform.position, 1 << LayerMask.NameToLayer("Area"), out result))
            {
                animal = result[0].Owner as Animal;
            }
            return animal != null;
        }

        private void AddMask(Animal animal)
        {
            // The mud removal and the sound only happen when TrySetFaceMaskColor reports success.
            if(animal.AnimalVisual.TrySetFaceMaskColor(maksColor))
            {
                animal.AnimalVisual.ToggleMudEffect(false);
                LocalSceneManager.Instance.SoundPlayer.Play("Spa_FaceMask", transform);
            }
        }

        private void FlyBack()
        {
            //Calculate flying time with fixed speed
            float duration = Vector3.Distance(transform.position, originalPosition) / 10;
            // The speed is fixed at 10 units per second, so a mask 5 units from home returns in
            // 0.5 seconds.
            transform.DOMove(originalPosition, duration);
        }
    }
}
