/*
 * Save data for a nest holding its egg count, copying UniqueId and DefaultLocationId from the base
 * data.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Pets
{
    public class NestSaveData : SaveData
    {
        public NestSaveData(SaveData baseData)
        {
            this.UniqueId = baseData.UniqueId;
            this.DefaultLocationId = baseData.DefaultLocationId;
        }

        public int EggCount;
    }
}
