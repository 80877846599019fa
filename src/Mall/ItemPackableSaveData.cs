/*
 * Item save data extended with whether a packable item is still packed.
 */
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Mall
{
    public class ItemPackableSaveData : ItemSaveData
    {
        public bool Packed;

        public ItemPackableSaveData(ItemSaveData itemData) : base(itemData)
        {
        }
    }
}
