/*
 * Attach area that stacks items, such as the chest's contents, in draw order. After an item is
 * positioned, its state and active flag follow the area's currentState, so items inside an
 * inactive chest are hidden. SortInArea puts each newly added item one order above the previous
 * one and records the first item's order. When an item leaves, the items that remain are
 * renumbered upward from that recorded order.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using DPCommon;

namespace DRATEREX.Town.Street
{
	public class StreetHouse1ChestInsideArea : ActionAreaAttach
	{
		/// <summary>
		/// Holds int.MinValue until the first item is sorted into an empty area.
		/// </summary>
		private int basicOrder = int.MinValue;

		protected override void OnItemPositioned(ItemDraggable itemDraggable)
		{
			base.OnItemPositioned(itemDraggable);

			itemDraggable.ToggleObject(currentState);
			itemDraggable.gameObject.SetActive(currentState == ObjectState.Active);
		}

		// 보석 수령 연출을 위해 sorting order 조정
		public override void SortInArea(ISortingProxy sortingProxy, Vector2 position)
		{
			base.SortInArea(sortingProxy, position);
			var sortingLayerValue = sortingProxy.GetSortingLayerValue();
			// After the base sort, the count raises the order. With a base order of 10, the third
			// item gets 12.
			var orderInLayerIndex = sortingProxy.GetOrderInLayer() + PossessedObjects.Count - 1;

			sortingProxy.SetSortingLayerValueAndOrder(sortingLayerValue, orderInLayerIndex);

			if (PossessedObjects.Count == 1)
			{
				basicOrder = orderInLayerIndex;
			}
		}

		protected override void OnActionInterrupted(ItemDraggable itemDraggable)
		{
			base.OnActionInterrupted(itemDraggable);
			for (int i = 0; i < PossessedObjects.Count; ++i)
			{
				var item = PossessedObjects[i];
				var sortingLayerValue = item.GetSortingLayerValue();
				// Remaining items get consecutive orders starting at basicOrder, in
				// PossessedObjects order.
				var orderInLayerIndex = basicOrder + i;

				item.SetSortingLayerValueAndOrder(sortingLayerValue, orderInLayerIndex);
			}
		}
	}
}
