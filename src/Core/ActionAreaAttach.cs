using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// An area that keeps the items dropped on it: it possesses them, parents them under itemParent
    /// (itself when not set), places them (tweened or at once) and sorts them, telling the item, the
    /// area's owner and the listeners at each step.
    /// </summary>
    public class ActionAreaAttach : ActionArea
    {
        [SerializeField]
        protected Transform itemParent;
        /// <summary>
        /// Where items this area lets go of are sent (used by subclasses).
        /// </summary>
        [SerializeField]
        protected ActionArea fallbackArea;

        protected List<SaveableObject> possessedObjects = new List<SaveableObject>();
        protected Dictionary<ItemDraggable, Sequence> itemDraggableSequences = new Dictionary<ItemDraggable, Sequence>();

        public event Action<ActionAreaAttach, ItemDraggable> OnItemAttached;
        public event Action<ActionAreaAttach, ItemDraggable> OnItemDetached;
        public event Action<ActionAreaAttach, ItemDraggable> OnItemInPosition;

        public List<SaveableObject> PossessedObjects { get { return possessedObjects; } }

        /// <summary>
        /// Takes the item (leaving its old area first), parents it, runs OnActionTriggered, raises
        /// OnItemAttached, tells the item and the owner, then positions it. False when refused.
        /// </summary>
        public override bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
        {
            if (!CanItemTriggerArea(item, true))
            {
                return false;
            }
            item.EnterArea(this);
            // The item shows and takes input as the area does.
            if (item.CurrentState != currentState)
            {
                item.ToggleObject(currentState, true);
            }
            if (!possessedObjects.Contains(item))
            {
                possessedObjects.Add(item);
            }
            item.transform.SetParent(itemParent != null ? itemParent : transform);
            OnActionTriggered(item);
            if (OnItemAttached != null)
            {
                OnItemAttached(this, item);
            }
            // Entering comes first, so what the item does on attaching (a toy resting in a hand) stands.
            item.OnItemTriggeredArea(this);
            item.OnAttachedToArea(this);
            SaveableObject owner = Owner;
            if (owner != null)
            {
                owner.NotifyAttached(this, item);
            }
            PositionItem(item, useTween, desiredPosition);
            return true;
        }

        public override void InterruptAction(ItemDraggable item)
        {
            if (item == null || item.CurrentArea != this)
            {
                return;
            }
            OnActionInterrupted(item);
        }

        public override void ToggleArea(ObjectState state, bool withChildren = true)
        {
            base.ToggleArea(state, withChildren);
            if (withChildren)
            {
                foreach (SaveableObject item in possessedObjects.ToArray())
                {
                    if (item is ItemDraggable && ((ItemDraggable)item).CurrentArea == this)
                    {
                        item.ToggleObject(state, true);
                    }
                }
            }
        }

        protected virtual void OnActionTriggered(ItemDraggable itemDraggable)
        {
            // Hook: the item was taken, before it is told and positioned.
        }

        /// <summary>
        /// Lets the item go: RemovePossessedObject, stops its placing tween, then raises OnItemDetached
        /// and tells the item and the owner. Subclasses add their undo after calling this.
        /// </summary>
        protected virtual void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            RemovePossessedObject(itemDraggable);
            KillSequence(itemDraggable);
            itemDraggable.ExitArea(this);
            if (OnItemDetached != null)
            {
                OnItemDetached(this, itemDraggable);
            }
            itemDraggable.OnDetachedFromArea(this);
            SaveableObject owner = Owner;
            if (owner != null)
            {
                owner.NotifyDetached(this, itemDraggable);
            }
        }

        protected virtual void OnItemPositioned(ItemDraggable itemDraggable)
        {
            // Hook: the item reached its place in this area.
        }

        protected virtual void RemovePossessedObject(ItemDraggable itemDraggable)
        {
            possessedObjects.Remove(itemDraggable);
        }

        /// <summary>
        /// Moves the item to desiredPosition, or to its own position kept inside the area, with a
        /// tween (StartPositionItemSequence) or at once; either way the in-place chain follows.
        /// </summary>
        protected virtual void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
        {
            Vector2 target = desiredPosition.HasValue ? desiredPosition.Value : ObjectSorter.ClampInArea(this, itemDraggable.transform.position);
            if (useTween)
            {
                StartPositionItemSequence(itemDraggable, target);
            }
            else
            {
                KillSequence(itemDraggable);
                Transform t = itemDraggable.transform;
                t.position = new Vector3(target.x, target.y, t.position.z);
                OnItemReachedPosition(itemDraggable);
            }
        }

        /// <summary>
        /// Starts the placing tween and stores it in itemDraggableSequences[item] (subclasses may join
        /// tweens to it); when it ends the in-place chain runs.
        /// </summary>
        protected virtual void StartPositionItemSequence(ItemDraggable itemDraggable, Vector2 targetPosition)
        {
            KillSequence(itemDraggable);
            Transform t = itemDraggable.transform;
            Vector3 target = new Vector3(targetPosition.x, targetPosition.y, t.position.z);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(t.DOMove(target, ItemTweener.GetMoveTime(t.position, target)).SetEase(Ease.OutQuad));
            sequence.OnComplete(() =>
            {
                itemDraggableSequences.Remove(itemDraggable);
                OnItemReachedPosition(itemDraggable);
            });
            itemDraggableSequences[itemDraggable] = sequence;
        }

        /// <summary>
        /// Forgets an item destroyed while in this area, without running the detach chain.
        /// </summary>
        internal void ForgetItem(ItemDraggable itemDraggable)
        {
            possessedObjects.Remove(itemDraggable);
            KillSequence(itemDraggable);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (Sequence sequence in itemDraggableSequences.Values)
            {
                sequence.Kill();
            }
            itemDraggableSequences.Clear();
        }

        private void OnItemReachedPosition(ItemDraggable itemDraggable)
        {
            if (itemDraggable == null || itemDraggable.CurrentArea != this)
            {
                return;
            }
            SortInArea(itemDraggable, itemDraggable.transform.position);
            ItemDraggableFrontPlan.GetInstance().DeregisterItemDraggable(itemDraggable);
            OnItemPositioned(itemDraggable);
            if (OnItemInPosition != null)
            {
                OnItemInPosition(this, itemDraggable);
            }
            SaveableObject owner = Owner;
            if (owner != null)
            {
                owner.NotifyInPosition(this, itemDraggable);
            }
        }

        private void KillSequence(ItemDraggable itemDraggable)
        {
            Sequence sequence;
            if (itemDraggableSequences.TryGetValue(itemDraggable, out sequence))
            {
                itemDraggableSequences.Remove(itemDraggable);
                sequence.Kill();
            }
        }
    }

    /// <summary>
    /// An attach area holding one item at its slotAttachPoint (the area itself when not set).
    /// </summary>
    public class ActionAreaAttachSlot : ActionAreaAttach
    {
        [SerializeField]
        protected Transform slotAttachPoint;
        [SerializeField]
        protected SleepDirection SleepDirection;
        /// <summary>
        /// Items are drawn right above the slot whatever their height, instead of by depth.
        /// </summary>
        [SerializeField]
        protected bool sortAbsoluteInside;

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return base.CanItemTriggerArea(item, ignoreActiveStatus) && (possessedObjects.Count == 0 || possessedObjects.Contains(item));
        }

        public override void SortInArea(ISortingProxy sortingProxy, Vector2 position)
        {
            if (sortAbsoluteInside)
            {
                sortingProxy.SetSortingLayerValueAndOrder(GetSortingLayerValue(), GetOrderInLayer() + 1);
            }
            else
            {
                base.SortInArea(sortingProxy, position);
            }
        }

        protected override void PositionItem(ItemDraggable itemDraggable, bool useTween, Vector2? desiredPosition = null)
        {
            base.PositionItem(itemDraggable, useTween, (slotAttachPoint != null ? slotAttachPoint : transform).position);
        }
    }

    /// <summary>
    /// An attach area that also raises OnItemIsHovering for items dragged over it.
    /// </summary>
    public class ActionAreaAttachHover : ActionAreaAttach
    {
        public event Action<ActionAreaAttach, ItemDraggable> OnItemIsHovering;

        public override void OnItemHovering(ItemDraggable item)
        {
            base.OnItemHovering(item);
            if (OnItemIsHovering != null)
            {
                OnItemIsHovering(this, item);
            }
        }
    }

    /// <summary>
    /// An attach area that destroys the items recorded with RecordDestroyingObject once they are in
    /// place. slotAttachPoint is where subclasses drop them.
    /// </summary>
    public class ActionAreaDestroy : ActionAreaAttach
    {
        [SerializeField]
        protected Transform slotAttachPoint;

        private readonly List<ItemDraggable> destroyingObjects = new List<ItemDraggable>();

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return base.CanItemTriggerArea(item, ignoreActiveStatus) && item.CanDestroy;
        }

        protected override void OnActionTriggered(ItemDraggable itemDraggable)
        {
            base.OnActionTriggered(itemDraggable);
            // An item on its way to be destroyed takes no input.
            if (destroyingObjects.Contains(itemDraggable))
            {
                itemDraggable.ToggleObject(ObjectState.InActive);
            }
        }

        protected void RecordDestroyingObject(ItemDraggable itemDraggable)
        {
            if (!destroyingObjects.Contains(itemDraggable))
            {
                destroyingObjects.Add(itemDraggable);
            }
        }

        protected override void OnItemPositioned(ItemDraggable itemDraggable)
        {
            base.OnItemPositioned(itemDraggable);
            if (destroyingObjects.Remove(itemDraggable))
            {
                Destroy(itemDraggable.gameObject);
            }
        }
    }

    /// <summary>
    /// The door area of a scene portal: an animal placed in it goes through.
    /// </summary>
    public class ActionAreaDoorPortal : ActionAreaAttach
    {
        /// <summary>
        /// What a portal hands on when it opens its scene.
        /// </summary>
        public class PortalData
        {
        }
    }

    /// <summary>
    /// An animal's mouth; its Owner is the animal.
    /// </summary>
    public class ActionAreaAnimalMouth : ActionAreaAttachSlot
    {
    }
}
