/*
 * Grass special room that refuses to attach to any area while any of its pet slots holds an
 * object.
 */
using UnityEngine;
using EasyEditor;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 特殊房间-草坪类
    /// </summary>
    public class PetResortHotelRoomGrass : PetResortHotelRoomSpecial
    {
        #region ----> Fields
        [SerializeField] private ActionAreaAttachSlot[] petSlotArea;
        #endregion

        #region ----> Interface
        public override bool CanAttachArea(ActionArea area)
        {
            // The base check still runs, but any occupied pet slot overrides its result.
            bool canAttach = base.CanAttachArea(area);

            for(int i = 0; i < petSlotArea.Length; i++)
            {
                if(petSlotArea[i].PossessedObjects.Count > 0)
                {
                    return false;
                }
            }

            return canAttach;
        }
        #endregion
    }

}
