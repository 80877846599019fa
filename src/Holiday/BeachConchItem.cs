using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    /// <summary>
    /// A conch that plays its water effect and sound while it lies in the sea.
    /// </summary>
    public class BeachConchItem : ItemDraggable
    {
        [SerializeField]
        private EffectController waterEffect;
        [SerializeField]
        private string waterSoundName;

        private int waterSoundId = -1;

        /// <summary>
        /// Called by a sea area after placing an item; the conch counts as in the water only
        /// while that area holds it.
        /// </summary>
        public void CheckWaterArea(SeaWaterArea area)
        {
            if (area.PossessedObjects.Contains(this))
            {
                waterEffect.Play();
                StopWaterSound();
                waterSoundId = LocalSceneManager.Instance.SoundPlayer.Play(waterSoundName, transform);
            }
            else
            {
                LeaveWater();
            }
        }

        public override void OnDetachedFromArea(ActionArea area)
        {
            base.OnDetachedFromArea(area);
            if (area is SeaWaterArea)
            {
                LeaveWater();
            }
        }

        private void LeaveWater()
        {
            waterEffect.Stop();
            StopWaterSound();
        }

        private void StopWaterSound()
        {
            if (waterSoundId >= 0)
            {
                LocalSceneManager.Instance.SoundPlayer.Stop(waterSoundId);
                waterSoundId = -1;
            }
        }
    }
}
