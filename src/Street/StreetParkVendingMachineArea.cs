/*
 * Runs a vending machine that holds items hidden at fixed slot points and dispenses the first one
 * on request. Accepted items are capped at the number of position points, snapped onto those
 * points and deactivated; after scene initialisation, the existing contents are arranged once.
 * DropItem tweens the first item to the exit point over duration seconds, reactivates it and hands
 * it to the target area if that area accepts it. Only one drop runs at a time, and destruction
 * kills all drop tweens.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Street
{
    using Town.Core;

    public class StreetParkVendingMachineArea : ActionAreaAttach
    {
        [SerializeField]
        private float duration;

        [SerializeField]
        private ActionAreaAttach targetActionArea;

        [SerializeField]
        private Transform exitPoint;

        [SerializeField]
        private Transform[] positionPoints;

        [SerializeField]
        private EffectController cloudEffect;

        private bool isTweening = false;

        private List<Tweener> itemTweenerList = new List<Tweener>();

        public override void Initialize()
        {
            base.Initialize();
            LocalSceneManager.Instance.OnSceneInitialized += OnSceneInitialized;
        }
        private void OnSceneInitialized()
        {
            LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInitialized;
            ArrangeItems();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < itemTweenerList.Count; i ++)
            {
                itemTweenerList[i].Kill();
            }
        }
        /// <summary>
        /// Item i goes to positionPoints[i]; TriggerAction keeps the count within the number of
        /// points.
        /// </summary>
        private void ArrangeItems()
        {
            for (int i = 0; i < possessedObjects.Count; i++)
            {
                var item = possessedObjects[i] as ItemDraggable;
                item.transform.position = positionPoints[i].position;
            }
        }

        public void DropItem()
        {
            // Ignored while a drop is in flight or when the machine is empty.
            if (isTweening || PossessedObjects.Count < 1)
            {
                return;
            }

            LocalSceneManager.Instance.SoundPlayer.Play("VendingMachine", transform);

            if (cloudEffect != null)
            {
                // The effect is started with duration minus 0.2, for example 1.0 for a 1.2 s drop.
                cloudEffect.Play(duration - 0.2f);
            }

            isTweening = true;
            // Always the first held item; it stays in possessedObjects during the tween.
            var item = possessedObjects[0] as ItemDraggable;
            var itemTweener = item.transform.DOMove(exitPoint.position, duration).OnComplete(() =>
            {
                isTweening = false;
                item.ToggleObject(ObjectState.Active, true);
                // If the target refuses the item, it stays held by this machine but is now active
                // at the exit point.
                if (targetActionArea.CanItemTriggerArea(item, false))
                {
                    // The item is released here before the target takes it.
                    InterruptAction(item);
                    targetActionArea.TriggerAction(item, true);
                }
            });
            // Finished tweens stay in the list, and OnDestroy kills every entry.
            itemTweenerList.Add(itemTweener);
        }

        public override bool TriggerAction(ItemDraggable item, bool useTween = true, Vector2? desiredPosition = null)
        {
            // With three points, a fourth item is refused and false is returned without calling
            // the base.
            if(possessedObjects.Count >= positionPoints.Length)
            {
                return false;
            }
            return base.TriggerAction(item, useTween, desiredPosition);
        }
        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            // Re-arranging after each placement snaps every held item, including the new one, to
            // its point before the new item is hidden.
            ArrangeItems();
            itemDraggable.ToggleObject(ObjectState.InActive, true);
        }
    }
}
