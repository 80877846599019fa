/*
 * An attach slot that works as a drink machine switched by Toggle. Opening starts water and
 * optional steam particles, a squash-and-stretch tween on the parent and a sound, and it fills any
 * drink already in the slot and attaches the water to it. Closing stops all of these and restores
 * the parent's scale. While the machine is open, drinks that hover or are positioned are filled
 * with fillColor. The water particle is held in Update at the world position captured in
 * Initialize, even while it is parented to an item.
 */
using DG.Tweening;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Street
{
    public class CoffeMachineArea : ActionAreaAttachSlot
    {
        [SerializeField]
        private SimpleParticlePlayer particleWater;
        [SerializeField]
        private SimpleParticlePlayer particleSteam;
        [SerializeField]
        private Color fillColor;

        [SerializeField]
        private int shakeLoopTimes = 20;
        [SerializeField]
        private string soundName = "CoffeeMachine";

        private bool isOpen;
        /// <summary>
        /// Captured in Initialize; restored when the shake ends or when the machine closes.
        /// </summary>
        private Vector3 originalParentScale;
        private int soundID;

        /// <summary>
        /// The world position of the water particle
        /// </summary>
        private Vector3 waterParticlePosition;

        private Tweener shakeTweener;

        #region Inherited

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (shakeTweener != null)
            {
                shakeTweener.Kill();
            }

            // The water particle may be parented to an item, so it is unparented and destroyed
            // here.
            DeleteParticle();
        }

        public override void Initialize()
        {
            base.Initialize();

            originalParentScale = transform.parent.localScale;
            waterParticlePosition = particleWater.transform.position;
        }

        public override void OnItemHovering(ItemDraggable item)
        {
            base.OnItemHovering(item);

            if (isOpen)
            {
                FillItem(item);
            }
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);

            if (isOpen)
            {
                FillItem(itemDraggable);
            }
        }

        protected override void OnActionTriggered(ItemDraggable itemDraggable)
        {
            base.OnActionTriggered(itemDraggable);

            if (isOpen)
            {
                // Parenting the water to the item keeps it in that item's hierarchy during the
                // action; interruption moves it back under this slot.
                AttachParticleToItem(itemDraggable);
            }
        }

        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            DetachParticleFromItem();
        }

        #endregion

        public void Toggle()
        {
            if (isOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        private void Open()
        {
            isOpen = true;

            particleWater.Play();
            if (particleSteam != null)
            {
                particleSteam.Play();
            }
            
            // Play shake animation
            shakeTweener = transform.parent.DOScale(new Vector3(1.05f, 0.98f), 0.05f)
                                            .SetEase(Ease.Linear)
                                            .SetLoops(shakeLoopTimes, LoopType.Yoyo)
                                            .OnComplete(ResetParentScale);

            // Check if there is a drink in the slot
            if (possessedObjects.Count > 0)
            {
                // FillItem skips objects that are not drinkable, and AttachParticleToItem skips a
                // null cast result.
                FillItem(possessedObjects[0] as ItemDraggable);
                AttachParticleToItem( possessedObjects[0] as ItemDraggable);
            }

            soundID = LocalSceneManager.Instance.SoundPlayer.Play(soundName, transform);
        }

        private void Close()
        {
            isOpen = false;

            particleWater.Stop();
            if (particleSteam != null)
            {
                particleSteam.Stop();
            }
            // Kills the shake early, so ResetParentScale leaves the parent at its original scale.
            transform.parent.DOKill();
            ResetParentScale();

            LocalSceneManager.Instance.SoundPlayer.Stop(soundID);
        }

        private void FillItem(ItemDraggable item)
        {
            ItemDrinkable drink = item as ItemDrinkable;
            // Items that are not drinkable are ignored.
            if (drink == null)
            {
                return;
            }

            // Reached from hovering, positioning and opening, so the same drink may be filled more
            // than once.
            drink.Fill(fillColor, true);
        }

        private void ResetParentScale()
        {
            transform.parent.localScale = originalParentScale;
        }

        private void AttachParticleToItem(ItemDraggable item)
        {
            if (item != null)
            {
                particleWater.transform.parent = item.transform;
            }
        }

        private void DetachParticleFromItem()
        {
            // Moves the water back under this slot from whichever item held it.
            particleWater.transform.parent = transform;
        }

        private void DeleteParticle()
        {
            particleWater.transform.parent = null;
            Destroy(particleWater.gameObject);
        }

        private void Update()
        {
            // The water position will be affected by the offset of drink content, so need to keep it
            if (isOpen)
            {
                particleWater.transform.position = waterParticlePosition;
            }
        }
    }
}
