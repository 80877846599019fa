/*
 * Base for cake tools, carrying a serialized CakeToolTypeEnum that other tools read to tell a bowl
 * from the rest. CakeBowl and CookieMole tools refuse any area that sits under another draggable
 * item. Other tool types defer straight to the base check.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetsResortCakeTools : ItemDraggable
    {
        #region ----> Fields
        [SerializeField] private CakeToolTypeEnum cakeToolType;
        #endregion

        #region ----> Properties
        /// <summary>
        /// 当前工具的类型
        /// </summary>
        public CakeToolTypeEnum CurrentCakeToolType
        {
            get
            {
                return cakeToolType;
            }
        }
        #endregion

        #region ----> Interface
        public override bool CanAttachArea(ActionArea area)
        {
            if(cakeToolType == CakeToolTypeEnum.CakeBowl || cakeToolType == CakeToolTypeEnum.CookieMole)
            {
                if(area.GetComponentInParent<ItemDraggable>() != null)
                {
                    return false;
                }
            }

            return base.CanAttachArea(area);
        }
        #endregion
    }

}
