using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// A zone (the collider on its GameObject) that items are dropped on or hovered over. Its owner
    /// is the nearest saveable object above it; owned areas draw relative to their owner. A plain
    /// area only tells the item it was triggered; ActionAreaAttach keeps and places items.
    /// </summary>
    public class ActionArea : MonoBehaviour
    {
        [SerializeField]
        private string sortingLayerName = "Default";
        /// <summary>
        /// Own order, or the order above the owner's for an owned area.
        /// </summary>
        [SerializeField]
        private int orderInLayer;

        protected ObjectState currentState = ObjectState.Active;
        private readonly HashSet<Component> hiddenRenderers = new HashSet<Component>();

        public SaveableObject Owner
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    SaveableObject owner = t.GetComponent<SaveableObject>();
                    if (owner != null)
                    {
                        return owner;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Where an item in this area is saved to be: the owner's id and the area's name, or the
        /// area's path in the scene.
        /// </summary>
        internal string LocationId
        {
            get
            {
                SaveableObject owner = Owner;
                if (owner != null && !string.IsNullOrEmpty(owner.UniqueId))
                {
                    return owner.UniqueId + "/" + name;
                }
                string path = name;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                return path;
            }
        }

        internal bool IsActive
        {
            get
            {
                return (currentState == ObjectState.Active || currentState == ObjectState.Enabled)
                    && enabled && gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Puts the area on the "Area" layer (what raycasts for areas look at) and its collider in
        /// line with its state.
        /// </summary>
        public virtual void Initialize()
        {
            gameObject.layer = LayerMask.NameToLayer("Area");
            SaveableObject.SetColliders(gameObject, currentState == ObjectState.Active || currentState == ObjectState.Enabled);
        }

        internal static ActionArea FindByLocationId(string locationId)
        {
            foreach (ActionArea area in FindObjectsOfType<ActionArea>(true))
            {
                if (area.LocationId == locationId)
                {
                    return area;
                }
            }
            return null;
        }

        public int GetOrderInLayer()
        {
            SaveableObject owner = Owner;
            return owner != null ? owner.GetOrderInLayer() + orderInLayer : orderInLayer;
        }

        public int GetSortingLayerValue()
        {
            SaveableObject owner = Owner;
            return owner != null ? owner.GetSortingLayerValue() : SortingLayer.GetLayerValueFromName(sortingLayerName);
        }

        /// <summary>
        /// Draws the proxy in this area's layer, above the area, lower items in front of higher ones.
        /// </summary>
        public virtual void SortInArea(ISortingProxy sortingProxy, Vector2 position)
        {
            sortingProxy.SetSortingLayerValueAndOrder(GetSortingLayerValue(), GetOrderInLayer() + 1 + ObjectSorter.GetDepthInArea(this, position));
        }

        /// <summary>
        /// Whether the item may be dropped here: the area must take input (unless ignoreActiveStatus,
        /// as for items placed by code) and must not belong to the item itself.
        /// </summary>
        public virtual bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return item != null && (ignoreActiveStatus || IsActive) && !SaveableObject.IsUnder(transform, item.transform);
        }

        /// <summary>
        /// Whether the item dragged over this area makes it react (OnItemHovering).
        /// </summary>
        public virtual bool CanItemTriggerHoverArea(ItemDraggable item)
        {
            return item != null && IsActive && !SaveableObject.IsUnder(transform, item.transform);
        }

        public virtual void OnItemHovering(ItemDraggable item)
        {
            // Hook for areas that react to items dragged over them.
        }

        /// <summary>
        /// The item enters this area where it is; false when the area refuses it.
        /// </summary>
        public virtual bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
        {
            if (!CanItemTriggerArea(item, true))
            {
                return false;
            }
            item.EnterArea(this);
            SortInArea(item, item.transform.position);
            ItemDraggableFrontPlan.GetInstance().DeregisterItemDraggable(item);
            item.OnAttachedToArea(this);
            item.OnItemTriggeredArea(this);
            return true;
        }

        /// <summary>
        /// The item leaves this area; nothing happens when it is not in it.
        /// </summary>
        public virtual void InterruptAction(ItemDraggable item)
        {
            if (item == null || item.CurrentArea != this)
            {
                return;
            }
            item.ExitArea(this);
            item.OnDetachedFromArea(this);
        }

        /// <summary>
        /// Sets the state: the collider takes input only when Active or Enabled, the area's own
        /// renderers hide for InActiveAndHiding. With children, the items in it take the state too.
        /// </summary>
        public virtual void ToggleArea(ObjectState state, bool withChildren = true)
        {
            currentState = state;
            SaveableObject.SetColliders(gameObject, state == ObjectState.Active || state == ObjectState.Enabled);
            if (state != ObjectState.Enabled && state != ObjectState.Disabled)
            {
                SaveableObject.SetRenderersVisible(transform, state != ObjectState.InActiveAndHiding, hiddenRenderers);
            }
        }

        protected virtual void OnDestroy()
        {
            // Stops tweens still moving the area (rides, shakes) once it is gone.
            transform.DOKill();
        }
    }

    /// <summary>
    /// Hands every item dropped on it over to the linked area.
    /// </summary>
    public class ActionAreaLink : ActionArea
    {
        [SerializeField]
        private ActionArea linkedArea;

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            return base.CanItemTriggerArea(item, ignoreActiveStatus) && linkedArea != null && linkedArea.CanItemTriggerArea(item, true);
        }

        public override bool TriggerAction(ItemDraggable item, bool useTween = false, Vector2? desiredPosition = null)
        {
            return CanItemTriggerArea(item, true) && linkedArea.TriggerAction(item, useTween, desiredPosition);
        }
    }
}
