/*
 * Base for special rooms. After the base attach logic, every attach is forwarded to
 * TriggerAreaState, which is empty here. Subclasses such as the hanging and rectangular rooms
 * override it to react to the area they joined. roomType is the serialized variant those
 * subclasses switch on.
 */
using UnityEngine;
using EasyEditor;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 特殊房间类
    /// </summary>
    public class PetResortHotelRoomSpecial : PetResortHotelRoomBase
    {
        #region ----> Fields
        [SerializeField] protected SpecialRoomTypeEnum roomType;
        #endregion

        #region ----> Interface
        public override void OnAttachedToArea(ActionArea area)
        {
            base.OnAttachedToArea(area);
            TriggerAreaState(area);
        }
        #endregion

        #region ----> Method
        /// <summary>
        /// 检测子类状态,将其初始化
        /// </summary>
        /// <param name="area"></param>
        protected virtual void TriggerAreaState(ActionArea area)
        {
            
        }
        #endregion
    }

}
