/*
 * Consumable cookie with no behavior beyond ItemConsumable.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Pets
{
    class PetResortCookieItem : ItemConsumable
    {
    }
}
