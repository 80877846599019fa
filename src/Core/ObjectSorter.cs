using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Sorting by area: what is drawn where depends on the area it lies in and how low it is in it.
    /// </summary>
    public static class ObjectSorter
    {
        /// <summary>
        /// Sorts the proxy in the front-most area at the position (not one of its own); it keeps its
        /// sorting where there is no area.
        /// </summary>
        public static void SortInArea(ISortingProxy sortingProxy, Vector3 position)
        {
            Component self = sortingProxy as Component;
            foreach (Collider2D hit in Physics2D.OverlapPointAll(position))
            {
                foreach (ActionArea area in hit.GetComponents<ActionArea>())
                {
                    if (self == null || !SaveableObject.IsUnder(area.transform, self.transform))
                    {
                        area.SortInArea(sortingProxy, position);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 0 at the top of the area's collider, one more per tenth of a unit lower (at most 99).
        /// </summary>
        internal static int GetDepthInArea(ActionArea area, Vector2 position)
        {
            Collider2D collider = area.GetComponent<Collider2D>();
            if (collider == null)
            {
                return 0;
            }
            Bounds bounds = collider.bounds;
            return Mathf.Clamp(Mathf.RoundToInt((bounds.center.y + bounds.extents.y - position.y) * 10f), 0, 99);
        }

        /// <summary>
        /// The point moved inside the area's collider box (unchanged without a collider).
        /// </summary>
        internal static Vector2 ClampInArea(ActionArea area, Vector2 point)
        {
            Collider2D collider = area.GetComponent<Collider2D>();
            if (collider == null)
            {
                return point;
            }
            Bounds bounds = collider.bounds;
            return new Vector2(
                Mathf.Clamp(point.x, bounds.center.x - bounds.extents.x, bounds.center.x + bounds.extents.x),
                Mathf.Clamp(point.y, bounds.center.y - bounds.extents.y, bounds.center.y + bounds.extents.y));
        }
    }

    /// <summary>
    /// Finds components under a world point, front first, on the layers of a mask.
    /// </summary>
    public static class SortedRaycaster
    {
        /// <summary>
        /// Every T on a collider at the position whose layer is in the mask, in hit order (not by
        /// sorting order); false when there is none.
        /// </summary>
        public static bool RaycastForwardUnsorted<T>(Vector3 position, int layerMask, out List<T> result)
        {
            result = new List<T>();
            foreach (Collider2D hit in Physics2D.OverlapPointAll(position))
            {
                T found = hit.GetComponent<T>();
                if (((1 << hit.gameObject.layer) & layerMask) != 0 && found != null)
                {
                    result.Add(found);
                }
            }
            return result.Count > 0;
        }
    }

    /// <summary>
    /// Durations of item moves.
    /// </summary>
    public static class ItemTweener
    {
        /// <summary>
        /// A tenth of a second per unit of distance, at least 0.1 s.
        /// </summary>
        public static float GetMoveTime(Vector3 from, Vector3 to)
        {
            return Mathf.Max(0.1f, Vector3.Distance(from, to) / 10f);
        }
    }

    /// <summary>
    /// The items lifted into the "FrontPlan" sorting layer while carried, the latest on top, until an
    /// area places them.
    /// </summary>
    public class ItemDraggableFrontPlan : TSingleton<ItemDraggableFrontPlan>
    {
        private readonly List<ItemDraggable> items = new List<ItemDraggable>();

        internal void RegisterItemDraggable(ItemDraggable itemDraggable)
        {
            items.RemoveAll(item => item == null || item == itemDraggable);
            items.Add(itemDraggable);
            itemDraggable.SetSortingLayerValueAndOrder(SortingLayer.GetLayerValueFromName("FrontPlan"), items.Count * 100);
        }

        public void DeregisterItemDraggable(ItemDraggable itemDraggable)
        {
            items.RemoveAll(item => item == null || item == itemDraggable);
        }
    }
}
