using UnityEngine;
using EasyEditor;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 普通房间类
    /// </summary>
    public class PetResortHotelRoomNormal : PetResortHotelRoomBase
    {
        //房间类型为普通房间，无特殊逻辑
    }

}
