/*
 * Save data for a toy store train holding its local position and whether it is driving; only
 * UniqueId is copied from the base data.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class ToyStoreTrainSaveData : SaveData
    {
        public ToyStoreTrainSaveData(SaveData baseData)
        {
            this.UniqueId = baseData.UniqueId;
        }

        public Vector3 LocalPosition;
        public bool Driving;
    }
}
