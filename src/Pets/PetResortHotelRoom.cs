/*
 * Defines the base hotel room item and the slots that rooms snap into. A slot records its attach
 * point's local position in Initialize, so Initialize must run before the point is moved or
 * restored. Callers can move the point through SetSlotAttachPoint, and the slot puts it back when
 * an action on it is interrupted. A room may trigger a slot only if the slot's direction shares a
 * flag bit with the room's AttachDirectionType. A room also refuses any area that sits under
 * another draggable item, unless that area is exactly a hotel room slot.
 */
using UnityEngine;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    #region -----> SubClass
    public class PetResortHotelRoomArea : ActionAreaAttach
    {
    }

    /// <summary>
    /// 酒店房间区域栏位
    /// </summary>
    public class PetResortHotelRoomAreaSlot : ActionAreaAttachSlot
    {
        #region ----> Fields
        [SerializeField] DirectionTypeEnum directionType;

        private Vector3 originalAttachLocalPosition;
        #endregion

        #region ----> Properties
        /// <summary>
        /// 左右摆放类型
        /// </summary>
        public DirectionTypeEnum DirectionType
        {
            get
            {
                return directionType;
            }
        }
        #endregion

        #region ----> Interface
        public override void Initialize()
        {
            base.Initialize();

            originalAttachLocalPosition = slotAttachPoint.localPosition;
        }

        public override bool CanItemTriggerArea(ItemDraggable item, bool ignoreActiveStatus = false)
        {
            bool canTrigger = base.CanItemTriggerArea(item, ignoreActiveStatus);
            PetResortHotelRoomBase room = item as PetResortHotelRoomBase;
            if(room != null)
            {
                // This is a bitwise AND: a room flagged Left and Right passes on either a Left
                // slot or a Right slot, and a room with no flags never passes. Items that are not
                // rooms keep the base result.
                canTrigger = canTrigger && ((room.AttachDirectionType & directionType) > 0);
            }

            return canTrigger;
        }
        #endregion

        #region ----> Method
        protected override void OnActionInterrupted(ItemDraggable itemDraggable)
        {
            base.OnActionInterrupted(itemDraggable);

            // Undoes any offset set through SetSlotAttachPoint, such as the one the rectangular
            // room applies.
            slotAttachPoint.localPosition = originalAttachLocalPosition;
        }
        /// <summary>
        /// 设置slot基准点
        /// </summary>
        /// <param name="position"></param>
        public void SetSlotAttachPoint(Vector3 position)
        {
            slotAttachPoint.localPosition = position;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// 酒店房间基础类
    /// </summary>
    public class PetResortHotelRoomBase : ItemDraggable
    {
        #region ----> Fields
        [SerializeField, EnumFlag]
        private DirectionTypeEnum attachDirection;
        #endregion

        #region ----> Properties
        /// <summary>
        /// 吸附方向类型
        /// </summary>
        public DirectionTypeEnum AttachDirectionType
        {
            get
            {
                return attachDirection;
            }
        }
        #endregion

        #region ----> Interface
        public override bool CanAttachArea(ActionArea area)
        {
            // The test compares exact types, so a subclass of the slot would also be refused.
            // Areas not under any draggable item fall through to the base check.
            if(area.GetComponentInParent<ItemDraggable>() != null && area.GetType() != typeof(PetResortHotelRoomAreaSlot))
            {
                return false;
            }

            return base.CanAttachArea(area);
        }
        #endregion
    }

}
