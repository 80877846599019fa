using System;
using System.Collections.Generic;
using DG.Tweening;
using DPCommon;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// An item the finger carries between areas. Its DPDrag2D drag detaches it from its area at
    /// start, hovers the areas under it while it moves and attaches it where it is dropped (or to its
    /// fallback area); a touch that never became a drag is a tap. Needs a Collider2D on its GameObject.
    /// </summary>
    public class ItemDraggable : SaveableObject
    {
        [SerializeField]
        private string itemId;
        [SerializeField]
        private ItemDraggableSize size;
        [SerializeField]
        private bool canDestroy = true;
        /// <summary>
        /// Where a drop over no area sends the item; when not set, back to the area the finger took it
        /// from, else to the area it started in (its default location).
        /// </summary>
        [SerializeField]
        private ActionArea fallbackArea;

        /// <summary>
        /// The owner of the area the item is in (for an item on another item, that item).
        /// </summary>
        protected SaveableObject parent;

        private ActionArea currentArea;
        private ActionArea lastArea;
        private string defaultLocationId;
        private DPDrag drag;
        private ItemEffectManager effectManager;
        private DPPlane dragPlane;
        private bool draggedThisTouch;

        public SaveableObject Parent { get { return parent; } }
        public bool CanDestroy { get { return canDestroy; } }
        public DPDrag Drag { get { return drag; } }
        public ItemEffectManager EffectManager { get { return effectManager; } }
        public ItemDraggableSize Size { get { return size; } }
        internal ActionArea CurrentArea { get { return currentArea; } }

        private void Awake()
        {
            if (effectManager != null)
            {
                return;
            }
            drag = GetComponent<DPDrag>();
            if (drag == null)
            {
                drag = gameObject.AddComponent<DPDrag2D>();
            }
            DPRaycastReceiver receiver = GetComponent<DPRaycastReceiver>();
            if (receiver == null)
            {
                receiver = gameObject.AddComponent<DPRaycastReceiver>();
            }
            effectManager = GetComponent<ItemEffectManager>();
            if (effectManager == null)
            {
                effectManager = gameObject.AddComponent<ItemEffectManager>();
            }
            drag.OnDragStart += HandleOnDragStart;
            drag.OnDragging += HandleOnDragging;
            drag.OnDragEnd += HandleOnDragEnd;
            receiver.OnTouch += HandleOnTouch;
            receiver.OnTouchAndRelease += HandleOnTouchAndRelease;
        }

        public override void Initialize()
        {
            // An item the scene holds inactive (in a closed area) is initialised before the engine wakes it.
            Awake();
            base.Initialize();
            // At the scene's start the placement waits until every object has done its own set-up.
            if (LocalSceneManager.Instance == null || !LocalSceneManager.Instance.DeferPlacement(this))
            {
                PlaceInSceneArea();
            }
        }

        /// <summary>
        /// An item the scene put under an area (and in no area yet) attaches there, at once.
        /// </summary>
        internal void PlaceInSceneArea()
        {
            if (currentArea == null)
            {
                for (Transform t = transform.parent; t != null && t.GetComponent<SaveableObject>() == null; t = t.parent)
                {
                    ActionArea area = t.GetComponent<ActionArea>();
                    if (area != null)
                    {
                        area.TriggerAction(this, false, transform.position);
                        break;
                    }
                }
            }
            if (defaultLocationId == null && currentArea != null)
            {
                defaultLocationId = currentArea.LocationId;
            }
        }

        public override SaveData GetSaveData()
        {
            return new ItemSaveData
            {
                UniqueId = UniqueId,
                DefaultLocationId = defaultLocationId,
                ItemId = itemId,
                LocationId = currentArea != null ? currentArea.LocationId : null,
                Position = transform.position,
                LocalPosition = transform.localPosition,
                EffectSaveData = IsWrapped()
            };
        }

        /// <summary>
        /// Restores the wrap state, then puts the item back in its saved area (found by location id)
        /// at its saved place, or at its saved position when it was in none.
        /// </summary>
        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);
            ItemSaveData itemData = data as ItemSaveData;
            if (itemData == null)
            {
                return;
            }
            itemId = itemData.ItemId;
            defaultLocationId = itemData.DefaultLocationId;
            effectManager.Apply(itemData.EffectSaveData, true);
            ActionArea area = string.IsNullOrEmpty(itemData.LocationId) ? null : ActionArea.FindByLocationId(itemData.LocationId);
            if (area != null && (area == currentArea || area.TriggerAction(this, false, itemData.Position)))
            {
                transform.localPosition = itemData.LocalPosition;
            }
            else
            {
                transform.position = itemData.Position;
            }
        }

        /// <summary>
        /// Back to the item's defaults: unwrapped, usable, visible and with its own areas emptied (what
        /// they held is taken out of play).
        /// </summary>
        public virtual void ResetData()
        {
            effectManager.Apply(false, true);
            foreach (ActionAreaAttach area in GetSaveableAreas())
            {
                foreach (ItemDraggable item in area.PossessedObjects.ToArray())
                {
                    area.InterruptAction(item);
                    LocalSceneManager.Instance.NotifyOrphanItem(item);
                }
            }
            Reset();
        }

        public bool IsWrapped()
        {
            return effectManager.IsWrapped;
        }

        /// <summary>
        /// Whether the item agrees to go into the area: never into its own areas.
        /// </summary>
        public virtual bool CanAttachArea(ActionArea area)
        {
            return area != null && !IsUnder(area.transform, transform);
        }

        /// <summary>
        /// The front-most area at the position that takes the item, skipping areas whose exact type is
        /// listed in ignoreArea; null when there is none.
        /// </summary>
        public ActionArea GetTargetAreaAtPosition(Vector3 position, List<Type> ignoreArea)
        {
            foreach (Collider2D hit in Physics2D.OverlapPointAll(position))
            {
                foreach (ActionArea area in hit.GetComponents<ActionArea>())
                {
                    if ((ignoreArea == null || !ignoreArea.Contains(area.GetType())) && CanAttachArea(area) && area.CanItemTriggerArea(this))
                    {
                        return area;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Attaches the item to the area at position (its own position by default), placing it there,
        /// or else to its fallback area. ignoreArea lists area types (exact) not to attach to: the
        /// hotel room passes the room slots to skip, the pool slide its own type so the item leaves it.
        /// </summary>
        public void TryToAttach(List<Type> ignoreArea, Vector2? position = null, bool useTween = false)
        {
            Vector2 point = position.HasValue ? position.Value : (Vector2)transform.position;
            ActionArea area = GetTargetAreaAtPosition(point, ignoreArea);
            if (area != null && area.TriggerAction(this, useTween, point))
            {
                return;
            }
            ActionArea fallback = fallbackArea != null ? fallbackArea : lastArea != null ? lastArea
                : string.IsNullOrEmpty(defaultLocationId) ? null : ActionArea.FindByLocationId(defaultLocationId);
            if (fallback != null && fallback != area && (ignoreArea == null || !ignoreArea.Contains(fallback.GetType()))
                && fallback.CanItemTriggerArea(this))
            {
                fallback.TriggerAction(this, useTween);
            }
        }

        public void SetDragPlane(DPPlane plane)
        {
            dragPlane = plane;
        }

        /// <summary>
        /// Switches the colliders on the item's GameObject, so it takes touches or not.
        /// </summary>
        public void ToggleInputCollider(bool enable)
        {
            SetColliders(gameObject, enable);
        }

        public virtual void OnAttachedToArea(ActionArea area)
        {
            if (area is ActionAreaAnimalHandSlot && area.Owner is Animal)
            {
                HandleOnAttachedToAnimalHand((Animal)area.Owner);
            }
        }

        public virtual void OnDetachedFromArea(ActionArea area)
        {
            // Hook: the item left the area.
        }

        public virtual void OnItemTriggeredArea(ActionArea area)
        {
            // Hook: the item entered the area.
        }

        protected virtual void HandleOnAttachedToAnimalHand(Animal animal)
        {
            // Hook: an animal took the item in its hand.
        }

        protected virtual void HandleOnDragStartSpecificActions()
        {
            // Hook: run after the item left its area at drag start.
        }

        protected virtual void HandleOnDragEndSpecificActions()
        {
            // Hook: run at drag end before the item is attached.
        }

        /// <summary>
        /// Called for each area the dragged item is over; the area reacts first.
        /// </summary>
        protected virtual void OnHoveringOverArea(ActionArea area)
        {
            area.OnItemHovering(this);
        }

        /// <summary>
        /// A tap opens a wrapped item.
        /// </summary>
        protected virtual void OnItemTap()
        {
            if (IsWrapped())
            {
                effectManager.SetWrapped(false);
            }
        }

        /// <summary>
        /// The wrap was put on or taken off; the effect plays unless it came from save data.
        /// </summary>
        protected virtual void OnWrapEffectToggled(bool wrapped, bool fromSaveData)
        {
            if (!fromSaveData)
            {
                effectManager.PlayWrapEffect();
            }
        }

        protected virtual void OnDestroy()
        {
            if (currentArea is ActionAreaAttach)
            {
                ((ActionAreaAttach)currentArea).ForgetItem(this);
            }
            if (ItemDraggableFrontPlan.HasInstance())
            {
                ItemDraggableFrontPlan.GetInstance().DeregisterItemDraggable(this);
            }
            transform.DOKill();
        }

        internal void NotifyWrapToggled(bool wrapped, bool fromSaveData)
        {
            OnWrapEffectToggled(wrapped, fromSaveData);
        }

        /// <summary>
        /// Called by an area taking the item; it leaves its previous area first.
        /// </summary>
        internal void EnterArea(ActionArea area)
        {
            if (currentArea != null && currentArea != area)
            {
                currentArea.InterruptAction(this);
            }
            currentArea = area;
            parent = area.Owner;
        }

        internal void ExitArea(ActionArea area)
        {
            if (currentArea == area)
            {
                currentArea = null;
                parent = null;
            }
        }

        private void HandleOnTouch(DPRaycastHit touch)
        {
            draggedThisTouch = false;
        }

        private void HandleOnTouchAndRelease(DPRaycastHit touch)
        {
            if (!draggedThisTouch)
            {
                OnItemTap();
            }
        }

        private void HandleOnDragStart(DPDrag dpDrag)
        {
            draggedThisTouch = true;
            lastArea = currentArea;
            // Out of its parent first, so what the area does on letting go does not move it.
            transform.SetParent(null);
            if (currentArea != null)
            {
                currentArea.InterruptAction(this);
            }
            ItemDraggableFrontPlan.GetInstance().RegisterItemDraggable(this);
            HandleOnDragStartSpecificActions();
        }

        private void HandleOnDragging(DPDrag dpDrag)
        {
            if (dragPlane != null)
            {
                // The finger carries the item on the plane: at the plane's depth.
                transform.position = transform.position.CopyChangeZ(dragPlane.transform.position.z);
            }
            foreach (Collider2D hit in Physics2D.OverlapPointAll(transform.position))
            {
                foreach (ActionArea area in hit.GetComponents<ActionArea>())
                {
                    if (area.CanItemTriggerHoverArea(this))
                    {
                        OnHoveringOverArea(area);
                    }
                }
            }
        }

        private void HandleOnDragEnd(DPDrag dpDrag)
        {
            HandleOnDragEndSpecificActions();
            TryToAttach(null, null, true);
            if (currentArea == null)
            {
                // Dropped where nothing takes it: it leaves the front plan where it is.
                ItemDraggableFrontPlan.GetInstance().DeregisterItemDraggable(this);
                ObjectSorter.SortInArea(this, transform.position);
            }
        }
    }

    /// <summary>
    /// The wrap of an item: while wrapped the wrap object is shown over it; PlayWrapEffect plays the
    /// wrap effect. Areas can forbid wrapping with CanWrap.
    /// </summary>
    public class ItemEffectManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject wrapObject;
        [SerializeField]
        private EffectController wrapEffect;

        private bool isWrapped;

        public bool CanWrap { get; set; } = true;
        public bool IsWrapped { get { return isWrapped; } }

        public void PlayWrapEffect()
        {
            if (wrapEffect != null)
            {
                wrapEffect.Play();
            }
        }

        /// <summary>
        /// Wraps or unwraps the item; false when wrapping is not allowed (CanWrap off) or nothing
        /// changes.
        /// </summary>
        public bool SetWrapped(bool wrapped)
        {
            return Apply(wrapped, false);
        }

        internal bool Apply(bool wrapped, bool fromSaveData)
        {
            if (wrapped == isWrapped || (wrapped && !CanWrap && !fromSaveData))
            {
                return false;
            }
            isWrapped = wrapped;
            if (wrapObject != null)
            {
                wrapObject.SetActive(wrapped);
            }
            ItemDraggable item = GetComponent<ItemDraggable>();
            if (item != null)
            {
                item.NotifyWrapToggled(wrapped, fromSaveData);
            }
            return true;
        }
    }

    /// <summary>
    /// An item that can be eaten; it is saved as ConsumeableSaveData.
    /// </summary>
    public class ItemConsumable : ItemDraggable
    {
        [SerializeField]
        private FoodItemTypes foodType;

        public FoodItemTypes FoodType { get { return foodType; } }

        public override SaveData GetSaveData()
        {
            return new ConsumeableSaveData((ItemSaveData)base.GetSaveData());
        }
    }

    /// <summary>
    /// A cup or glass whose content renderer shows the colour it was filled with.
    /// </summary>
    public class ItemDrinkable : ItemDraggable
    {
        [SerializeField]
        private SVGRenderer contentRender;
        [SerializeField]
        private bool isEmpty = true;

        private Tweener fillTween;

        public bool IsEmpty { get { return isEmpty; } }

        /// <summary>
        /// Fills the drink with the colour; with fade, an empty drink's content fades in over 0.5 s.
        /// </summary>
        public void Fill(Color color, bool fade)
        {
            bool wasEmpty = isEmpty;
            isEmpty = false;
            if (contentRender == null)
            {
                return;
            }
            contentRender.enabled = true;
            if (fillTween != null && fillTween.IsActive())
            {
                fillTween.Kill();
            }
            contentRender.color = color;
            if (fade && wasEmpty)
            {
                fillTween = DOTween.To(alpha => contentRender.color = new Color(color.r, color.g, color.b, color.a * alpha), 0f, 1f, 0.5f);
            }
        }
    }
}
