using DRATEREX.Town.Core;

namespace DRATEREX.Town.Street
{
    /// <summary>
    /// Save data of a radio: whether it is playing.
    /// </summary>
    public class RadioSaveData : SaveData
    {
        public bool isOn;

        public RadioSaveData(SaveData baseData) : base(baseData)
        {
        }
    }
}
