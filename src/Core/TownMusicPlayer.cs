using DRATEREX.Town.Core.Dependency;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRATEREX.Town.Core
{
    public interface IMusicPlayer
    {
        void PlayBackgroundSound(string sceneName);
    }

    /// <summary>
    /// Background music. The copy placed in a scene hands over to one kept player (cloned from the
    /// first scene copy and kept across scene loads), has it play the scene's music and removes
    /// itself. One music sound plays at a time.
    /// </summary>
    public class TownMusicPlayer : MonoBehaviour, IMusicPlayer
    {
        /// <summary>
        /// True while the kept player is being cloned, so the clone does not hand over again.
        /// </summary>
        private static bool instantiating;

        public static TownMusicPlayer Instance { get; private set; }

        /// <summary>
        /// Whether the scene asked for last is in daytime (no DayNightController counts as day).
        /// </summary>
        protected bool day = true;

        private SoundPlayer soundPlayer;
        private string currentSoundName;
        private int currentSoundId = -1;

        /// <summary>
        /// The kept player, held only by the scene copy until it hands over in Start.
        /// </summary>
        private IMusicPlayer keptPlayer;

        private void Awake()
        {
            if (instantiating)
            {
                return;
            }

            instantiating = true;
            keptPlayer = Instantiate();
            instantiating = false;
        }

        private void Start()
        {
            // Played in Start, when the scene's DayNightController is there to ask.
            if (keptPlayer != null && !ReferenceEquals(keptPlayer, this))
            {
                keptPlayer.PlayBackgroundSound(SceneManager.GetActiveScene().name);
                Destroy(gameObject);
            }
        }

        protected virtual IMusicPlayer Instantiate()
        {
            if (Instance == null)
            {
                Instance = Instantiate(this);
                Instance.Initialize();
                DontDestroyOnLoad(Instance.gameObject);
            }
            return Instance;
        }

        protected void Initialize()
        {
            soundPlayer = GetComponent<SoundPlayer>();
            if (soundPlayer == null)
            {
                soundPlayer = gameObject.AddComponent<SoundPlayer>();
            }
        }

        /// <summary>
        /// Reads the scene's day or night; subclasses then pick and play the matching music.
        /// </summary>
        public virtual void PlayBackgroundSound(string sceneName)
        {
            DayNightController dayNight = FindObjectOfType<DayNightController>();
            day = dayNight == null || dayNight.GetTimeState() != TimeState.Night;
        }

        /// <summary>
        /// Switches the music to a looping soundName; the sound already playing is left alone.
        /// </summary>
        protected void ToggleToSound(string soundName)
        {
            if (soundName == currentSoundName && soundPlayer.IsSoundPlaying(soundName))
            {
                return;
            }
            if (currentSoundId >= 0)
            {
                soundPlayer.Stop(currentSoundId);
            }
            currentSoundName = soundName;
            currentSoundId = soundPlayer.Play(soundName, transform, true);
        }
    }
}
