using UnityEngine;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// 甜点界面工具货架栏区域
    /// </summary>
    public class PetsResortCakeToolsArea : ActionAreaAttach
    {
    }

    /// <summary>
    /// 甜点界面工具货架栏区域栏位
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class PetsResortCakeToolsAreaSlot : ActionAreaAttachSlot
    {
    }

}
