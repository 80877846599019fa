/*
 * Hover area type for the poop bag, adding no behaviour beyond ActionAreaAttachHover.
 */
using UnityEngine;
using EasyEditor;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Pets;

namespace DRATEREX.Town.Pets
{
    public class PetResortPoopBagHoverArea : ActionAreaAttachHover
    {
    }

}
