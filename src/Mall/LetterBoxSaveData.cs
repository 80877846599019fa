using DRATEREX.Town.Core;

namespace DRATEREX.Town.Mall
{
    /// <summary>
    /// Item save data plus the letter of a ToyStoreLetterCube.
    /// </summary>
    public class LetterBoxSaveData : ItemSaveData
    {
        public int letterID;

        public LetterBoxSaveData(ItemSaveData itemData) : base(itemData)
        {
        }
    }
}
