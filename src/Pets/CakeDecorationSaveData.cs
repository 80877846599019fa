/*
 * Consumable save data extended with the cake's decoration index and candy count.
 */
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Pets
{
    public class CakeDecorationSaveData : ConsumeableSaveData
    {
        public int DecorateIndex;
        public int CandyCount;

        public CakeDecorationSaveData(ConsumeableSaveData itemData) : base(itemData)
        {
        }
    }
}
