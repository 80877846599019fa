/*
 * Item save data for a hatchable egg, adding its visual settings and remaining hatch time, where
 * null means no countdown. The constructor copies the identity, location, position and effect
 * fields from the given item data.
 */
using UnityEngine;

namespace DRATEREX.Town.Pets
{
    using DRATEREX.Town.Core;
    using DRATEREX.Town.Mall;

    public class HatchableEggSaveData : ItemSaveData
    {
        public HatchableEggSaveData(ItemSaveData baseData) : base(baseData)
        {
            this.UniqueId = baseData.UniqueId;
            this.DefaultLocationId = baseData.DefaultLocationId;
            this.ItemId = baseData.ItemId;
            this.LocationId = baseData.LocationId;
            this.Position = baseData.Position;
            this.LocalPosition = baseData.LocalPosition;
            this.EffectSaveData = baseData.EffectSaveData;
        }

        public PetVisualSettings VisualSettings;
        public float? RemainingHatchTime;
    }
}
