/*
 * Rectangular special room that spans two slot positions. Attached to a hotel room slot, it moves
 * that slot's attach point to its own left or right point and enables only the matching bottom
 * area. Attached anywhere else, it ejects what sits in either bottom area and switches those areas
 * off.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyEditor;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 特殊房间-长方形类
    /// </summary>
    public class PetResortHotelRoomRectangle : PetResortHotelRoomSpecial
    {
        [SerializeField] private Transform rectangleAttachLeftPoint;
        [SerializeField] private Transform rectangleAttachRightPoint;
        [SerializeField] private PetResortHotelRoomAreaSlot rectangleAttachLeftArea;
        [SerializeField] private PetResortHotelRoomAreaSlot rectangleAttachRightArea;
        
        /// <summary>
        /// Handed to TryToAttach when ejecting items, listing the hotel room slot type as the area
        /// type to ignore.
        /// </summary>
        private List<System.Type> ignoreArea = new List<System.Type>() {typeof(PetResortHotelRoomAreaSlot) };

        #region ----> Interface
        protected override void TriggerAreaState(ActionArea area)
        {
            base.TriggerAreaState(area);

            PetResortHotelRoomAreaSlot areaSlot = area as PetResortHotelRoomAreaSlot;
            if(areaSlot == null)
            {
                InterruptItemByBottomArea(rectangleAttachLeftArea);
                InterruptItemByBottomArea(rectangleAttachRightArea);
                return;
            }

            RectangleRoom(areaSlot);
        }

        #endregion
        #region ----> Method
        /// <summary>
        /// 长方体逻辑
        /// </summary>
        /// <param name="slotArea"></param>
        private void RectangleRoom(PetResortHotelRoomAreaSlot slotArea)
        {
            Vector3 point = this.transform.position;
            // The right side is chosen when the room lies right of the slot or its right bottom
            // area is occupied, but never while the left bottom area holds something. Example:
            // room at x 3, slot at x 1, both bottom areas empty gives the right point.
            if((point.x > slotArea.transform.position.x || rectangleAttachRightArea.PossessedObjects.Count > 0)
                && rectangleAttachLeftArea.PossessedObjects.Count <= 0)
            {
                slotArea.SetSlotAttachPoint(rectangleAttachRightPoint.localPosition);
                rectangleAttachLeftArea.gameObject.SetActive(false);
                rectangleAttachRightArea.gameObject.SetActive(true);
            }
            else
            {
                slotArea.SetSlotAttachPoint(rectangleAttachLeftPoint.localPosition);
                rectangleAttachRightArea.gameObject.SetActive(false);
                rectangleAttachLeftArea.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 将房屋踢出底部内的object,并将区域关闭
        /// </summary>
        /// <param name="area"></param>
        private void InterruptItemByBottomArea(ActionAreaAttach area)
        {
            if(area.PossessedObjects.Count > 0)
            {
                // The item is released from the area first, then asked to attach elsewhere. Only
                // the first possessed object is handled before the area is switched off.
                ItemDraggable item = area.PossessedObjects[0] as ItemDraggable;
                area.InterruptAction(item);
                item.TryToAttach(ignoreArea, null, true);
                area.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
