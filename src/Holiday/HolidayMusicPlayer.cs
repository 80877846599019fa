/*
 * Extends the town music player with a holiday singleton, a beach radio sound and a switch that
 * can silence scene background music. Instantiate builds one persistent copy on its first call and
 * returns that same copy afterward.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    public class HolidayMusicPlayer : TownMusicPlayer
    {
        const string SOUND_RADIO_BEACH = "Beach_Lifeguard_Radio";
        private bool canPlayBackgroundSound = true;

        public new static HolidayMusicPlayer Instance { get; private set; }

        protected override IMusicPlayer Instantiate()
        {
            if (Instance == null)
            {
                Instance = Instantiate(this);
                Instance.Initialize();
                DontDestroyOnLoad(Instance);
            }

            return Instance;
        }

        public override void PlayBackgroundSound(string sceneName)
        {
            // When the switch is off, neither the base call nor the holiday sound runs.
            if(!canPlayBackgroundSound)
            {
                return;
            }

            base.PlayBackgroundSound(sceneName);

            // Example: scene "Pool" with day false gives "BGM_Pool_Night".
            string soundName = "BGM_" + sceneName + (day ? "_Day" : "_Night");
            ToggleToSound(soundName);
        }

        public void PlayBeachRadioSound()
        {
            ToggleToSound(SOUND_RADIO_BEACH);
        }

        public void SetPlayBackgroundSoundState(bool canPlay)
        {
            canPlayBackgroundSound = canPlay;
        }
    }
}
