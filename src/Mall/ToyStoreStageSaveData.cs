/*
 * Save data for a toy store stage: speaker state, background index and curtain state, which
 * defaults to open; only UniqueId is copied from the base data.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class ToyStoreStageSaveData : SaveData
    {
        public ToyStoreStageSaveData(SaveData baseData)
        {
            this.UniqueId = baseData.UniqueId;
        }

        public bool SpeakerOn;
        public int BackgroundIndex;
        public bool CurtainOpen = true;
    }
}
