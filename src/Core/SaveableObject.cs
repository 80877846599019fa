using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// A scene object that keeps its state between visits (by UniqueId), switches its input and
    /// visibility with ObjectState, is drawn at a sorting layer and order, and owns the areas below it
    /// that have no nearer owner.
    /// </summary>
    public class SaveableObject : MonoBehaviour, ISortingProxy
    {
        [SerializeField]
        private string uniqueId;

        protected ObjectState currentState = ObjectState.Active;
        protected List<ActionArea> ownedAreas = new List<ActionArea>();

        // Own renderers (Renderer or SVGRenderer) with their order relative to the object's order.
        private Dictionary<Component, int> orderOffsets;
        private int sortingLayerValue;
        private int sortingOrder;
        private readonly HashSet<Component> hiddenRenderers = new HashSet<Component>();

        public string UniqueId { get { return uniqueId; } }
        public ObjectState CurrentState { get { return currentState; } }

        public virtual void Initialize()
        {
            RefreshOwnedAreas();
            ReadSorting();
        }

        public virtual SaveData GetSaveData()
        {
            return new SaveData { UniqueId = uniqueId };
        }

        public virtual void ApplySaveData(SaveData data)
        {
            uniqueId = data.UniqueId;
        }

        /// <summary>
        /// Makes the object usable and visible again, its areas too.
        /// </summary>
        public virtual void Reset()
        {
            ToggleObject(ObjectState.Active, true);
        }

        /// <summary>
        /// Sets the state: the colliders on this GameObject take input only when Active or Enabled, the
        /// own renderers hide for InActiveAndHiding and come back for Active or InActive. With children,
        /// the owned areas (and so the items in them) take the same state.
        /// </summary>
        public virtual void ToggleObject(ObjectState state, bool withChildren = true)
        {
            currentState = state;
            SetColliders(gameObject, state == ObjectState.Active || state == ObjectState.Enabled);
            if (state != ObjectState.Enabled && state != ObjectState.Disabled)
            {
                SetRenderersVisible(transform, state != ObjectState.InActiveAndHiding, hiddenRenderers);
            }
            if (withChildren)
            {
                foreach (ActionArea area in RefreshOwnedAreas())
                {
                    area.ToggleArea(state, true);
                }
            }
        }

        /// <summary>
        /// The owned attach areas, whose items are saved with this object.
        /// </summary>
        public List<ActionAreaAttach> GetSaveableAreas()
        {
            var areas = new List<ActionAreaAttach>();
            foreach (ActionArea area in RefreshOwnedAreas())
            {
                if (area is ActionAreaAttach)
                {
                    areas.Add((ActionAreaAttach)area);
                }
            }
            return areas;
        }

        public int GetOrderInLayer()
        {
            ReadSorting();
            return sortingOrder;
        }

        public int GetSortingLayerValue()
        {
            ReadSorting();
            return sortingLayerValue;
        }

        /// <summary>
        /// Moves every own renderer to the layer and to the order plus its offset, then sorts the items
        /// in the owned areas again so they stay above this object.
        /// </summary>
        public virtual void SetSortingLayerValueAndOrder(int sortingLayerValue, int sortingOrder)
        {
            ReadSorting();
            this.sortingLayerValue = sortingLayerValue;
            this.sortingOrder = sortingOrder;
            SortingLayer[] layers = SortingLayer.layers;
            int layerId = sortingLayerValue >= 0 && sortingLayerValue < layers.Length ? layers[sortingLayerValue].id : 0;
            foreach (KeyValuePair<Component, int> pair in orderOffsets)
            {
                if (pair.Key is Renderer)
                {
                    ((Renderer)pair.Key).sortingLayerID = layerId;
                    ((Renderer)pair.Key).sortingOrder = sortingOrder + pair.Value;
                }
                else if (pair.Key != null)
                {
                    ((SVGRenderer)pair.Key).sortingLayerID = layerId;
                    ((SVGRenderer)pair.Key).sortingOrder = sortingOrder + pair.Value;
                }
            }
            foreach (ActionAreaAttach area in GetSaveableAreas())
            {
                foreach (SaveableObject item in area.PossessedObjects)
                {
                    if (item is ItemDraggable && ((ItemDraggable)item).CurrentArea == area)
                    {
                        area.SortInArea(item, item.transform.position);
                    }
                }
            }
        }

        protected virtual void OnItemAttachedToOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            // Hook for owners.
        }

        protected virtual void OnItemDetachedFromOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            // Hook for owners.
        }

        protected virtual void OnItemInPositionInOwnedArea(ActionAreaAttach area, ItemDraggable item)
        {
            // Hook for owners.
        }

        // Areas tell their owner through these, since the hooks above are protected.
        internal void NotifyAttached(ActionAreaAttach area, ItemDraggable item)
        {
            OnItemAttachedToOwnedArea(area, item);
        }

        internal void NotifyInPosition(ActionAreaAttach area, ItemDraggable item)
        {
            OnItemInPositionInOwnedArea(area, item);
        }

        internal void NotifyDetached(ActionAreaAttach area, ItemDraggable item)
        {
            OnItemDetachedFromOwnedArea(area, item);
        }

        private List<ActionArea> RefreshOwnedAreas()
        {
            ownedAreas.Clear();
            foreach (ActionArea area in GetComponentsInChildren<ActionArea>(true))
            {
                if (area.Owner == this)
                {
                    ownedAreas.Add(area);
                }
            }
            return ownedAreas;
        }

        /// <summary>
        /// Takes the layer of the first own renderer and the lowest order as the object's, once.
        /// </summary>
        private void ReadSorting()
        {
            if (orderOffsets != null)
            {
                return;
            }
            orderOffsets = new Dictionary<Component, int>();
            var orders = new Dictionary<Component, int>();
            int layerId = 0;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (IsOwnPart(r.transform, transform))
                {
                    if (orders.Count == 0)
                    {
                        layerId = r.sortingLayerID;
                    }
                    orders[r] = r.sortingOrder;
                }
            }
            foreach (SVGRenderer r in GetComponentsInChildren<SVGRenderer>(true))
            {
                if (IsOwnPart(r.transform, transform))
                {
                    if (orders.Count == 0)
                    {
                        layerId = r.sortingLayerID;
                    }
                    orders[r] = r.sortingOrder;
                }
            }
            sortingOrder = int.MaxValue;
            foreach (int order in orders.Values)
            {
                sortingOrder = Mathf.Min(sortingOrder, order);
            }
            sortingOrder = orders.Count > 0 ? sortingOrder : 0;
            foreach (KeyValuePair<Component, int> pair in orders)
            {
                orderOffsets[pair.Key] = pair.Value - sortingOrder;
            }
            sortingLayerValue = SortingLayer.GetLayerValueFromID(layerId);
        }

        /// <summary>
        /// True when t is root or lies under it without another saveable object in between.
        /// </summary>
        internal static bool IsOwnPart(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
                if (t.GetComponent<SaveableObject>() != null)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True when t is root or lies anywhere under it.
        /// </summary>
        internal static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void SetColliders(GameObject target, bool enabled)
        {
            foreach (Collider2D c in target.GetComponents<Collider2D>())
            {
                c.enabled = enabled;
            }
        }

        /// <summary>
        /// Hides the enabled own renderers under root (remembering them in hidden), or shows again the
        /// ones it hid, so renderers switched off on purpose stay off.
        /// </summary>
        internal static void SetRenderersVisible(Transform root, bool visible, HashSet<Component> hidden)
        {
            if (visible)
            {
                foreach (Component r in hidden)
                {
                    if (r is Renderer)
                    {
                        ((Renderer)r).enabled = true;
                    }
                    else if (r != null)
                    {
                        ((Behaviour)r).enabled = true;
                    }
                }
                hidden.Clear();
                return;
            }
            foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
            {
                if (r.enabled && IsOwnPart(r.transform, root))
                {
                    r.enabled = false;
                    hidden.Add(r);
                }
            }
            foreach (SVGRenderer r in root.GetComponentsInChildren<SVGRenderer>(true))
            {
                if (r.enabled && IsOwnPart(r.transform, root))
                {
                    r.enabled = false;
                    hidden.Add(r);
                }
            }
        }
    }

    /// <summary>
    /// A saveable object that stays where the scene put it (it is not dragged around).
    /// </summary>
    public class SaveableObjectStatic : SaveableObject
    {
    }
}
